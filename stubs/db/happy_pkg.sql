-- Stand-in for the Oracle package HAPPY_PKG (happyCall controller): its plain tables and procedures on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- A Happy Call code is given to a subscriber (msisdn) of a service by a command (cmd); is_sub '1' = the number was a
-- subscriber then, is_win = the prize it won ('0' = none).
DROP SCHEMA IF EXISTS happy_pkg CASCADE;
CREATE SCHEMA happy_pkg;
SET search_path = happy_pkg, public;

-- a 'dd/MM/yyyy' day, or NULL when the value is no filter
CREATE FUNCTION day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN nf(v) THEN NULL ELSE to_date(v, 'DD/MM/YYYY') END $$;

CREATE TABLE code (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, service_id text, code text, cmd text,
  is_sub text DEFAULT '0', is_win text DEFAULT '0', vsysdate timestamp DEFAULT now());

-- the codes of v_users (an msisdn) in a service, by code, day range (dd/MM/yyyy, both days included) and win type
-- (is_win); newest first
CREATE PROCEDURE search_code(v_users text, v_serviceid text, v_code text, v_fromdate text, v_todate text,
  v_wintype text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT c.id, c.msisdn, c.code, fmt(c.vsysdate) AS vsysdate, c.is_sub, c.is_win, c.cmd
    FROM code c
    WHERE (nf(v_users) OR c.msisdn = v_users) AND (nf(v_serviceid) OR c.service_id = v_serviceid)
      AND (nf(v_code) OR c.code = v_code)
      AND (day(v_fromdate) IS NULL OR c.vsysdate >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR c.vsysdate < day(v_todate) + 1)
      AND (nf(v_wintype) OR c.is_win = v_wintype)
    ORDER BY c.vsysdate DESC, c.id DESC;
END $$;

-- seed: the rows a job needs to start (nothing in the program gives codes out: the codes to search)
INSERT INTO code (msisdn, service_id, code, cmd, is_sub, is_win, vsysdate) VALUES
  ('85512345678', '1', 'HC100001', 'DK', '1', '0', date_trunc('day', now()) - interval '2 days' + interval '9 hours'),
  ('85512345678', '1', 'HC100002', 'CALL', '1', '1', date_trunc('day', now()) - interval '1 day' + interval '10 hours'),
  ('85512345678', '1', 'HC100003', 'CALL', '1', '0', date_trunc('day', now()) + interval '8 hours'),
  ('85587654321', '1', 'HC100004', 'CALL', '0', '2', date_trunc('day', now()) - interval '1 day' + interval '15 hours'),
  ('85587654321', '2', 'HC200001', 'DK', '1', '0', date_trunc('day', now()) + interval '7 hours');
