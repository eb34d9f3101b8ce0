-- Stand-in for the Oracle package MPS_PKG: its plain tables and procedures on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument; status '0' = success.
-- Services charged through the MPS gateway, their sub-services (packages with a price), subscriptions, and the coin
-- wallet of the subApi controller (coin packages bought through MPS, exchange items paid with coins).
DROP SCHEMA IF EXISTS mps_pkg CASCADE;
CREATE SCHEMA mps_pkg;
SET search_path = mps_pkg, public;

-- a 'dd/MM/yyyy' or 'dd/MM/yyyy HH24:MI:SS' value; NULL for no filter, another format, or a day on or before
-- 01/01/1990 (the callers' default for "no date")
CREATE FUNCTION ts(v text) RETURNS timestamp LANGUAGE sql STABLE AS $$
  SELECT t FROM (SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}$' THEN to_date(v, 'DD/MM/YYYY')::timestamp
                             WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4} \d{1,2}:\d{1,2}(:\d{1,2})?$'
                               THEN to_timestamp(v, 'DD/MM/YYYY HH24:MI:SS')::timestamp END AS t) x
  WHERE t > timestamp '1990-01-01' $$;
-- the exclusive upper bound of a 'to' value: the next day for a day, the next second for a time
CREATE FUNCTION ts_end(v text) RETURNS timestamp LANGUAGE sql STABLE AS $$
  SELECT ts(v) + CASE WHEN v ~ ' ' THEN interval '1 second' ELSE interval '1 day' END $$;
-- a number, NULL for anything else
CREATE FUNCTION num(v text) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN v ~ '^\s*-?\d+(\.\d+)?\s*$' THEN v::numeric END $$;

-- a service charged through the MPS gateway at mps_ip:mps_port; type groups services for GET_SERVICE_NEW
CREATE TABLE services (
  id bigint PRIMARY KEY, code text, name text, type text, country_code text, short_code text, mps_ip text,
  mps_port text, is_active text DEFAULT '1');
-- a package of a service, charged by MPS with its code as subServiceCode; days = the period one charge pays
-- for a subscription, NULL for a one-off purchase (a coin package)
CREATE TABLE sub_services (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id bigint, code text, name text, price numeric,
  days integer, is_active text DEFAULT '1');
-- isactive '1' registered, '0' cancelled; kenh = channel, ngay_dk = registered, ngay_huy = cancelled,
-- ngay_update_cuoc = last charge
CREATE TABLE subscriptions (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, service_id bigint, sub_service_id bigint,
  isactive text DEFAULT '1', kenh_dk text, ngay_dk timestamp DEFAULT now(), kenh_huy text, ngay_huy timestamp,
  ngay_update_cuoc timestamp, note text);
-- type '1' = coin package bought with money (code_coins is the sub-service code MPS charges; money its price),
-- type '2' = exchange item paid with coins (money = what the item is worth)
CREATE TABLE coins_items (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id bigint, code_coins text, name text, type text,
  coins numeric, money numeric, is_active text DEFAULT '1');
CREATE TABLE coins_wallet (users text, service_id bigint, coins numeric DEFAULT 0, PRIMARY KEY (users, service_id));
-- one row per wallet movement, coins signed (+ credit, - debit); type: '0' refund, '1' credit (a bought package),
-- '2' debit (an exchange), '3' reward/gift, or the type given to COINS_UPDATE
CREATE TABLE coins_his (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, users text, service_id bigint, code_coins text, type text,
  money numeric, coins numeric, buy_date timestamp DEFAULT now());
-- one row per charge recorded by UPDATE_MPS_DB (the OTP is not kept)
CREATE TABLE mps_charge_log (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, service_id bigint, sub_service_code text,
  request_id text, status text, money numeric, note text, vsysdate timestamp DEFAULT now());

-- the MPS gateway of a service ------------------------------------------------------------------------------------

