-- Stand-in for the MPS_PKG procedures reached by the webservice controller (webserviceDataAccess: the SOAP callbacks
-- MPS makes to the content provider). The schema, its services, sub_services and subscriptions are created by
-- mps_pkg.sql, loaded before this file; this file only adds to it (its own names start with ws_; it can be loaded
-- again). Every input is text, the cursor p_result is the last argument. Answers to MPS are one text, the first
-- column: '0|success' or '<code>|<message>'.
-- MPS names a service by the code of one of its sub-services (packages), or by the service's id, code or name; a
-- subscription notice registers (params '0') or cancels (params '1') the msisdn on that package; mode 'CHECK' only
-- asks whether it may be done, any other mode ('REAL') does it. The msisdn is written with the country prefix.
SET search_path = mps_pkg, public;

DROP TABLE IF EXISTS ws_account, ws_log, ws_keyword, ws_content CASCADE;
DROP FUNCTION IF EXISTS ws_msisdn(text, text), ws_login(text, text), ws_sub_of(text), ws_sub(text, text, text, text, text, text, text, text, text, text, boolean) CASCADE;

-- the MPS accounts allowed to call
CREATE TABLE ws_account (username text PRIMARY KEY, password text);
-- every call MPS made and the answer it got
CREATE TABLE ws_log (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, kind text, username text, service text, msisdn text,
  chargetime text, params text, mode text, amount text, command text, transaction_id text, other text, result text,
  vsysdate timestamp DEFAULT now());
-- the answer to an MO keyword of a service; reply_sub, when set, is the answer to a subscriber of the service
CREATE TABLE ws_keyword (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id bigint, keyword text, reply text, reply_sub text);
-- the content MPS pulls for a service; params NULL = the content for any params; the newest matching one is given
CREATE TABLE ws_content (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id bigint, params text, msg text,
  vsysdate timestamp DEFAULT now());

