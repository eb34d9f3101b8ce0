-- Stand-in for the api_pkg SUB_*/API_* procedures of subDataAccess (subApi controller): MT SMS, top-ups and
-- subscriptions. The schema is created by api_pkg.sql, loaded before this file; this file only adds to it (and can
-- be loaded again). Services, sub-services and subscriptions are the tables of mps_pkg (mps_pkg.sql).
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument; status '0' = success.
SET search_path = api_pkg, public;

DROP TABLE IF EXISTS mt_queue, topup_queue CASCADE;
-- MT SMS waiting for the SMS gateway (status '0' waiting, '1' sent); written by API_SEND_MT, API_SEND_BULK_MT and
-- news_pkg.svs_send_sms
CREATE TABLE mt_queue (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, service_id text, short_code text, message text,
  status text DEFAULT '0', vsysdate timestamp DEFAULT now());
-- airtime top-ups waiting for the top-up gateway (status '0' waiting, '1' done)
CREATE TABLE topup_queue (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, service_id text, money numeric, message text,
  status text DEFAULT '0', vsysdate timestamp DEFAULT now());

CREATE OR REPLACE PROCEDURE api_send_mt(v_msisdn text, n_sv_id text, v_message text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE sc text;
BEGIN
  IF v_msisdn IS NULL OR v_message IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid msisdn or message' AS message;
    RETURN;
  END IF;
  SELECT s.short_code INTO sc FROM mps_pkg.services s WHERE s.id::text = n_sv_id;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '2' AS status, 'Service not found' AS message;
    RETURN;
  END IF;
  INSERT INTO mt_queue (msisdn, service_id, short_code, message) VALUES (v_msisdn, n_sv_id, sc, v_message);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- one MT to every active subscriber of the service (of sub-service v_type, code or id, when given)
CREATE OR REPLACE PROCEDURE api_send_bulk_mt(n_sv_id text, v_message text, v_type text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE sc text; n bigint;
BEGIN
  IF v_message IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid message' AS message;
    RETURN;
  END IF;
  SELECT s.short_code INTO sc FROM mps_pkg.services s WHERE s.id::text = n_sv_id;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '2' AS status, 'Service not found' AS message;
    RETURN;
  END IF;
  INSERT INTO mt_queue (msisdn, service_id, short_code, message)
  SELECT DISTINCT b.msisdn, n_sv_id, sc, v_message
  FROM mps_pkg.subscriptions b JOIN mps_pkg.sub_services u ON u.id = b.sub_service_id
  WHERE b.isactive = '1' AND b.service_id::text = n_sv_id
    AND (v_type IS NULL OR v_type = '-1' OR u.code = v_type OR u.id::text = v_type);
  GET DIAGNOSTICS n = ROW_COUNT;
  IF n = 0 THEN
    OPEN p_result FOR SELECT '3' AS status, 'No subscriber' AS message;
  ELSE
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

CREATE OR REPLACE PROCEDURE api_topup(v_msisdn text, n_sv_id text, v_money text, v_message text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE m numeric := CASE WHEN v_money ~ '^\s*\d+(\.\d+)?\s*$' THEN v_money::numeric END;
BEGIN
  IF v_msisdn IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid msisdn' AS message;
    RETURN;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM mps_pkg.services s WHERE s.id::text = n_sv_id) THEN
    OPEN p_result FOR SELECT '2' AS status, 'Service not found' AS message;
    RETURN;
  END IF;
  IF coalesce(m, 0) = 0 THEN
    OPEN p_result FOR SELECT '3' AS status, 'Invalid money' AS message;
    RETURN;
  END IF;
  INSERT INTO topup_queue (msisdn, service_id, money, message) VALUES (v_msisdn, n_sv_id, m, v_message);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- registers (v_type_rg '1' or 'DK') or cancels ('0' or 'HUY') the msisdn's subscription to sub-service n_packge
-- (code or id) of service n_sv_id; v_protocol is the channel
CREATE OR REPLACE PROCEDURE sub_api_dk_huy(v_msisdn text, v_type_rg text, v_protocol text, n_packge text, n_sv_id text,
  v_note text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE sub_id bigint; sv_id bigint;
BEGIN
  IF v_msisdn IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid msisdn' AS message;
    RETURN;
  END IF;
  SELECT u.id, u.service_id INTO sub_id, sv_id FROM mps_pkg.sub_services u
  WHERE u.service_id::text = n_sv_id AND (u.code = n_packge OR u.id::text = n_packge) AND u.days IS NOT NULL
    AND u.is_active = '1'
  ORDER BY u.id LIMIT 1;
  IF sub_id IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Package not found' AS message;
    RETURN;
  END IF;
  IF upper(v_type_rg) IN ('1', 'DK') THEN
    IF EXISTS (SELECT 1 FROM mps_pkg.subscriptions b WHERE b.msisdn = v_msisdn AND b.sub_service_id = sub_id
               AND b.isactive = '1') THEN
      OPEN p_result FOR SELECT '3' AS status, 'Already registered' AS message;
      RETURN;
    END IF;
    INSERT INTO mps_pkg.subscriptions (msisdn, service_id, sub_service_id, kenh_dk, note)
    VALUES (v_msisdn, sv_id, sub_id, v_protocol, v_note);
  ELSIF upper(v_type_rg) IN ('0', 'HUY') THEN
    UPDATE mps_pkg.subscriptions b SET isactive = '0', kenh_huy = v_protocol, ngay_huy = now(),
      note = coalesce(v_note, b.note)
    WHERE b.msisdn = v_msisdn AND b.sub_service_id = sub_id AND b.isactive = '1';
    IF NOT FOUND THEN
      OPEN p_result FOR SELECT '3' AS status, 'Not registered' AS message;
      RETURN;
    END IF;
  ELSE
    OPEN p_result FOR SELECT '4' AS status, 'Invalid type' AS message;
    RETURN;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;
