-- Stand-in for the api_pkg SYS_* procedures reached by the systemApi controller (systemDataAccess): the charging
-- configuration of a service and the log of the charges made through the BCCS SOAP gateway.
-- The schema is created by api_pkg.sql, loaded before this file; this file only adds to it (and can be loaded again).
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument; status '0' = success.
-- (USERS_GET_INTERESTS_BY_USER and USERS_GIFT_GET_BUY_TOTAL_USERS, which luckySix reaches, are in api_pkg_users.sql.)
SET search_path = api_pkg, public;

DROP TABLE IF EXISTS sys_service, sys_log_charge CASCADE;
-- a service and how to charge it through the BCCS gateway (sv_charg_url; timeout in milliseconds)
CREATE TABLE sys_service (
  sv_id text PRIMARY KEY, sv_code text, sv_name text, sv_charg_shortcode text, sv_command text, sv_charg_url text,
  sv_charg_user text, sv_charg_pass text, sv_char_timeout text, sv_char_wscode text, sv_charg_rawdata text,
  sv_charg_gworder text, is_active text DEFAULT '1');
-- one row per charge answered by the gateway: cmd_* = the gateway's error/description, err_* = the charge's own result
CREATE TABLE sys_log_charge (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, sv_id text, money text, cmd_code text, cmd_msg text,
  err_code text, err_msg text, is_renew text, status text, vsysdate timestamp DEFAULT now());

CREATE OR REPLACE PROCEDURE sys_get_service_by_id(v_sv_id text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT s.sv_id, s.sv_code, s.sv_name, s.sv_charg_shortcode, s.sv_command, s.sv_charg_url, s.sv_charg_user,
           s.sv_charg_pass, s.sv_char_timeout, s.sv_char_wscode, s.sv_charg_rawdata, s.sv_charg_gworder
    FROM sys_service s WHERE s.sv_id = v_sv_id AND s.is_active = '1';
END $$;

-- status '0' when the gateway answered (cmd_code '0') and the charge went through (err_code '0'); '1' with the
-- gateway's description when the gateway failed; '2' with the charge's message when the charge was refused
CREATE OR REPLACE PROCEDURE sys_update_log_charge(v_msisdn text, v_sv_id text, v_money text, v_cmd_code text,
  v_cmd_msg text, v_err_code text, v_err_msg text, v_isrenew text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE st text; msg text;
BEGIN
  IF v_cmd_code IS DISTINCT FROM '0' THEN
    st := '1'; msg := coalesce(v_cmd_msg, 'Gateway error');
  ELSIF v_err_code IS DISTINCT FROM '0' THEN
    st := '2'; msg := coalesce(v_err_msg, 'Charge failed');
  ELSE
    st := '0'; msg := 'success';
  END IF;
  INSERT INTO sys_log_charge (msisdn, sv_id, money, cmd_code, cmd_msg, err_code, err_msg, is_renew, status)
  VALUES (v_msisdn, v_sv_id, v_money, v_cmd_code, v_cmd_msg, v_err_code, v_err_msg, coalesce(v_isrenew, '0'), st);
  OPEN p_result FOR SELECT st AS status, msg AS message;
END $$;

-- seed: the rows a job needs to start (the service systemApi charges; the gateway stand-in listens on 5081)
INSERT INTO sys_service (sv_id, sv_code, sv_name, sv_charg_shortcode, sv_command, sv_charg_url, sv_charg_user,
  sv_charg_pass, sv_char_timeout, sv_char_wscode, sv_charg_rawdata, sv_charg_gworder) VALUES
  ('1', 'SYS1', 'System charge', '1515', 'CHARGE', 'http://127.0.0.1:5081/bccs', 'bccs_user', 'bccs_pass', '10000',
   'wsChargeMoney', '', '1');
