-- Stand-in for the Oracle package api_pkg: its plain tables and procedures on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
DROP SCHEMA IF EXISTS api_pkg CASCADE;
CREATE SCHEMA api_pkg;
SET search_path = api_pkg, public;

-- error-code messages: display0/display1 by language, per channel or for every channel ('-1'), per MPS service or all ('-1')
CREATE TABLE err_code (code text NOT NULL, channel text DEFAULT '-1', service_id text DEFAULT '-1', display0 text, display1 text);

CREATE PROCEDURE err_code_get(v_code text, v_serviceid text, v_channel text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT code, CASE WHEN v_language = '1' THEN coalesce(display1, display0) ELSE display0 END AS message
    FROM err_code
    WHERE code = v_code AND channel IN (coalesce(v_channel, '-1'), '-1') AND service_id IN (coalesce(v_serviceid, '-1'), '-1')
    ORDER BY (channel = '-1'), (service_id = '-1') LIMIT 1;
END $$;