-- the msisdn with the country prefix (0xxxxxxxx -> <prefix>xxxxxxxx), NULL when it is not a number
CREATE FUNCTION ws_msisdn(v text, v_prefix text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN d !~ '^\d{6,15}$' THEN NULL
              WHEN p IS NULL OR d LIKE p || '%' THEN d
              WHEN d LIKE '0%' THEN p || substr(d, 2)
              ELSE p || d END
  FROM (SELECT regexp_replace(trim(coalesce(v, '')), '^\+', '') AS d, nullif(trim(v_prefix), '') AS p) x $$;

CREATE FUNCTION ws_login(v_username text, v_password text) RETURNS boolean LANGUAGE sql STABLE AS $$
  SELECT EXISTS (SELECT 1 FROM mps_pkg.ws_account WHERE username = v_username AND password = v_password) $$;

-- the package MPS means: a sub-service by its code, else the first package of the service named by id, code or name
CREATE FUNCTION ws_sub_of(v text) RETURNS SETOF mps_pkg.sub_services LANGUAGE sql STABLE AS $$
  SELECT u.* FROM mps_pkg.sub_services u JOIN mps_pkg.services s ON s.id = u.service_id
  WHERE u.is_active = '1' AND s.is_active = '1'
    AND (upper(u.code) = upper(trim(v)) OR s.id::text = trim(v) OR upper(s.code) = upper(trim(v))
         OR upper(s.name) = upper(trim(v)))
  ORDER BY (upper(u.code) = upper(trim(v))) DESC, (u.days IS NOT NULL) DESC, u.id
  LIMIT 1 $$;

-- a subscription notice; v_apply false = only say whether it may be done (as mode 'CHECK' does)
CREATE FUNCTION ws_sub(v_channel text, v_username text, v_password text, v_service text, v_msisdn text,
  v_params text, v_mode text, v_amount text, v_prefix text, v_note text, v_apply boolean) RETURNS text
LANGUAGE plpgsql AS $$
DECLARE m text := ws_msisdn(v_msisdn, v_prefix); u sub_services%ROWTYPE; active bigint;
  doit boolean := v_apply AND upper(coalesce(v_mode, '')) <> 'CHECK';
  charged boolean := coalesce(v_amount, '') ~ '^\s*\d+(\.\d+)?\s*$' AND v_amount::numeric > 0;
BEGIN
  SELECT * INTO u FROM ws_sub_of(v_service);
  IF NOT ws_login(v_username, v_password) THEN
    RETURN '1|Invalid username or password';
  ELSIF m IS NULL THEN
    RETURN '2|Invalid msisdn';
  ELSIF u.id IS NULL THEN
    RETURN '3|Service not found';
  ELSIF v_params IS NULL OR v_params NOT IN ('0', '1') THEN
    RETURN '4|Invalid params';
  END IF;
  SELECT id INTO active FROM subscriptions
  WHERE msisdn = m AND service_id = u.service_id AND sub_service_id = u.id AND isactive = '1' ORDER BY id DESC LIMIT 1;
  IF v_params = '0' THEN
    IF NOT doit THEN
      RETURN CASE WHEN active IS NULL THEN '0|success' ELSE '5|Already registered' END;
    ELSIF active IS NOT NULL THEN
      UPDATE subscriptions SET ngay_update_cuoc = CASE WHEN charged THEN now() ELSE ngay_update_cuoc END
      WHERE id = active;
    ELSE
      INSERT INTO subscriptions (msisdn, service_id, sub_service_id, kenh_dk, ngay_update_cuoc, note)
      VALUES (m, u.service_id, u.id, v_channel, CASE WHEN charged THEN now() END, v_note);
    END IF;
  ELSE
    IF active IS NULL THEN
      RETURN '6|Not registered';
    ELSIF doit THEN
      UPDATE subscriptions SET isactive = '0', kenh_huy = v_channel, ngay_huy = now()
      WHERE msisdn = m AND service_id = u.service_id AND sub_service_id = u.id AND isactive = '1';
    END IF;
  END IF;
  RETURN '0|success';
END $$;

CREATE OR REPLACE PROCEDURE process_sms_sub(v_username text, v_password text, v_serviceid text, v_msisdn text,
  v_chargetime text, v_paramss text, v_mode text, v_amount text, v_command text, v_prefix text, v_transaction text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE res text := ws_sub('SMS', v_username, v_password, v_serviceid, v_msisdn, v_paramss, v_mode, v_amount, v_prefix,
  v_transaction, true);
BEGIN
  INSERT INTO ws_log (kind, username, service, msisdn, chargetime, params, mode, amount, command, transaction_id, result)
  VALUES ('SUB', v_username, v_serviceid, v_msisdn, v_chargetime, v_paramss, v_mode, v_amount, v_command, v_transaction, res);
  OPEN p_result FOR SELECT res AS result;
END $$;

-- whether a one-time buy (params '0') or cancel ('1') may be done; changes nothing
CREATE OR REPLACE PROCEDURE process_sms_sub_check(v_username text, v_password text, v_serviceid text, v_msisdn text,
  v_chargetime text, v_paramss text, v_mode text, v_amount text, v_command text, v_prefix text, v_transaction text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE res text := ws_sub('SMS', v_username, v_password, v_serviceid, v_msisdn, v_paramss, v_mode, v_amount, v_prefix,
  v_transaction, false);
BEGIN
  INSERT INTO ws_log (kind, username, service, msisdn, chargetime, params, mode, amount, command, transaction_id, result)
  VALUES ('SUB_CHECK', v_username, v_serviceid, v_msisdn, v_chargetime, v_paramss, v_mode, v_amount, v_command,
          v_transaction, res);
  OPEN p_result FOR SELECT res AS result;
END $$;

CREATE OR REPLACE PROCEDURE process_ussd_sub(v_username text, v_password text, v_servicename text, v_msisdn text,
  v_chargetime text, v_paramss text, v_mode text, v_amount text, v_transactionid text, v_other_and_more text,
  v_prefix text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE res text := ws_sub('USSD', v_username, v_password, v_servicename, v_msisdn, v_paramss, v_mode, v_amount,
  v_prefix, v_transactionid, true);
BEGIN
  INSERT INTO ws_log (kind, username, service, msisdn, chargetime, params, mode, amount, transaction_id, other, result)
  VALUES ('USSD_SUB', v_username, v_servicename, v_msisdn, v_chargetime, v_paramss, v_mode, v_amount, v_transactionid,
          v_other_and_more, res);
  OPEN p_result FOR SELECT res AS result;
END $$;

-- the result of a charge (params '0' = charged): a charged msisdn is registered to the package, or renewed
-- (ngay_update_cuoc); a failed charge is only recorded
CREATE OR REPLACE PROCEDURE process_sms_charge(v_username text, v_password text, v_serviceid text, v_msisdn text,
  v_chargetime text, v_paramss text, v_mode text, v_amount text, v_prefix text, v_command text, v_transaction text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE m text := ws_msisdn(v_msisdn, v_prefix); u sub_services%ROWTYPE; res text := '0|success';
BEGIN
  SELECT * INTO u FROM ws_sub_of(v_serviceid);
  IF NOT ws_login(v_username, v_password) THEN
    res := '1|Invalid username or password';
  ELSIF m IS NULL THEN
    res := '2|Invalid msisdn';
  ELSIF u.id IS NULL THEN
    res := '3|Service not found';
  ELSIF v_paramss = '0' THEN
    UPDATE subscriptions SET ngay_update_cuoc = now()
    WHERE msisdn = m AND service_id = u.service_id AND sub_service_id = u.id AND isactive = '1';
    IF NOT FOUND THEN
      INSERT INTO subscriptions (msisdn, service_id, sub_service_id, kenh_dk, ngay_update_cuoc, note)
      VALUES (m, u.service_id, u.id, 'MPS', now(), v_transaction);
    END IF;
  END IF;
  INSERT INTO ws_log (kind, username, service, msisdn, chargetime, params, mode, amount, command, transaction_id, result)
  VALUES ('CHARGE', v_username, v_serviceid, v_msisdn, v_chargetime, v_paramss, v_mode, v_amount, v_command,
          v_transaction, res);
  OPEN p_result FOR SELECT res AS result;
END $$;

-- an MO keyword (the first word of v_command) of the service: '0|<reply>'
CREATE OR REPLACE PROCEDURE process_sms_keyword(v_username text, v_password text, v_serviceid text, v_msisdn text,
  v_chargetime text, v_paramss text, v_mode text, v_amount text, v_prefix text, v_command text, v_transaction text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE m text := ws_msisdn(v_msisdn, v_prefix); u sub_services%ROWTYPE; k ws_keyword%ROWTYPE; sub boolean; res text;
BEGIN
  SELECT * INTO u FROM ws_sub_of(v_serviceid);
  SELECT * INTO k FROM ws_keyword
  WHERE service_id = u.service_id AND upper(keyword) = upper(split_part(trim(coalesce(v_command, '')), ' ', 1))
  ORDER BY id LIMIT 1;
  sub := EXISTS (SELECT 1 FROM subscriptions WHERE msisdn = m AND service_id = u.service_id AND isactive = '1');
  IF NOT ws_login(v_username, v_password) THEN
    res := '1|Invalid username or password';
  ELSIF m IS NULL THEN
    res := '2|Invalid msisdn';
  ELSIF u.id IS NULL THEN
    res := '3|Service not found';
  ELSIF k.id IS NULL THEN
    res := '7|Invalid keyword';
  ELSE
    res := '0|' || CASE WHEN sub AND k.reply_sub IS NOT NULL THEN k.reply_sub ELSE k.reply END;
  END IF;
  INSERT INTO ws_log (kind, username, service, msisdn, chargetime, params, mode, amount, command, transaction_id, result)
  VALUES ('KEYWORD', v_username, v_serviceid, v_msisdn, v_chargetime, v_paramss, v_mode, v_amount, v_command,
          v_transaction, res);
  OPEN p_result FOR SELECT res AS result;
END $$;

-- the content of the service for v_paramss (status '0', msg); status non-zero and no msg otherwise
CREATE OR REPLACE PROCEDURE process_get_content(v_username text, v_password text, v_serviceid text, v_msisdn text,
  v_trangid text, v_paramss text, v_mode text, v_amount text, v_prefix text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE m text := ws_msisdn(v_msisdn, v_prefix); u sub_services%ROWTYPE; c text; st text; msg text;
BEGIN
  SELECT * INTO u FROM ws_sub_of(v_serviceid);
  SELECT x.msg INTO c FROM ws_content x
  WHERE x.service_id = u.service_id AND (x.params IS NULL OR upper(x.params) = upper(trim(v_paramss)))
  ORDER BY (x.params IS NOT NULL) DESC, x.vsysdate DESC, x.id DESC LIMIT 1;
  IF NOT ws_login(v_username, v_password) THEN
    st := '1'; msg := 'Invalid username or password'; c := NULL;
  ELSIF m IS NULL THEN
    st := '2'; msg := 'Invalid msisdn'; c := NULL;
  ELSIF u.id IS NULL THEN
    st := '3'; msg := 'Service not found';
  ELSIF c IS NULL THEN
    st := '8'; msg := 'No content';
  ELSE
    st := '0'; msg := 'success';
  END IF;
  INSERT INTO ws_log (kind, username, service, msisdn, params, mode, amount, transaction_id, result)
  VALUES ('CONTENT', v_username, v_serviceid, v_msisdn, v_paramss, v_mode, v_amount, v_trangid, st || '|' || msg);
  OPEN p_result FOR SELECT st AS status, c AS msg, msg AS message;
END $$;

-- seed: the rows a job needs to start (the MPS account; keywords and content of service 1 of mps_pkg.sql)
INSERT INTO ws_account (username, password) VALUES ('mps', 'mps@123');
INSERT INTO ws_keyword (service_id, keyword, reply, reply_sub) VALUES
  (1, 'DK', 'Send DK DAILY or DK WEEKLY to 1515 to register.', 'You are already registered.'),
  (1, 'KT', 'You are not registered. Send DK DAILY to 1515 to register.', 'You are registered to the service.'),
  (1, 'HD', 'DK: register, HUY: cancel, KT: check. Short code 1515.', NULL);
INSERT INTO ws_content (service_id, params, msg) VALUES
  (1, NULL, 'Tip of the day: drink water and smile.'),
  (1, 'DAILY', 'Daily package content: your daily tip is ready.');