CREATE PROCEDURE mps_get_by_id(v_serviceid text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR SELECT s.mps_ip, s.mps_port FROM services s WHERE s.id::text = v_serviceid;
END $$;

-- records a charge; a successful one ('0') of a subscription sub-service registers the msisdn to it, or renews
-- the registration (ngay_update_cuoc)
CREATE PROCEDURE update_mps_db(v_msisdn text, v_serviceid text, v_subservice text, v_requestid text, v_otp text,
  v_status text, v_money text, v_note text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE sv bigint; sub bigint;
BEGIN
  IF nf(v_msisdn) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid msisdn' AS message;
    RETURN;
  END IF;
  SELECT id INTO sv FROM services WHERE id::text = v_serviceid;
  IF sv IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Service not found' AS message;
    RETURN;
  END IF;
  INSERT INTO mps_charge_log (msisdn, service_id, sub_service_code, request_id, status, money, note)
  VALUES (v_msisdn, sv, v_subservice, v_requestid, v_status, num(v_money), v_note);
  SELECT id INTO sub FROM sub_services WHERE service_id = sv AND code = v_subservice AND days IS NOT NULL;
  IF v_status = '0' AND sub IS NOT NULL THEN
    UPDATE subscriptions SET ngay_update_cuoc = now()
    WHERE msisdn = v_msisdn AND service_id = sv AND sub_service_id = sub AND isactive = '1';
    IF NOT FOUND THEN
      INSERT INTO subscriptions (msisdn, service_id, sub_service_id, kenh_dk, ngay_update_cuoc)
      VALUES (v_msisdn, sv, sub, 'MPS', now());
    END IF;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- services of a type ('-1' = all)
CREATE PROCEDURE get_service_new(v_ntype text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT s.id, s.code, s.name, s.country_code, s.short_code
    FROM services s WHERE s.is_active = '1' AND (nf(v_ntype) OR s.type = v_ntype) ORDER BY s.id;
END $$;

-- subscriptions ---------------------------------------------------------------------------------------------------

-- '0' when the msisdn has an active registration to the service, '1' when not
CREATE PROCEDURE sub_api_check_status(v_msisdn text, n_sv_id text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT nf(n_sv_id) AND NOT EXISTS (SELECT 1 FROM services WHERE id::text = n_sv_id) THEN
    OPEN p_result FOR SELECT '2' AS status, 'Service not found' AS message;
  ELSIF EXISTS (SELECT 1 FROM subscriptions WHERE msisdn = v_msisdn AND isactive = '1'
                AND (nf(n_sv_id) OR service_id::text = n_sv_id)) THEN
    OPEN p_result FOR SELECT '0' AS status, 'Subscribed' AS message;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Not subscribed' AS message;
  END IF;
END $$;

-- every registration (active or cancelled) of the msisdn
CREATE PROCEDURE sub_api_get_list(v_msisdn text, n_sv_id text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT b.msisdn, b.isactive, b.kenh_dk, fmt(b.ngay_dk) AS ngay_dk, b.kenh_huy, fmt(b.ngay_huy) AS ngay_huy,
           fmt(b.ngay_update_cuoc) AS ngay_update_cuoc, s.code AS sv_code, s.name AS sv_name, b.service_id AS serviceid,
           b.sub_service_id AS subserviceid
    FROM subscriptions b JOIN services s ON s.id = b.service_id
    WHERE (nf(v_msisdn) OR b.msisdn = v_msisdn) AND (nf(n_sv_id) OR b.service_id::text = n_sv_id)
    ORDER BY b.id DESC;
END $$;

-- the sub-services the msisdn is registered to now
CREATE PROCEDURE sub_api_get_subservicrcode(v_msisdn text, n_sv_id text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT u.code AS subservicecode, u.name AS subservicename, fmt(b.ngay_dk) AS ngay_dk, b.kenh_dk
    FROM subscriptions b JOIN sub_services u ON u.id = b.sub_service_id
    WHERE b.isactive = '1' AND (nf(v_msisdn) OR b.msisdn = v_msisdn) AND (nf(n_sv_id) OR b.service_id::text = n_sv_id)
    ORDER BY b.id;
END $$;

-- coins -----------------------------------------------------------------------------------------------------------

-- after MPS charged package v_subservicecode: credit its coins to the wallet
CREATE PROCEDURE coins_buy(v_users text, v_serviceid text, v_subservicecode text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE it coins_items;
BEGIN
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid user' AS message;
    RETURN;
  END IF;
  SELECT * INTO it FROM coins_items
  WHERE service_id::text = v_serviceid AND code_coins = v_subservicecode AND type = '1' AND is_active = '1';
  IF it.id IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Coin package not found' AS message;
    RETURN;
  END IF;
  INSERT INTO coins_wallet (users, service_id, coins) VALUES (v_users, it.service_id, it.coins)
  ON CONFLICT (users, service_id) DO UPDATE SET coins = coins_wallet.coins + excluded.coins;
  INSERT INTO coins_his (users, service_id, code_coins, type, money, coins)
  VALUES (v_users, it.service_id, it.code_coins, '1', it.money, it.coins);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- pays item v_subservicecode with coins of the wallet (v_type, when given, is the item's type)
CREATE PROCEDURE coins_change(v_users text, v_serviceid text, v_subservicecode text, v_type text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE it coins_items; have numeric;
BEGIN
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid user' AS message;
    RETURN;
  END IF;
  SELECT * INTO it FROM coins_items
  WHERE service_id::text = v_serviceid AND code_coins = v_subservicecode AND is_active = '1'
    AND (nf(v_type) OR type = v_type);
  IF it.id IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Item not found' AS message;
    RETURN;
  END IF;
  SELECT coins INTO have FROM coins_wallet WHERE users = v_users AND service_id = it.service_id FOR UPDATE;
  IF coalesce(have, 0) < it.coins THEN
    OPEN p_result FOR SELECT '3' AS status, 'Not enough coins' AS message;
    RETURN;
  END IF;
  UPDATE coins_wallet SET coins = coins - it.coins WHERE users = v_users AND service_id = it.service_id;
  INSERT INTO coins_his (users, service_id, code_coins, type, money, coins)
  VALUES (v_users, it.service_id, it.code_coins, '2', it.money, -it.coins);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- adds v_totalcoin to the wallet: type '2' takes it away, '0', '1', '3' add it, '-1' adds it with its sign
CREATE PROCEDURE coins_update(v_users text, v_serviceid text, v_subservicecode text, v_totalcoin text, v_type text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE sv bigint; amount numeric := num(v_totalcoin); have numeric;
BEGIN
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid user' AS message;
    RETURN;
  END IF;
  SELECT id INTO sv FROM services WHERE id::text = v_serviceid;
  IF sv IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Service not found' AS message;
    RETURN;
  END IF;
  IF coalesce(amount, 0) = 0 THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid coins' AS message;
    RETURN;
  END IF;
  IF v_type = '2' THEN
    amount := -abs(amount);
  ELSIF v_type IN ('0', '1', '3') THEN
    amount := abs(amount);
  ELSIF NOT nf(v_type) THEN
    OPEN p_result FOR SELECT '5' AS status, 'Invalid type' AS message;
    RETURN;
  END IF;
  SELECT coins INTO have FROM coins_wallet WHERE users = v_users AND service_id = sv FOR UPDATE;
  IF coalesce(have, 0) + amount < 0 THEN
    OPEN p_result FOR SELECT '3' AS status, 'Not enough coins' AS message;
    RETURN;
  END IF;
  INSERT INTO coins_wallet (users, service_id, coins) VALUES (v_users, sv, amount)
  ON CONFLICT (users, service_id) DO UPDATE SET coins = coins_wallet.coins + excluded.coins;
  INSERT INTO coins_his (users, service_id, code_coins, type, coins)
  VALUES (v_users, sv, CASE WHEN NOT nf(v_subservicecode) THEN v_subservicecode END,
          CASE WHEN nf(v_type) THEN CASE WHEN amount > 0 THEN '1' ELSE '2' END ELSE v_type END, amount);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- coin packages (type '1') and exchange items (type '2') of the service; v_users is not used
CREATE PROCEDURE coins_get_list(v_users text, v_serviceid text, v_type text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT i.id, i.code_coins AS codecoins, i.name
    FROM coins_items i
    WHERE i.is_active = '1' AND (nf(v_serviceid) OR i.service_id::text = v_serviceid) AND (nf(v_type) OR i.type = v_type)
    ORDER BY i.service_id, i.type, i.id;
END $$;

CREATE PROCEDURE coins_get_his(v_users text, v_serviceid text, v_type text, v_tungay text, v_denngay text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT h.users, fmt(h.buy_date) AS buy_date, h.money, h.coins, h.type
    FROM coins_his h
    WHERE (nf(v_users) OR h.users = v_users) AND (nf(v_serviceid) OR h.service_id::text = v_serviceid)
      AND (nf(v_type) OR h.type = v_type)
      AND (ts(v_tungay) IS NULL OR h.buy_date >= ts(v_tungay))
      AND (ts(v_denngay) IS NULL OR h.buy_date < ts_end(v_denngay))
    ORDER BY h.id DESC;
END $$;

-- seed: the rows a job needs to start
-- service 1, charged through the MPS gateway stand-in on 127.0.0.1:5080
INSERT INTO services (id, code, name, type, country_code, short_code, mps_ip, mps_port)
VALUES (1, 'SUB', 'Subscription service', '1', '856', '1515', '127.0.0.1', '5080');
INSERT INTO sub_services (service_id, code, name, price, days) VALUES
  (1, 'DAILY', 'Daily package', 500, 1),
  (1, 'WEEKLY', 'Weekly package', 3000, 7),
  (1, 'C10', '10 coins', 1000, NULL),
  (1, 'C50', '50 coins', 4500, NULL);
INSERT INTO coins_items (service_id, code_coins, name, type, coins, money) VALUES
  (1, 'C10', '10 coins', '1', 10, 1000),
  (1, 'C50', '50 coins', '1', 50, 4500),
  (1, 'EX1000', 'Airtime 1000', '2', 20, 1000),
  (1, 'EX5000', 'Airtime 5000', '2', 90, 5000);
