-- Stand-in for the Oracle package HORO_PKG (webservice.changeZodiacNew, MPS asks to change a subscriber's horoscope
-- sign): its plain tables and procedures on PostgreSQL. Every input is text, the cursor p_result is the last argument.
DROP SCHEMA IF EXISTS horo_pkg CASCADE;
CREATE SCHEMA horo_pkg;
SET search_path = horo_pkg, public;

-- the MPS accounts allowed to call
CREATE TABLE account (username text PRIMARY KEY, password text);
CREATE TABLE zodiac (id integer PRIMARY KEY, code text UNIQUE, name text);
-- the sign each subscriber chose, per sub-service
CREATE TABLE sub_zodiac (
  msisdn text, sub_service_id text, zodiac_id integer, date_created timestamp DEFAULT now(), date_update timestamp,
  PRIMARY KEY (msisdn, sub_service_id));

-- v_paramss: the sign, by number (1..12), code or name; the answer is the first column: '0|success' or 'code|message'
CREATE PROCEDURE horo_change_zodiac(v_username text, v_password text, v_subserviceid text, v_msisdn text,
  v_paramss text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE z integer;
BEGIN
  SELECT id INTO z FROM zodiac
  WHERE id::text = trim(v_paramss) OR upper(code) = upper(trim(v_paramss)) OR upper(name) = upper(trim(v_paramss));
  IF NOT EXISTS (SELECT 1 FROM account WHERE username = v_username AND password = v_password) THEN
    OPEN p_result FOR SELECT '1|Invalid username or password' AS result;
  ELSIF coalesce(v_msisdn, '') !~ '^\d+$' THEN
    OPEN p_result FOR SELECT '2|Invalid msisdn' AS result;
  ELSIF z IS NULL THEN
    OPEN p_result FOR SELECT '3|Invalid zodiac' AS result;
  ELSE
    INSERT INTO sub_zodiac (msisdn, sub_service_id, zodiac_id) VALUES (v_msisdn, coalesce(v_subserviceid, '-1'), z)
    ON CONFLICT (msisdn, sub_service_id) DO UPDATE SET zodiac_id = excluded.zodiac_id, date_update = now();
    OPEN p_result FOR SELECT '0|success' AS result;
  END IF;
END $$;

-- seed: the rows a job needs to start (the MPS account and the twelve signs)
INSERT INTO account (username, password) VALUES ('horo', 'horo@123');
INSERT INTO zodiac (id, code, name) VALUES
  (1, 'ARIES', 'Aries'), (2, 'TAURUS', 'Taurus'), (3, 'GEMINI', 'Gemini'), (4, 'CANCER', 'Cancer'), (5, 'LEO', 'Leo'),
  (6, 'VIRGO', 'Virgo'), (7, 'LIBRA', 'Libra'), (8, 'SCORPIO', 'Scorpio'), (9, 'SAGITTARIUS', 'Sagittarius'),
  (10, 'CAPRICORN', 'Capricorn'), (11, 'AQUARIUS', 'Aquarius'), (12, 'PISCES', 'Pisces');
