-- Stand-in for the Oracle package BALANCE_PKG: its plain tables and procedures on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
DROP SCHEMA IF EXISTS balance_pkg CASCADE;
CREATE SCHEMA balance_pkg;
SET search_path = balance_pkg, public;

-- a 'dd/MM/yyyy' day, or NULL when the value is no filter
CREATE FUNCTION day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN nf(v) THEN NULL ELSE to_date(v, 'DD/MM/YYYY') END $$;
CREATE FUNCTION rows_on_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN nf(v) THEN 1000000000000 ELSE v::bigint END $$;
CREATE FUNCTION seq_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN nf(v) THEN 1 ELSE v::bigint END $$;

CREATE TABLE admin_users (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, username text UNIQUE NOT NULL, password text, role text,
  country_code text, is_lock text DEFAULT '0', total_false text, time_lock text, note text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
CREATE TABLE admin_function (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, role text, name text, link text, note text);
CREATE TABLE company (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, phone text, email text, address text,
  description text, note text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);

CREATE PROCEDURE admin_login(v_user text, v_pass text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT CASE WHEN u.is_lock = '1' THEN '2' ELSE '0' END AS status,
           CASE WHEN u.is_lock = '1' THEN 'User is locked' ELSE 'Success' END AS message, u.role
    FROM admin_users u WHERE u.username = v_user AND u.password = v_pass AND u.is_delete = '0';
END $$;

CREATE PROCEDURE admin_get_role(v_role text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR SELECT id, role, name, link, note FROM admin_function WHERE role = v_role ORDER BY id;
END $$;

CREATE PROCEDURE com_get(v_id text, v_users text, v_name text, v_code text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           c.id, c.code, c.name, c.phone, c.email, c.address, c.description, c.note,
           c.users_created, fmt(c.date_created) AS date_created, c.users_update, fmt(c.date_update) AS date_update
    FROM company c
    WHERE c.is_delete = '0' AND (nf(v_id) OR c.id::text = v_id)
      AND (nf(v_name) OR c.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR c.code = v_code)
      AND (day(v_fromdate) IS NULL OR c.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR c.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -c.id ELSE c.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE com_insert(v_code text, v_name text, v_phone text, v_email text, v_address text, v_description text,
  v_note text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM company WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO company (code, name, phone, email, address, description, note, users_created)
  VALUES (v_code, v_name, v_phone, v_email, v_address, v_description, v_note, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE com_update(v_id text, v_code text, v_name text, v_phone text, v_email text, v_address text,
  v_description text, v_note text, v_users text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM company WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE company SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE company SET code = v_code, name = v_name, phone = v_phone, email = v_email, address = v_address,
      description = v_description, note = v_note, users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

CREATE TABLE service (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, description text, short_code text,
  command_register text, content_en text, content_fr text, content_lc text, note text, company_id text,
  ussd_msg_register_suc text, ussd_msg_register_fail text, ussd_confirm text, is_active text DEFAULT '1',
  is_myservice text DEFAULT '0', is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
CREATE TABLE service_add (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, add_type text, number_display text,
  priority text, service_id text, note text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
CREATE TABLE balance_range (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, v_min text, v_max text,
  is_active text DEFAULT '1', note text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
CREATE TABLE expire_day (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, total_day_use text, v_min text, v_max text,
  is_active text DEFAULT '1', note text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
CREATE TABLE list_sub (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, list_type text, status text,
  is_active text DEFAULT '1', is_delete text DEFAULT '0', note text,
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
CREATE TABLE list_sub_file (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, list_sub_id text, file_id text,
  file_name text, status text DEFAULT '0', total_record bigint DEFAULT 0, total_success bigint DEFAULT 0,
  total_false bigint DEFAULT 0, start_date timestamp, end_date timestamp, is_delete text DEFAULT '0', note text,
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
-- short codes offered to campaigns (rows come from seed data)
CREATE TABLE short_code (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, name text, type text, is_active text DEFAULT '1');
CREATE TABLE param (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, svalues text, note text, status text, code_group text,
  display0 text, display1 text, display2 text, display3 text, display4 text, display5 text, game_id text, channel text,
  is_delete text DEFAULT '0', users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
CREATE TABLE campaign (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, from_date date, to_date date,
  from_hour text, to_hour text, rule_add text, priority text, balance_id text, expire_date_id text, status text,
  note text, number_display text, add_type text, title text, is_reload text DEFAULT '0', is_default text,
  is_myservice text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
-- campaign <-> service (service_add_id is a service id)
CREATE TABLE campaign_add (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, campaign_id text, service_add_id text, ussd_display text,
  key_register text, note text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
-- campaign <-> balance_range ('BAL'), expire_day ('EXP'), short_code ('SC'), list_sub ('SUB')
CREATE TABLE campaign_ref (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, kind text NOT NULL, campaign_id text, ref_id text, note text,
  channel text, language text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
-- sv_id holds a campaign id (balance) or a service id (userApi)
CREATE TABLE blacklist (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, type text, sv_id text, users text,
  vsysdate timestamp DEFAULT now());
CREATE TABLE tmp_promo (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, name text, sv text, msg text, fd text, td text, pc text,
  add_type text, is_delete text DEFAULT '0',
  users_created text, date_created timestamp DEFAULT now(), users_update text, date_update timestamp);
-- daily counters per campaign and service, filled elsewhere; read by the reports
CREATE TABLE campaign_stat (
  campaign_id bigint, service_id bigint, stat_date date, view1 bigint DEFAULT 0, activation1 bigint DEFAULT 0,
  view2 bigint DEFAULT 0, activation2 bigint DEFAULT 0, regist_success bigint DEFAULT 0, regist_fail bigint DEFAULT 0);
CREATE TABLE pro_update (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, pr_id text, users text, date_created timestamp DEFAULT now());

-- admin users ---------------------------------------------------------------------------------------------------

CREATE PROCEDURE users_get(v_id text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT u.id, u.username, u.password, u.role, u.country_code, u.is_lock, u.total_false, u.time_lock, u.note
    FROM admin_users u WHERE u.is_delete = '0' AND (nf(v_id) OR u.id::text = v_id) ORDER BY u.id;
END $$;

CREATE PROCEDURE users_insert(v_username text, v_password text, v_role text, v_country_code text, v_is_lock text,
  v_total_false text, v_time_lock text, v_note text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM admin_users WHERE username = v_username) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Username already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO admin_users (username, password, role, country_code, is_lock, total_false, time_lock, note, users_created)
  VALUES (v_username, v_password, v_role, v_country_code, coalesce(v_is_lock, '0'), v_total_false, v_time_lock, v_note, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE users_update(v_id text, v_username text, v_password text, v_role text, v_country_code text,
  v_is_lock text, v_total_false text, v_time_lock text, v_note text, v_users text, v_type text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM admin_users WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE admin_users SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSIF EXISTS (SELECT 1 FROM admin_users WHERE username = v_username AND id::text <> v_id) THEN
    OPEN p_result FOR SELECT '2' AS status, 'Username already exists' AS msg;
    RETURN;
  ELSE
    UPDATE admin_users SET username = v_username, password = v_password, role = v_role, country_code = v_country_code,
      is_lock = v_is_lock, total_false = v_total_false, time_lock = v_time_lock, note = v_note,
      users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- services (SV) -------------------------------------------------------------------------------------------------

CREATE PROCEDURE sv_get(v_id text, v_users text, v_name text, v_code text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_isactive text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           s.id, s.code, s.name, s.description, s.short_code, s.command_register, s.content_en, s.content_fr,
           s.content_lc, s.note, s.company_id, s.users_created, fmt(s.date_created) AS date_created, s.users_update,
           fmt(s.date_update) AS date_update, s.ussd_msg_register_suc, s.ussd_msg_register_fail, s.ussd_confirm,
           s.is_active, s.is_myservice
    FROM service s
    WHERE s.is_delete = '0' AND (nf(v_id) OR s.id::text = v_id)
      AND (nf(v_name) OR s.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR s.code = v_code)
      AND (nf(v_isactive) OR s.is_active = v_isactive)
      AND (day(v_fromdate) IS NULL OR s.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR s.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -s.id ELSE s.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE sv_insert(v_code text, v_name text, v_description text, v_short_code text, v_command_register text,
  v_content_en text, v_content_fr text, v_content_lc text, v_note text, v_company_id text, v_users text,
  v_ussd_msg_register_suc text, v_ussd_msg_register_fail text, v_ussd_confirm text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM service WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO service (code, name, description, short_code, command_register, content_en, content_fr, content_lc, note,
    company_id, ussd_msg_register_suc, ussd_msg_register_fail, ussd_confirm, users_created)
  VALUES (v_code, v_name, v_description, v_short_code, v_command_register, v_content_en, v_content_fr, v_content_lc,
    v_note, v_company_id, v_ussd_msg_register_suc, v_ussd_msg_register_fail, v_ussd_confirm, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE sv_update(v_id text, v_code text, v_name text, v_description text, v_short_code text,
  v_command_register text, v_content_en text, v_content_fr text, v_content_lc text, v_note text, v_company_id text,
  v_users text, v_type text, v_ussd_msg_register_suc text, v_ussd_msg_register_fail text, v_ussd_confirm text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM service WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE service SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE service SET code = v_code, name = v_name, description = v_description, short_code = v_short_code,
      command_register = v_command_register, content_en = v_content_en, content_fr = v_content_fr,
      content_lc = v_content_lc, note = v_note, company_id = v_company_id,
      ussd_msg_register_suc = v_ussd_msg_register_suc, ussd_msg_register_fail = v_ussd_msg_register_fail,
      ussd_confirm = v_ussd_confirm, users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- service-add configs (SVADD) -----------------------------------------------------------------------------------

CREATE PROCEDURE svadd_get(v_id text, v_users text, v_name text, v_code text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           a.id, a.code, a.name, a.add_type, a.number_display, a.priority, a.service_id, a.note,
           a.users_created, fmt(a.date_created) AS date_created, a.users_update, fmt(a.date_update) AS date_update
    FROM service_add a
    WHERE a.is_delete = '0' AND (nf(v_id) OR a.id::text = v_id)
      AND (nf(v_name) OR a.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR a.code = v_code)
      AND (day(v_fromdate) IS NULL OR a.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR a.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -a.id ELSE a.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE svadd_insert(v_code text, v_name text, v_add_type text, v_number_display text, v_priority text,
  v_service_id text, v_note text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM service_add WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO service_add (code, name, add_type, number_display, priority, service_id, note, users_created)
  VALUES (v_code, v_name, v_add_type, v_number_display, v_priority, v_service_id, v_note, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE svadd_update(v_id text, v_code text, v_name text, v_add_type text, v_number_display text,
  v_priority text, v_service_id text, v_note text, v_users text, v_type text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM service_add WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE service_add SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE service_add SET code = v_code, name = v_name, add_type = v_add_type, number_display = v_number_display,
      priority = v_priority, service_id = v_service_id, note = v_note, users_update = v_users, date_update = now()
    WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- balance ranges (BL) -------------------------------------------------------------------------------------------

CREATE PROCEDURE bl_get(v_id text, v_users text, v_name text, v_code text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_isactive text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           b.id, b.code, b.name, b.v_min, b.v_max, b.is_active, b.note,
           b.users_created, fmt(b.date_created) AS date_created, b.users_update, fmt(b.date_update) AS date_update
    FROM balance_range b
    WHERE b.is_delete = '0' AND (nf(v_id) OR b.id::text = v_id)
      AND (nf(v_name) OR b.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR b.code = v_code)
      AND (nf(v_isactive) OR b.is_active = v_isactive)
      AND (day(v_fromdate) IS NULL OR b.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR b.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -b.id ELSE b.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE bl_insert(v_code text, v_name text, v_min text, v_max text, v_note text, v_users text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM balance_range WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO balance_range (code, name, v_min, v_max, note, users_created)
  VALUES (v_code, v_name, bl_insert.v_min, bl_insert.v_max, v_note, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE bl_update(v_id text, v_code text, v_name text, v_min text, v_max text, v_note text, v_users text,
  v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM balance_range WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE balance_range SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE balance_range SET code = v_code, name = v_name, v_min = bl_update.v_min, v_max = bl_update.v_max,
      note = v_note, users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- expire-day configs (EP) ---------------------------------------------------------------------------------------

CREATE PROCEDURE ep_get(v_id text, v_users text, v_name text, v_code text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_isactive text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           e.id, e.code, e.name, e.total_day_use, e.v_min, e.v_max, e.note,
           e.users_created, fmt(e.date_created) AS date_created, e.users_update, fmt(e.date_update) AS date_update,
           e.is_active
    FROM expire_day e
    WHERE e.is_delete = '0' AND (nf(v_id) OR e.id::text = v_id)
      AND (nf(v_name) OR e.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR e.code = v_code)
      AND (nf(v_isactive) OR e.is_active = v_isactive)
      AND (day(v_fromdate) IS NULL OR e.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR e.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -e.id ELSE e.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE ep_insert(v_code text, v_name text, v_total_day_use text, v_note text, v_users text, v_min text,
  v_max text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM expire_day WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO expire_day (code, name, total_day_use, note, v_min, v_max, users_created)
  VALUES (v_code, v_name, v_total_day_use, v_note, ep_insert.v_min, ep_insert.v_max, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE ep_update(v_id text, v_code text, v_name text, v_total_day_use text, v_note text, v_users text,
  v_type text, v_min text, v_max text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM expire_day WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE expire_day SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE expire_day SET code = v_code, name = v_name, total_day_use = v_total_day_use, note = v_note,
      v_min = ep_update.v_min, v_max = ep_update.v_max, users_update = v_users, date_update = now()
    WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- subscriber lists and their files ------------------------------------------------------------------------------

-- the TOTAL_* columns add up the list's files
CREATE PROCEDURE list_sub_get(v_id text, v_users text, v_sub_type text, v_name text, v_code text, v_fromdate text,
  v_todate text, v_order text, v_rowsonpage text, v_seqpage text, v_isactive text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           l.id, l.code, l.name, l.list_type, l.status, f.total_file, f.total_record, f.total_success, f.total_false,
           l.is_delete, l.note, l.users_created, fmt(l.date_created) AS date_created, l.users_update,
           fmt(l.date_update) AS date_update, l.is_active
    FROM list_sub l
    CROSS JOIN LATERAL (
      SELECT count(*) AS total_file, coalesce(sum(x.total_record), 0) AS total_record,
             coalesce(sum(x.total_success), 0) AS total_success, coalesce(sum(x.total_false), 0) AS total_false
      FROM list_sub_file x WHERE x.list_sub_id = l.id::text AND x.is_delete = '0') f
    WHERE l.is_delete = '0' AND (nf(v_id) OR l.id::text = v_id) AND (nf(v_sub_type) OR l.list_type = v_sub_type)
      AND (nf(v_name) OR l.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR l.code = v_code)
      AND (nf(v_isactive) OR l.is_active = v_isactive)
      AND (day(v_fromdate) IS NULL OR l.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR l.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -l.id ELSE l.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE list_sub_insert(v_code text, v_name text, v_note text, v_users text, v_sub_type text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM list_sub WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO list_sub (code, name, note, list_type, users_created) VALUES (v_code, v_name, v_note, v_sub_type, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE list_sub_update(v_id text, v_code text, v_name text, v_sub_type text, v_note text, v_users text,
  v_type text, v_status text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM list_sub WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE list_sub SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE list_sub SET code = v_code, name = v_name, list_type = v_sub_type, note = v_note, status = v_status,
      users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

CREATE PROCEDURE list_sub_file_get(v_id text, v_users text, v_list_sub_id text, v_name text, v_code text,
  v_fromdate text, v_todate text, v_order text, v_rowsonpage text, v_seqpage text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           f.id, f.code, f.name, f.file_id, f.file_name, f.status, f.total_record, f.total_success, f.total_false,
           f.is_delete, fmt(f.start_date) AS start_date, fmt(f.end_date) AS end_date, f.note,
           f.users_created, fmt(f.date_created) AS date_created, f.users_update, fmt(f.date_update) AS date_update
    FROM list_sub_file f
    WHERE f.is_delete = '0' AND (nf(v_id) OR f.id::text = v_id) AND (nf(v_list_sub_id) OR f.list_sub_id = v_list_sub_id)
      AND (nf(v_name) OR f.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR f.code = v_code)
      AND (day(v_fromdate) IS NULL OR f.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR f.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -f.id ELSE f.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- an uploaded file of a list (no code check: files are not looked up by code)
CREATE PROCEDURE list_sub_file_insert(v_code text, v_name text, v_note text, v_users text, v_list_sub_id text,
  v_file_id text, v_file_name text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO list_sub_file (code, name, note, list_sub_id, file_id, file_name, users_created)
  VALUES (v_code, v_name, v_note, v_list_sub_id, v_file_id, v_file_name, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE list_sub_file_update(v_id text, v_code text, v_name text, v_list_sub_id text, v_note text,
  v_users text, v_type text, v_status text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM list_sub_file WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE list_sub_file SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE list_sub_file SET code = v_code, name = v_name, list_sub_id = v_list_sub_id, note = v_note,
      status = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- params (PAM) and short codes ----------------------------------------------------------------------------------

CREATE PROCEDURE pam_get(v_id text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT m.id, m.code, m.svalues, m.note, m.status, m.code_group, m.display0, m.display1, m.display2, m.display3,
           m.display4, m.display5, m.game_id, m.channel
    FROM param m WHERE m.is_delete = '0' AND (nf(v_id) OR m.id::text = v_id) ORDER BY m.id;
END $$;

CREATE PROCEDURE pam_insert(v_code text, v_svalues text, v_note text, v_status text, v_code_group text,
  v_display0 text, v_display1 text, v_display2 text, v_display3 text, v_display4 text, v_display5 text,
  v_game_id text, v_channel text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM param WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO param (code, svalues, note, status, code_group, display0, display1, display2, display3, display4,
    display5, game_id, channel, users_created)
  VALUES (v_code, v_svalues, v_note, v_status, v_code_group, v_display0, v_display1, v_display2, v_display3,
    v_display4, v_display5, v_game_id, v_channel, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE pam_update(v_id text, v_code text, v_svalues text, v_note text, v_status text, v_code_group text,
  v_display0 text, v_display1 text, v_display2 text, v_display3 text, v_display4 text, v_display5 text,
  v_game_id text, v_channel text, v_users text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM param WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE param SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE param SET code = v_code, svalues = v_svalues, note = v_note, status = v_status, code_group = v_code_group,
      display0 = v_display0, display1 = v_display1, display2 = v_display2, display3 = v_display3,
      display4 = v_display4, display5 = v_display5, game_id = v_game_id, channel = v_channel,
      users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

CREATE PROCEDURE sort_code_get_list(v_type text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT s.id, s.name FROM short_code s WHERE s.is_active = '1' AND (nf(v_type) OR s.type = v_type) ORDER BY s.id;
END $$;

-- campaigns (CAM) -----------------------------------------------------------------------------------------------

CREATE PROCEDURE cam_get(v_id text, v_users text, v_name text, v_code text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_status text, v_isdefault text, v_ismyservice text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           c.id, c.code, c.name, fmt(c.from_date) AS from_date, fmt(c.to_date) AS to_date, c.from_hour, c.to_hour,
           c.rule_add, c.priority, c.balance_id, c.expire_date_id, c.status, c.number_display, c.add_type, c.title,
           c.is_reload, c.is_default, c.is_myservice,
           c.users_created, fmt(c.date_created) AS date_created, c.users_update, fmt(c.date_update) AS date_update
    FROM campaign c
    WHERE c.is_delete = '0' AND (nf(v_id) OR c.id::text = v_id)
      AND (nf(v_name) OR c.name ILIKE '%' || v_name || '%') AND (nf(v_code) OR c.code = v_code)
      AND (nf(v_status) OR c.status = v_status) AND (nf(v_isdefault) OR c.is_default = v_isdefault)
      AND (nf(v_ismyservice) OR c.is_myservice = v_ismyservice)
      AND (day(v_fromdate) IS NULL OR c.date_created >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR c.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -c.id ELSE c.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- the campaigns (not deleted, of that status) running on some day of the range
CREATE PROCEDURE cam_get_calendar(v_users text, v_fromdate text, v_todate text, v_status text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT c.id, c.code, c.name, fmt(c.from_date) AS from_date, fmt(c.to_date) AS to_date, c.from_hour, c.to_hour,
           c.rule_add, c.priority, c.balance_id, c.expire_date_id, c.status, c.number_display, c.add_type, c.title,
           c.is_reload, c.is_default, c.is_myservice,
           c.users_created, fmt(c.date_created) AS date_created, c.users_update, fmt(c.date_update) AS date_update
    FROM campaign c
    WHERE c.is_delete = '0' AND (nf(v_status) OR c.status = v_status)
      AND (day(v_todate) IS NULL OR c.from_date IS NULL OR c.from_date <= day(v_todate))
      AND (day(v_fromdate) IS NULL OR c.to_date IS NULL OR c.to_date >= day(v_fromdate))
    ORDER BY c.id;
END $$;

-- dates are 'dd/MM/yyyy'; returns the new id
CREATE PROCEDURE cam_insert(v_code text, v_name text, v_from_date text, v_to_date text, v_from_hour text,
  v_to_hour text, v_rule_add text, v_priority text, v_balance_id text, v_expire_date_id text, v_status text,
  v_note text, v_users text, v_display text, v_add_type text, v_title text, v_default text, v_myservice text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE new_id bigint;
BEGIN
  IF EXISTS (SELECT 1 FROM campaign WHERE code = v_code AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg, NULL::bigint AS id;
    RETURN;
  END IF;
  INSERT INTO campaign (code, name, from_date, to_date, from_hour, to_hour, rule_add, priority, balance_id,
    expire_date_id, status, note, number_display, add_type, title, is_default, is_myservice, users_created)
  VALUES (v_code, v_name, day(v_from_date), day(v_to_date), v_from_hour, v_to_hour, v_rule_add, v_priority,
    v_balance_id, v_expire_date_id, v_status, v_note, v_display, v_add_type, v_title, v_default, v_myservice, v_users)
  RETURNING id INTO new_id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg, new_id AS id;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE cam_update(v_id text, v_code text, v_name text, v_from_date text, v_to_date text, v_from_hour text,
  v_to_hour text, v_rule_add text, v_priority text, v_balance_id text, v_expire_date_id text, v_status text,
  v_note text, v_users text, v_type text, v_display text, v_add_type text, v_title text, v_default text,
  v_myservice text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM campaign WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE campaign SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE campaign SET code = v_code, name = v_name, from_date = day(v_from_date), to_date = day(v_to_date),
      from_hour = v_from_hour, to_hour = v_to_hour, rule_add = v_rule_add, priority = v_priority,
      balance_id = v_balance_id, expire_date_id = v_expire_date_id, status = v_status, note = v_note,
      number_display = v_display, add_type = v_add_type, title = v_title, is_default = v_default,
      is_myservice = v_myservice, users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- copies the campaign and its live mappings under a new id (same code and name), returns the new id
CREATE PROCEDURE cam_coppy(v_id text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE new_id bigint;
BEGIN
  IF NOT EXISTS (SELECT 1 FROM campaign WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg, NULL::bigint AS id;
    RETURN;
  END IF;
  INSERT INTO campaign (code, name, from_date, to_date, from_hour, to_hour, rule_add, priority, balance_id,
    expire_date_id, status, note, number_display, add_type, title, is_reload, is_default, is_myservice, users_created)
  SELECT code, name, from_date, to_date, from_hour, to_hour, rule_add, priority, balance_id, expire_date_id, status,
    note, number_display, add_type, title, is_reload, is_default, is_myservice, users_created
  FROM campaign WHERE id::text = v_id
  RETURNING id INTO new_id;
  INSERT INTO campaign_add (campaign_id, service_add_id, ussd_display, key_register, note, users_created)
  SELECT new_id::text, service_add_id, ussd_display, key_register, note, users_created
  FROM campaign_add WHERE campaign_id = v_id AND is_delete = '0' ORDER BY id;
  INSERT INTO campaign_ref (kind, campaign_id, ref_id, note, channel, language, users_created)
  SELECT kind, new_id::text, ref_id, note, channel, language, users_created
  FROM campaign_ref WHERE campaign_id = v_id AND is_delete = '0' ORDER BY id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg, new_id AS id;
END $$;

-- sets the status of one row; v_type names the table: CAM, SV, BL, EP, LIST_SUB (is_active), LIST_SUB_FILE, PAM
CREATE PROCEDURE change_status(v_type text, v_id text, v_status text, v_users text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  CASE upper(v_type)
    WHEN 'CAM' THEN
      UPDATE campaign SET status = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id AND is_delete = '0';
    WHEN 'SV' THEN
      UPDATE service SET is_active = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id AND is_delete = '0';
    WHEN 'BL' THEN
      UPDATE balance_range SET is_active = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id AND is_delete = '0';
    WHEN 'EP' THEN
      UPDATE expire_day SET is_active = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id AND is_delete = '0';
    WHEN 'LIST_SUB' THEN
      UPDATE list_sub SET is_active = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id AND is_delete = '0';
    WHEN 'LIST_SUB_FILE' THEN
      UPDATE list_sub_file SET status = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id AND is_delete = '0';
    WHEN 'PAM' THEN
      UPDATE param SET status = v_status, users_update = v_users, date_update = now() WHERE id::text = v_id AND is_delete = '0';
    ELSE
      OPEN p_result FOR SELECT '2' AS status, 'Unknown type' AS msg;
      RETURN;
  END CASE;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- campaign <-> service (CAMADD) ---------------------------------------------------------------------------------

-- with a campaign id the date range is ignored (callers pass their own range along)
CREATE PROCEDURE camadd_get(v_id text, v_users text, v_campaignid text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           m.id, m.campaign_id, m.service_add_id, m.is_delete, m.note, m.users_created,
           fmt(m.date_created) AS date_created, m.users_update, fmt(m.date_update) AS date_update, m.ussd_display,
           m.key_register,
           s.id AS oid, s.code AS ocode, s.name AS oname, s.description AS odescription, s.short_code AS oshort_code,
           s.command_register AS ocommand_register, s.content_en AS ocontent_en, s.content_fr AS ocontent_fr,
           s.content_lc AS ocontent_lc, s.note AS onote, s.company_id AS ocompany_id,
           s.users_created AS ousers_created, fmt(s.date_created) AS odate_created, s.users_update AS ousers_update,
           fmt(s.date_update) AS odate_update, s.ussd_msg_register_suc AS oussd_msg_register_suc,
           s.ussd_msg_register_fail AS oussd_msg_register_fail, s.ussd_confirm AS oussd_confirm,
           s.is_active AS ois_active
    FROM campaign_add m LEFT JOIN service s ON s.id::text = m.service_add_id
    WHERE m.is_delete = '0' AND (nf(v_id) OR m.id::text = v_id) AND (nf(v_campaignid) OR m.campaign_id = v_campaignid)
      AND (NOT nf(v_campaignid) OR day(v_fromdate) IS NULL OR m.date_created >= day(v_fromdate))
      AND (NOT nf(v_campaignid) OR day(v_todate) IS NULL OR m.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -m.id ELSE m.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE camadd_insert(v_campaing_id text, v_service_add_id text, v_note text, v_users text,
  v_ussd_dis text, v_key_regis text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM campaign_add
             WHERE campaign_id = v_campaing_id AND service_add_id = v_service_add_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO campaign_add (campaign_id, service_add_id, note, ussd_display, key_register, users_created)
  VALUES (v_campaing_id, v_service_add_id, v_note, v_ussd_dis, v_key_regis, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE camadd_update(v_id text, v_campaing_id text, v_service_add_id text, v_note text, v_users text,
  v_type text, v_ussd_dis text, v_key_regis text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM campaign_add WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE campaign_add SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE campaign_add SET campaign_id = v_campaing_id, service_add_id = v_service_add_id, note = v_note,
      ussd_display = v_ussd_dis, key_register = v_key_regis, users_update = v_users, date_update = now()
    WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- campaign <-> balance range / expire day / short code / subscriber list (campaign_ref by kind) ------------------

-- shared by the CAM_BAL/CAM_EXP/CAM_SC/CAM_SUB inserts
CREATE PROCEDURE ref_insert(v_kind text, v_campaing_id text, v_ref_id text, v_note text, v_users text,
  v_channel text, v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM campaign_ref
             WHERE kind = v_kind AND campaign_id = v_campaing_id AND ref_id = v_ref_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO campaign_ref (kind, campaign_id, ref_id, note, channel, language, users_created)
  VALUES (v_kind, v_campaing_id, v_ref_id, v_note, v_channel, v_language, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- shared by the CAM_BAL/CAM_EXP/CAM_SC/CAM_SUB updates; v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE ref_update(v_kind text, v_campaing_id text, v_ref_id text, v_note text, v_users text,
  v_channel text, v_language text, v_id text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM campaign_ref WHERE id::text = v_id AND kind = v_kind AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE campaign_ref SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE campaign_ref SET campaign_id = v_campaing_id, ref_id = v_ref_id, note = v_note, channel = v_channel,
      language = v_language, users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- with a campaign id the date range is ignored (callers pass their own range along); channel/language unused
CREATE PROCEDURE cam_bal_get(v_id text, v_users text, v_campaignid text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_channel text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           m.id, m.campaign_id, m.ref_id, m.is_delete, m.note, m.users_created, fmt(m.date_created) AS date_created,
           m.users_update, fmt(m.date_update) AS date_update,
           o.id AS oid, o.code AS ocode, o.name AS oname, o.v_min AS ov_min, o.v_max AS ov_max,
           o.is_active AS ois_active, o.note AS onote, o.users_created AS ousers_created,
           fmt(o.date_created) AS odate_created, o.users_update AS ousers_update, fmt(o.date_update) AS odate_update
    FROM campaign_ref m LEFT JOIN balance_range o ON o.id::text = m.ref_id
    WHERE m.kind = 'BAL' AND m.is_delete = '0' AND (nf(v_id) OR m.id::text = v_id)
      AND (nf(v_campaignid) OR m.campaign_id = v_campaignid)
      AND (NOT nf(v_campaignid) OR day(v_fromdate) IS NULL OR m.date_created >= day(v_fromdate))
      AND (NOT nf(v_campaignid) OR day(v_todate) IS NULL OR m.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -m.id ELSE m.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE cam_bal_insert(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_insert('BAL', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, p_result);
END $$;

CREATE PROCEDURE cam_bal_update(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, v_id text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_update('BAL', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, v_id, v_type, p_result);
END $$;

CREATE PROCEDURE cam_exp_get(v_id text, v_users text, v_campaignid text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_channel text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           m.id, m.campaign_id, m.ref_id, m.is_delete, m.note, m.users_created, fmt(m.date_created) AS date_created,
           m.users_update, fmt(m.date_update) AS date_update,
           o.id AS oid, o.code AS ocode, o.name AS oname, o.total_day_use AS ototal_day_use, o.v_min AS ov_min,
           o.v_max AS ov_max, o.note AS onote, o.users_created AS ousers_created,
           fmt(o.date_created) AS odate_created, o.users_update AS ousers_update, fmt(o.date_update) AS odate_update,
           o.is_active AS ois_active
    FROM campaign_ref m LEFT JOIN expire_day o ON o.id::text = m.ref_id
    WHERE m.kind = 'EXP' AND m.is_delete = '0' AND (nf(v_id) OR m.id::text = v_id)
      AND (nf(v_campaignid) OR m.campaign_id = v_campaignid)
      AND (NOT nf(v_campaignid) OR day(v_fromdate) IS NULL OR m.date_created >= day(v_fromdate))
      AND (NOT nf(v_campaignid) OR day(v_todate) IS NULL OR m.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -m.id ELSE m.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE cam_exp_insert(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_insert('EXP', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, p_result);
END $$;

CREATE PROCEDURE cam_exp_update(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, v_id text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_update('EXP', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, v_id, v_type, p_result);
END $$;

CREATE PROCEDURE cam_sc_get(v_id text, v_users text, v_campaignid text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_channel text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           m.id, m.campaign_id, m.ref_id, m.is_delete, m.note, m.users_created, fmt(m.date_created) AS date_created,
           m.users_update, fmt(m.date_update) AS date_update, o.id AS oid, o.name AS oname
    FROM campaign_ref m LEFT JOIN short_code o ON o.id::text = m.ref_id
    WHERE m.kind = 'SC' AND m.is_delete = '0' AND (nf(v_id) OR m.id::text = v_id)
      AND (nf(v_campaignid) OR m.campaign_id = v_campaignid)
      AND (NOT nf(v_campaignid) OR day(v_fromdate) IS NULL OR m.date_created >= day(v_fromdate))
      AND (NOT nf(v_campaignid) OR day(v_todate) IS NULL OR m.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -m.id ELSE m.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE cam_sc_insert(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_insert('SC', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, p_result);
END $$;

CREATE PROCEDURE cam_sc_update(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, v_id text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_update('SC', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, v_id, v_type, p_result);
END $$;

-- the list's TOTAL_* add up its files, as in LIST_SUB_GET
CREATE PROCEDURE cam_sub_get(v_id text, v_users text, v_campaignid text, v_fromdate text, v_todate text,
  v_order text, v_rowsonpage text, v_seqpage text, v_channel text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           m.id, m.campaign_id, m.ref_id, m.is_delete, m.note, m.users_created, fmt(m.date_created) AS date_created,
           m.users_update, fmt(m.date_update) AS date_update,
           o.id AS oid, o.code AS ocode, o.name AS oname, o.list_type AS olist_type, o.status AS ostatus,
           f.total_file AS ototal_file, f.total_record AS ototal_record, f.total_success AS ototal_success,
           f.total_false AS ototal_false, o.is_delete AS ois_delete, o.note AS onote,
           o.users_created AS ousers_created, fmt(o.date_created) AS odate_created, o.users_update AS ousers_update,
           fmt(o.date_update) AS odate_update, o.is_active AS ois_active
    FROM campaign_ref m LEFT JOIN list_sub o ON o.id::text = m.ref_id
    CROSS JOIN LATERAL (
      SELECT count(*) AS total_file, coalesce(sum(x.total_record), 0) AS total_record,
             coalesce(sum(x.total_success), 0) AS total_success, coalesce(sum(x.total_false), 0) AS total_false
      FROM list_sub_file x WHERE x.list_sub_id = m.ref_id AND x.is_delete = '0') f
    WHERE m.kind = 'SUB' AND m.is_delete = '0' AND (nf(v_id) OR m.id::text = v_id)
      AND (nf(v_campaignid) OR m.campaign_id = v_campaignid)
      AND (NOT nf(v_campaignid) OR day(v_fromdate) IS NULL OR m.date_created >= day(v_fromdate))
      AND (NOT nf(v_campaignid) OR day(v_todate) IS NULL OR m.date_created < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -m.id ELSE m.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE cam_sub_insert(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_insert('SUB', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, p_result);
END $$;

CREATE PROCEDURE cam_sub_update(v_campaing_id text, v_ref_id text, v_note text, v_users text, v_channel text,
  v_language text, v_id text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL ref_update('SUB', v_campaing_id, v_ref_id, v_note, v_users, v_channel, v_language, v_id, v_type, p_result);
END $$;

-- blacklist -----------------------------------------------------------------------------------------------------

CREATE PROCEDURE black_get(v_msisdn text, v_type text, v_sv_id text, v_users text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT b.id, b.msisdn, b.type, b.sv_id, fmt(b.vsysdate) AS vsysdate, b.users, c.name AS campaign_name
    FROM blacklist b LEFT JOIN campaign c ON c.id::text = b.sv_id
    WHERE (nf(v_msisdn) OR b.msisdn = v_msisdn) AND (nf(v_type) OR b.type = v_type)
      AND (nf(v_sv_id) OR b.sv_id = v_sv_id)
    ORDER BY b.id;
END $$;

-- called once per row of an array-bound import, no cursor: v_action DEL/DELETE/0/2 removes the number,
-- anything else adds it when absent
CREATE PROCEDURE black_insert(v_msisdn text, v_type text, v_sv_id text, v_action text, v_users text)
LANGUAGE plpgsql AS $$
BEGIN
  IF upper(v_action) IN ('DEL', 'DELETE', '0', '2') THEN
    DELETE FROM blacklist
    WHERE msisdn = v_msisdn AND type IS NOT DISTINCT FROM v_type AND sv_id IS NOT DISTINCT FROM v_sv_id;
  ELSIF NOT EXISTS (SELECT 1 FROM blacklist
                    WHERE msisdn = v_msisdn AND type IS NOT DISTINCT FROM v_type AND sv_id IS NOT DISTINCT FROM v_sv_id) THEN
    INSERT INTO blacklist (msisdn, type, sv_id, users) VALUES (v_msisdn, v_type, v_sv_id, v_users);
  END IF;
END $$;

-- promo templates (TMP) -----------------------------------------------------------------------------------------

CREATE PROCEDURE tmp_get(v_id text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT t.id, t.name, t.sv, t.msg, t.fd, t.td, t.pc, t.add_type,
           t.users_created, fmt(t.date_created) AS date_created, t.users_update, fmt(t.date_update) AS date_update
    FROM tmp_promo t WHERE t.is_delete = '0' AND (nf(v_id) OR t.id::text = v_id) ORDER BY t.id;
END $$;

CREATE PROCEDURE tmp_insert(v_name text, v_sv text, v_msg text, v_fd text, v_td text, v_pc text, v_add_type text,
  v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO tmp_promo (name, sv, msg, fd, td, pc, add_type, users_created)
  VALUES (v_name, v_sv, v_msg, v_fd, v_td, v_pc, v_add_type, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE tmp_update(v_id text, v_name text, v_sv text, v_msg text, v_fd text, v_td text, v_pc text,
  v_add_type text, v_users text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tmp_promo WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE tmp_promo SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE tmp_promo SET name = v_name, sv = v_sv, msg = v_msg, fd = v_fd, td = v_td, pc = v_pc,
      add_type = v_add_type, users_update = v_users, date_update = now() WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- reports and reload --------------------------------------------------------------------------------------------

-- one row per live campaign and mapped service, counters of campaign_stat summed over the day range
CREATE PROCEDURE cam_get_report_total(v_users text, v_fromdate text, v_todate text, v_status text,
  v_isdefault text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY c.id, m.id) AS seq, c.id AS campaign_id, c.name AS campaign_name,
           c.priority, c.add_type AS campaign_type,
           (SELECT a.add_type FROM service_add a WHERE a.service_id = s.id::text AND a.is_delete = '0'
            ORDER BY a.id LIMIT 1) AS service_type,
           s.name AS service_name, t.view1, t.activation1, t.view2, t.activation2, t.total_success, t.total_falise
    FROM campaign c
    JOIN campaign_add m ON m.campaign_id = c.id::text AND m.is_delete = '0'
    LEFT JOIN service s ON s.id::text = m.service_add_id
    CROSS JOIN LATERAL (
      SELECT coalesce(sum(x.view1), 0) AS view1, coalesce(sum(x.activation1), 0) AS activation1,
             coalesce(sum(x.view2), 0) AS view2, coalesce(sum(x.activation2), 0) AS activation2,
             coalesce(sum(x.regist_success), 0) AS total_success, coalesce(sum(x.regist_fail), 0) AS total_falise
      FROM campaign_stat x
      WHERE x.campaign_id = c.id AND x.service_id = s.id
        AND (day(v_fromdate) IS NULL OR x.stat_date >= day(v_fromdate))
        AND (day(v_todate) IS NULL OR x.stat_date <= day(v_todate))) t
    WHERE c.is_delete = '0' AND (nf(v_status) OR c.status = v_status) AND (nf(v_isdefault) OR c.is_default = v_isdefault)
    ORDER BY c.id, m.id;
END $$;

CREATE PROCEDURE report_by_campaign(v_users text, v_status text, v_fromdate text, v_todate text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY c.id, m.id) AS seq, c.code AS cam_code, c.name AS cam_name,
           c.priority AS cam_priority, c.rule_add AS cam_rule_add, c.add_type AS cam_add_type,
           fmt(c.date_created) AS cam_date_created, fmt(c.from_date) AS cam_from_date, fmt(c.to_date) AS cam_to_date,
           c.status AS cam_status, s.code AS s_code, s.name AS s_name, t.total_view, t.activation, t.regist_success,
           t.regist_fail
    FROM campaign c
    JOIN campaign_add m ON m.campaign_id = c.id::text AND m.is_delete = '0'
    LEFT JOIN service s ON s.id::text = m.service_add_id
    CROSS JOIN LATERAL (
      SELECT coalesce(sum(x.view1 + x.view2), 0) AS total_view,
             coalesce(sum(x.activation1 + x.activation2), 0) AS activation,
             coalesce(sum(x.regist_success), 0) AS regist_success, coalesce(sum(x.regist_fail), 0) AS regist_fail
      FROM campaign_stat x
      WHERE x.campaign_id = c.id AND x.service_id = s.id
        AND (day(v_fromdate) IS NULL OR x.stat_date >= day(v_fromdate))
        AND (day(v_todate) IS NULL OR x.stat_date <= day(v_todate))) t
    WHERE c.is_delete = '0' AND (nf(v_status) OR c.status = v_status)
    ORDER BY c.id, m.id;
END $$;

-- records a reload request for whatever process picks them up
CREATE PROCEDURE pro_get_update(v_prid text, v_user text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO pro_update (pr_id, users) VALUES (v_prid, v_user);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;
