-- Stand-in for the Oracle package CONVERT_COINS_MONEY_PKG: its procedures on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- Its tables (loto.account, loto.convert_money) are shared with the other loto packages and live in schema loto
-- (stubs/db/loto.sql, loaded after this file: the names are only looked up when a procedure runs).
DROP SCHEMA IF EXISTS convert_coins_money_pkg CASCADE;
CREATE SCHEMA convert_coins_money_pkg;
SET search_path = convert_coins_money_pkg, public;

-- a 'dd/MM/yyyy' (or 'yyyy-MM-dd') day, time part ignored; NULL when the value is no filter or not a date
CREATE FUNCTION day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}' THEN to_date(substring(v FROM '^\d{1,2}/\d{1,2}/\d{4}'), 'DD/MM/YYYY')
              WHEN v ~ '^\d{4}-\d{1,2}-\d{1,2}' THEN to_date(substring(v FROM '^\d{4}-\d{1,2}-\d{1,2}'), 'YYYY-MM-DD') END $$;
CREATE FUNCTION rows_on_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^\d+$' AND v::bigint > 0 THEN v::bigint ELSE 1000000000 END $$;
CREATE FUNCTION seq_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^\d+$' AND v::bigint > 0 THEN v::bigint ELSE 1 END $$;

-- A request to turn v_money of the user's coins into money for v_msisdn_topup: channelPayment '1' airtime top-up,
-- '2' wallet. The coins are debited now; the request waits (status '0') for the payment job.
-- Answers status '0' and the request id as paymentCode, or '4' (bad request) / '-12' (not enough coins).
CREATE PROCEDURE requestchange(v_user text, v_msisdn_topup text, v_channel text, v_channelpayment text, v_money text,
  v_language text, v_serviceid text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE sv text := coalesce(nullif(v_serviceid, '-1'), '1'); amount numeric; req bigint;
BEGIN
  IF v_user IS NULL OR v_msisdn_topup IS NULL OR coalesce(v_channelpayment, '') NOT IN ('1', '2')
     OR coalesce(v_money, '') !~ '^\d+$' OR v_money::numeric <= 0 THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid request' AS message, '' AS paymentcode;
    RETURN;
  END IF;
  amount := v_money::numeric;
  UPDATE loto.account SET coin = coin - amount WHERE users = v_user AND service_id = sv AND coin >= amount;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '-12' AS status, 'Not enough coins' AS message, '' AS paymentcode;
    RETURN;
  END IF;
  INSERT INTO loto.convert_money (service_id, acount_send, acount_receive, money, channel_request, channel_payment, language)
  VALUES (sv, v_user, v_msisdn_topup, amount, v_channel, v_channelpayment, v_language) RETURNING id INTO req;
  UPDATE loto.convert_money SET reqeust_id = 'CV' || lpad(req::text, 8, '0') WHERE id = req;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, 'CV' || lpad(req::text, 8, '0') AS paymentcode;
END $$;

-- The conversion requests, paged: v_type = status, v_transferType = channel payment, dates on the request time.
-- v_id is a request id; the C# caller (src/Code/ApiProcessToken/Controllers/loto.cs:113) passes the request channel
-- there, so a request channel matches too.
CREATE PROCEDURE getconvertmoneylist(v_serviceid text, v_users text, v_type text, v_order text, v_rowsonpage text,
  v_seqpage text, v_id text, v_language text, v_fromdate text, v_todate text, v_transfertype text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page, count(*) OVER () AS total_row,
           row_number() OVER (ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -c.id ELSE c.id END) AS seq,
           c.id, c.acount_send, c.acount_receive, fmt(c.time_request) AS timerequest, fmt(c.time_topup) AS timetopup,
           c.status, c.money, c.channel_request, c.channel_payment, c.reqeust_id, c.response_id, c.err_code, c.err_msg,
           c.service_id
    FROM loto.convert_money c
    WHERE (nf(v_serviceid) OR c.service_id = v_serviceid) AND (nf(v_users) OR c.acount_send = v_users)
      AND (nf(v_type) OR c.status = v_type) AND (nf(v_transfertype) OR c.channel_payment = v_transfertype)
      AND (nf(v_id) OR c.id::text = v_id OR c.channel_request = v_id)
      AND (day(v_fromdate) IS NULL OR c.time_request >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR c.time_request < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -c.id ELSE c.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;
