-- Stand-in for the api_pkg procedures reached by the userApi controller (accounts, profiles, likes, interests,
-- pictures, chat, inbox, gifts, coins) on PostgreSQL. The schema is created by api_pkg.sql, loaded before this file.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument; status '0' = success.
-- Users are one account per (users, serviceid); the other tables point at users.id.
-- Coins: this area moves cash_coin only (bet_coin is the gameplay balance, only shown by USERS_GET_STATUS).
SET search_path = api_pkg, public;

-- true when a value means "no filter"
CREATE FUNCTION u_nf(v text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce(v, '') IN ('', '-1') $$;
CREATE FUNCTION u_rows(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN api_pkg.u_nf(v) THEN 1000000000000 ELSE greatest(v::bigint, 1) END $$;
CREATE FUNCTION u_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN api_pkg.u_nf(v) THEN 1 ELSE greatest(v::bigint, 1) END $$;
CREATE FUNCTION u_fmt(t timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT to_char(t, 'DD/MM/YYYY HH24:MI:SS') $$;
-- a day given as 'dd/MM/yyyy' or 'yyyy-MM-dd'; NULL when no filter or another format
CREATE FUNCTION u_day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}' THEN to_date(left(v, 10), 'DD/MM/YYYY')
              WHEN v ~ '^\d{4}-\d{1,2}-\d{1,2}' THEN to_date(left(v, 10), 'YYYY-MM-DD') END $$;
-- a positive amount, NULL for anything else
CREATE FUNCTION u_amount(v text) RETURNS numeric LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^\d+(\.\d+)?$' THEN nullif(v::numeric, 0) END $$;
-- name by language: '1' = name1 (falls back to name0), anything else = name0
CREATE FUNCTION u_name(v_language text, name0 text, name1 text) RETURNS text LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v_language = '1' THEN coalesce(name1, name0) ELSE name0 END $$;

CREATE TABLE users (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, users text NOT NULL, serviceid text NOT NULL DEFAULT '-1',
  msisdn text, pass text, dateregist timestamp DEFAULT now(), isactive text DEFAULT '1', channel text, role text,
  ranking text DEFAULT '0', language text DEFAULT '0', bet_coin numeric DEFAULT 0, cash_coin numeric DEFAULT 0,
  fullname text, sex text, address text, province_id text, card_number text, email text, company text, description text,
  picture text, sex_need text, birthday date, height text, weight text, work text, looking_for text,
  UNIQUE (users, serviceid));
CREATE TABLE users_like (user_send bigint, user_receved bigint, is_like text, vsysdate timestamp DEFAULT now(),
  PRIMARY KEY (user_send, user_receved));
CREATE TABLE users_view (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, user_id bigint, user_receved bigint,
  vsysdate timestamp DEFAULT now());
CREATE TABLE interests (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name0 text, name1 text, picture text);
CREATE TABLE users_interests (user_id bigint, interest_id bigint, PRIMARY KEY (user_id, interest_id));
-- serviceid '-1' = shown for every service
CREATE TABLE province (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, serviceid text DEFAULT '-1', code text, name0 text, name1 text);
CREATE TABLE topic (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, serviceid text DEFAULT '-1', code text, name0 text, name1 text);
CREATE TABLE users_pic (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, user_id bigint, url text, note text,
  vsysdate timestamp DEFAULT now());
CREATE TABLE users_chat (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, user_a bigint, user_b bigint, title text,
  vsysdate timestamp DEFAULT now(), lastupdate timestamp DEFAULT now());
CREATE TABLE users_chat_detail (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, chat_id bigint, user_send bigint,
  user_received bigint, message text, is_check text DEFAULT '0', vsysdate timestamp DEFAULT now());
-- inbox messages by login; users_to NULL = to every user of the service
CREATE TABLE users_msg (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, serviceid text, users_from text, users_to text,
  title_local text, message_local text, title_global text, message_global text, date_send timestamp DEFAULT now(),
  is_check text DEFAULT '0');
-- status '1' = can be sent; coin NULL = not payable by coin; charge_code = MPS sub-service code of the money charge
CREATE TABLE gift (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, serviceid text DEFAULT '-1', code text, name0 text,
  name1 text, charge_money numeric, charge_code text, coin numeric, status text DEFAULT '1');
CREATE TABLE gift_send (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, user_send bigint, user_receved bigint,
  gift_id bigint, pay_type text, coin numeric, date_send timestamp DEFAULT now(), status text DEFAULT '0');
-- type: 0 refund, 1 top-up, 2 fee, 3 gift reward (USERS_UPDATE_COIN), GIFT, MONEY
CREATE TABLE coin_log (id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, user_id bigint, coin numeric, type text,
  tran_code text, vsysdate timestamp DEFAULT now());

-- id of the account (users, serviceid); any service when serviceid is no filter
CREATE FUNCTION u_uid(v_users text, v_serviceid text) RETURNS bigint LANGUAGE sql STABLE AS $$
  SELECT id FROM api_pkg.users WHERE users = v_users AND (api_pkg.u_nf(v_serviceid) OR serviceid = v_serviceid)
  ORDER BY id LIMIT 1 $$;

-- profile columns as the controllers read them, with the totals
CREATE VIEW users_profile AS
  SELECT u.id, u.users, u.serviceid, u.isactive, u.fullname, u.sex, u.address, u.province_id AS provinceid,
         u.card_number AS cardnumber, u.email, u.company, u.description, u.picture, u.sex_need AS sexneed,
         to_char(u.birthday, 'DD/MM/YYYY') AS birthday, u.height, u.weight, u.work, u.looking_for,
         date_part('year', age(u.birthday)) AS age,
         (SELECT count(*) FROM users_pic x WHERE x.user_id = u.id) AS pic_total,
         (SELECT count(*) FROM users_like x WHERE x.user_receved = u.id AND x.is_like = '1') AS totallike,
         (SELECT count(*) FROM users_view x WHERE x.user_receved = u.id) AS totalview
  FROM users u;

-- ---------------------------------------------------------------- admin (one admin seed in balance_pkg serves both)

CREATE PROCEDURE admin_login(v_user text, v_pass text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT CASE WHEN u.is_lock = '1' THEN '2' ELSE '0' END AS status,
           CASE WHEN u.is_lock = '1' THEN 'User is locked' ELSE 'Success' END AS message, u.role
    FROM balance_pkg.admin_users u WHERE u.username = v_user AND u.password = v_pass AND u.is_delete = '0';
END $$;

CREATE PROCEDURE admin_get_role(v_role text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR SELECT id, role, name, link, note FROM balance_pkg.admin_function WHERE role = v_role ORDER BY id;
END $$;

-- ---------------------------------------------------------------- account

-- v_command: REGIST (new account, or re-activates a cancelled one), LOGIN, RESETPASS (users + msisdn must match,
-- pass := passnew), CHANGEPASS (pass must match, pass := passnew), CANCEL (isactive := '0')
CREATE PROCEDURE users_api_dk_huy(v_msisdn text, v_users text, v_pass text, v_passnew text, n_serviceid text,
  v_command text, v_channel text, v_role text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE sv text := CASE WHEN u_nf(n_serviceid) THEN '-1' ELSE n_serviceid END; u users%ROWTYPE;
BEGIN
  SELECT * INTO u FROM users WHERE users = v_users AND serviceid = sv;
  IF v_users IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Users is required' AS message, NULL::text AS role;
  ELSIF v_command = 'REGIST' THEN
    IF v_pass IS NULL THEN
      OPEN p_result FOR SELECT '2' AS status, 'Pass is required' AS message, NULL::text AS role;
    ELSIF u.id IS NOT NULL AND u.isactive = '1' THEN
      OPEN p_result FOR SELECT '1' AS status, 'Users already exists' AS message, u.role;
    ELSIF u.id IS NOT NULL THEN
      UPDATE users SET msisdn = v_msisdn, pass = v_pass, channel = v_channel, role = v_role, isactive = '1',
        dateregist = now() WHERE id = u.id;
      OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, v_role AS role;
    ELSE
      INSERT INTO users (msisdn, users, pass, serviceid, channel, role) VALUES (v_msisdn, v_users, v_pass, sv, v_channel, v_role);
      OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, v_role AS role;
    END IF;
  ELSIF v_command = 'LOGIN' THEN
    IF u.id IS NULL OR u.pass IS DISTINCT FROM v_pass THEN
      OPEN p_result FOR SELECT '1' AS status, 'Wrong users or pass' AS message, NULL::text AS role;
    ELSIF u.isactive <> '1' THEN
      OPEN p_result FOR SELECT '3' AS status, 'Users is not active' AS message, u.role;
    ELSE
      OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, u.role;
    END IF;
  ELSIF v_command IN ('RESETPASS', 'CHANGEPASS') THEN
    IF v_passnew IS NULL THEN
      OPEN p_result FOR SELECT '2' AS status, 'Passnew is required' AS message, u.role;
    ELSIF u.id IS NULL OR (v_command = 'RESETPASS' AND u.msisdn IS DISTINCT FROM v_msisdn)
          OR (v_command = 'CHANGEPASS' AND u.pass IS DISTINCT FROM v_pass) THEN
      OPEN p_result FOR SELECT '1' AS status, 'Wrong users, msisdn or pass' AS message, u.role;
    ELSE
      UPDATE users SET pass = v_passnew WHERE id = u.id;
      OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, u.role;
    END IF;
  ELSIF v_command = 'CANCEL' THEN
    IF u.id IS NULL THEN
      OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message, NULL::text AS role;
    ELSE
      UPDATE users SET isactive = '0' WHERE id = u.id;
      OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, u.role;
    END IF;
  ELSE
    OPEN p_result FOR SELECT '4' AS status, 'Invalid command' AS message, NULL::text AS role;
  END IF;
END $$;

CREATE PROCEDURE users_get_status(v_users text, n_serviceid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT id, msisdn, users, pass, serviceid, u_fmt(dateregist) AS dateregist, isactive, channel, bet_coin, cash_coin,
           role, ranking, language
    FROM users WHERE id = u_uid(v_users, n_serviceid);
END $$;

CREATE PROCEDURE users_update_language(v_users text, v_serviceid text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid);
BEGIN
  IF me IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
  ELSIF u_nf(v_language) THEN
    OPEN p_result FOR SELECT '2' AS status, 'Language is required' AS message;
  ELSE
    UPDATE users SET language = v_language WHERE id = me;
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

-- ---------------------------------------------------------------- profile, likes, views

-- a field left out (NULL) keeps its value; birthday 'dd/MM/yyyy' or 'yyyy-MM-dd'
CREATE PROCEDURE users_update_profile(v_users text, v_fullname text, v_sex text, v_address text, v_province text,
  v_cardnumber text, v_email text, v_company text, v_description text, v_picture text, v_sexneed text, v_birthday text,
  v_height text, v_weight text, v_work text, v_serviceid text, v_lookingfor text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid);
BEGIN
  IF me IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
  ELSIF v_birthday IS NOT NULL AND u_day(v_birthday) IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Invalid birthday (dd/MM/yyyy)' AS message;
  ELSE
    UPDATE users SET fullname = coalesce(v_fullname, fullname), sex = coalesce(v_sex, sex),
      address = coalesce(v_address, address), province_id = coalesce(v_province, province_id),
      card_number = coalesce(v_cardnumber, card_number), email = coalesce(v_email, email),
      company = coalesce(v_company, company), description = coalesce(v_description, description),
      picture = coalesce(v_picture, picture), sex_need = coalesce(v_sexneed, sex_need),
      birthday = coalesce(u_day(v_birthday), birthday), height = coalesce(v_height, height),
      weight = coalesce(v_weight, weight), work = coalesce(v_work, work), looking_for = coalesce(v_lookingfor, looking_for)
    WHERE id = me;
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

-- profile of v_usersQuery (of v_users when no filter), isLike = v_users likes it
CREATE PROCEDURE users_get_profile(v_users text, v_serviceid text, v_usersquery text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid);
BEGIN
  OPEN p_result FOR
    SELECT p.id, p.id AS user_id, p.users, p.serviceid, p.fullname, p.sex, p.address, p.provinceid, p.cardnumber,
           p.email, p.company, p.description, p.picture, p.sexneed, p.birthday, p.height, p.weight, p.work,
           CASE WHEN EXISTS (SELECT 1 FROM users_like l WHERE l.user_send = me AND l.user_receved = p.id AND l.is_like = '1')
                THEN '1' ELSE '0' END AS islike,
           p.totallike, p.pic_total AS totalpicture, p.totalview, p.looking_for
    FROM users_profile p
    WHERE p.id = CASE WHEN u_nf(v_usersquery) THEN me ELSE u_uid(v_usersquery, v_serviceid) END;
END $$;

-- other active profiles; v_isLike '1' = liked by v_users, '0' = not liked; v_type '1' = sex equal to v_users' sexNeed
-- ('0' or no filter = all); v_seek = part of fullName or users
CREATE PROCEDURE users_searche_profile(v_users text, v_serviceid text, v_proviceid text, v_fromage text, v_toage text,
  v_rowsonpay text, v_seqpage text, v_islike text, v_type text, v_seek text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := u_rows(v_rowsonpay); p bigint := u_page(v_seqpage); me bigint := u_uid(v_users, v_serviceid);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page, x.*
    FROM (SELECT f.id, f.users, f.serviceid, f.fullname, f.sex, f.address, f.provinceid, f.cardnumber, f.email,
                 f.company, f.description, f.picture, f.sexneed, f.birthday, f.height, f.weight, f.work,
                 CASE WHEN l.is_like = '1' THEN '1' ELSE '0' END AS islike, f.id AS user_id, f.pic_total,
                 f.totallike, f.totalview, f.looking_for
          FROM users_profile f LEFT JOIN users_like l ON l.user_send = me AND l.user_receved = f.id
          WHERE f.isactive = '1' AND f.id IS DISTINCT FROM me
            AND (u_nf(v_serviceid) OR f.serviceid = v_serviceid)
            AND (u_nf(v_proviceid) OR f.provinceid = v_proviceid)
            AND (u_nf(v_fromage) OR f.age >= v_fromage::numeric)
            AND (u_nf(v_toage) OR f.age <= v_toage::numeric)
            AND (u_nf(v_islike) OR (v_islike = '1') = (l.is_like IS NOT DISTINCT FROM '1'))
            AND (u_nf(v_type) OR v_type = '0' OR f.sex = (SELECT sex_need FROM users WHERE id = me))
            AND (u_nf(v_seek) OR f.fullname ILIKE '%' || v_seek || '%' OR f.users ILIKE '%' || v_seek || '%')) x
    ORDER BY x.id DESC
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- v_type '2' = profiles that like v_users, anything else = profiles v_users likes
CREATE PROCEDURE users_get_like(v_users text, v_serviceid text, v_type text, v_rowsonpay text, v_seqpage text,
  INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := u_rows(v_rowsonpay); p bigint := u_page(v_seqpage); me bigint := u_uid(v_users, v_serviceid);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           f.id, f.users, f.serviceid, f.fullname, f.sex, f.address, f.provinceid, f.cardnumber, f.email, f.company,
           f.description, f.picture, f.sexneed, f.birthday, f.height, f.weight, f.work,
           CASE WHEN EXISTS (SELECT 1 FROM users_like m WHERE m.user_send = me AND m.user_receved = f.id AND m.is_like = '1')
                THEN '1' ELSE '0' END AS islike,
           f.id AS user_id, f.pic_total, f.looking_for
    FROM users_like l
    JOIN users_profile f ON f.id = CASE WHEN v_type = '2' THEN l.user_send ELSE l.user_receved END
    WHERE l.is_like = '1' AND (CASE WHEN v_type = '2' THEN l.user_receved ELSE l.user_send END) = me
    ORDER BY l.vsysdate DESC, f.id DESC
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- v_isLike '1' (or no value) = like, '0' = unlike
CREATE PROCEDURE users_like_update(v_users_send text, v_serviceid text, v_users_receved text, v_islike text,
  INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users_send, v_serviceid); other bigint := u_uid(v_users_receved, v_serviceid);
BEGIN
  IF me IS NULL OR other IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
  ELSIF me = other OR coalesce(v_islike, '1') NOT IN ('0', '1') THEN
    OPEN p_result FOR SELECT '2' AS status, 'Invalid request' AS message;
  ELSE
    INSERT INTO users_like (user_send, user_receved, is_like) VALUES (me, other, coalesce(v_islike, '1'))
    ON CONFLICT (user_send, user_receved) DO UPDATE SET is_like = excluded.is_like, vsysdate = now();
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

CREATE PROCEDURE users_view_update(v_users text, v_serviceid text, v_users_receved text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid); other bigint := u_uid(v_users_receved, v_serviceid);
BEGIN
  IF me IS NULL OR other IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
  ELSE
    INSERT INTO users_view (user_id, user_receved) VALUES (me, other);
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

-- ---------------------------------------------------------------- interests and lookups

CREATE PROCEDURE users_get_interests(v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR SELECT id, code, u_name(v_language, name0, name1) AS name, picture FROM interests ORDER BY id;
END $$;

CREATE PROCEDURE users_get_interests_by_user(v_users text, v_serviceid text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT i.id, i.code, u_name(v_language, i.name0, i.name1) AS name, i.picture
    FROM users_interests ui JOIN interests i ON i.id = ui.interest_id
    WHERE ui.user_id = u_uid(v_users, v_serviceid) ORDER BY i.id;
END $$;

-- replaces the user's interests with the ids found in v_listInterests ("1,2,3", or JSON array text)
CREATE PROCEDURE users_interests_update(v_users text, v_serviceid text, v_listinterests text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid);
BEGIN
  IF me IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
    RETURN;
  END IF;
  DELETE FROM users_interests WHERE user_id = me;
  INSERT INTO users_interests (user_id, interest_id)
    SELECT DISTINCT me, i.id FROM regexp_matches(coalesce(v_listinterests, ''), '\d+', 'g') AS m(v)
    JOIN interests i ON i.id = m.v[1]::bigint;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

CREATE PROCEDURE users_get_provice(v_language text, v_serviceid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT id, code, u_name(v_language, name0, name1) AS name FROM province
    WHERE u_nf(v_serviceid) OR serviceid IN (v_serviceid, '-1') ORDER BY id;
END $$;

CREATE PROCEDURE users_get_topic(v_language text, v_serviceid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT id, code, u_name(v_language, name0, name1) AS name FROM topic
    WHERE u_nf(v_serviceid) OR serviceid IN (v_serviceid, '-1') ORDER BY id;
END $$;

-- ---------------------------------------------------------------- pictures

CREATE PROCEDURE users_pic_add(v_users text, v_serviceid text, v_url text, v_note text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid);
BEGIN
  IF me IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
  ELSIF v_url IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Url is required' AS message;
  ELSE
    INSERT INTO users_pic (user_id, url, note) VALUES (me, v_url, v_note);
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

-- newest first; v_top = at most that many rows
CREATE PROCEDURE users_pic_get(v_picid text, v_users text, v_serviceid text, v_top text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT x.id, x.user_id, x.url, u_fmt(x.vsysdate) AS vsysdate, x.note
    FROM users_pic x JOIN users u ON u.id = x.user_id
    WHERE (u_nf(v_picid) OR x.id::text = v_picid) AND (u_nf(v_users) OR u.users = v_users)
      AND (u_nf(v_serviceid) OR u.serviceid = v_serviceid)
    ORDER BY x.id DESC
    LIMIT u_rows(v_top);
END $$;

CREATE PROCEDURE users_pic_del(v_picid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM users_pic WHERE id::text = v_picid;
  IF FOUND THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS message;
  END IF;
END $$;

-- ---------------------------------------------------------------- chat

-- chats of v_users, last updated first; YOU_* = v_users, FREND_* = the other party
CREATE PROCEDURE users_chat_get(v_users text, v_serviceid text, v_rowsonpay text, v_seqpage text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  CALL users_chat_search(v_users, v_serviceid, v_rowsonpay, v_seqpage, NULL, p_result);
END $$;

-- the same chats narrowed by v_keyword on what the chat list shows (the title, the other party's name)
CREATE PROCEDURE users_chat_search(v_users text, v_serviceid text, v_rowsonpay text, v_seqpage text, v_keyword text,
  INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := u_rows(v_rowsonpay); p bigint := u_page(v_seqpage); me bigint := u_uid(v_users, v_serviceid);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY c.lastupdate DESC, c.id DESC) AS seq, c.id AS chat_id, c.title,
           u_fmt(c.vsysdate) AS vsysdate, u_fmt(c.lastupdate) AS lastupdate,
           y.id AS you_id, y.fullname AS you_name, y.users AS you_user, y.picture AS you_pic,
           f.id AS frend_id, f.fullname AS frend_name, f.users AS frend_user, f.picture AS frend_pic,
           (SELECT count(*) FROM users_chat_detail d WHERE d.chat_id = c.id AND d.user_received = me AND d.is_check = '0')
             AS total_not_check
    FROM users_chat c JOIN users y ON y.id = me
    JOIN users f ON f.id = CASE WHEN c.user_a = me THEN c.user_b ELSE c.user_a END
    WHERE me IN (c.user_a, c.user_b)
      AND (u_nf(v_keyword) OR strpos(lower(c.title), lower(v_keyword)) > 0 OR strpos(lower(f.fullname), lower(v_keyword)) > 0)
    ORDER BY c.lastupdate DESC, c.id DESC
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- messages of a chat (all chats of v_users when no chatId), newest first; v_users limits to its own messages
CREATE PROCEDURE users_chat_detail_get(v_chatid text, v_rowsonpay text, v_seqpage text, v_users text, v_serviceid text,
  INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := u_rows(v_rowsonpay); p bigint := u_page(v_seqpage); me bigint := u_uid(v_users, v_serviceid);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY d.id DESC) AS seq, d.id, d.message, d.chat_id, d.is_check,
           u_fmt(d.vsysdate) AS vsysdate, d.user_send AS user_id_send, s.fullname AS user_name_send,
           d.user_received AS user_id_received, r.fullname AS user_name_received
    FROM users_chat_detail d LEFT JOIN users s ON s.id = d.user_send LEFT JOIN users r ON r.id = d.user_received
    WHERE (u_nf(v_chatid) OR d.chat_id::text = v_chatid)
      AND (u_nf(v_users) OR me IN (d.user_send, d.user_received))
    ORDER BY d.id DESC
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- no chatId: the chat between the two users (made with v_title if none); with a chatId: that chat, sent to the other party
CREATE PROCEDURE users_chat_send_msg(v_users text, v_serviceid text, v_users_receved text, v_msg text, v_title text,
  v_chatid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid); other bigint; c users_chat%ROWTYPE;
BEGIN
  IF me IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message, NULL::bigint AS chat_id;
    RETURN;
  ELSIF v_msg IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Message is empty' AS message, NULL::bigint AS chat_id;
    RETURN;
  END IF;
  IF u_nf(v_chatid) THEN
    other := u_uid(v_users_receved, v_serviceid);
    IF other IS NULL OR other = me THEN
      OPEN p_result FOR SELECT '1' AS status, 'Receiver not found' AS message, NULL::bigint AS chat_id;
      RETURN;
    END IF;
    SELECT * INTO c FROM users_chat WHERE (user_a, user_b) IN ((me, other), (other, me)) ORDER BY id LIMIT 1;
    IF c.id IS NULL THEN
      INSERT INTO users_chat (user_a, user_b, title) VALUES (me, other, v_title) RETURNING * INTO c;
    END IF;
  ELSE
    SELECT * INTO c FROM users_chat WHERE id::text = v_chatid AND me IN (user_a, user_b);
    IF c.id IS NULL THEN
      OPEN p_result FOR SELECT '1' AS status, 'Chat not found' AS message, NULL::bigint AS chat_id;
      RETURN;
    END IF;
    other := CASE WHEN c.user_a = me THEN c.user_b ELSE c.user_a END;
  END IF;
  INSERT INTO users_chat_detail (chat_id, user_send, user_received, message) VALUES (c.id, me, other, v_msg);
  UPDATE users_chat SET lastupdate = now() WHERE id = c.id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, c.id AS chat_id;
END $$;

CREATE PROCEDURE users_chat_detail_check(v_chatdetailid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE users_chat_detail SET is_check = '1' WHERE id::text = v_chatdetailid;
  IF FOUND THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS message;
  END IF;
END $$;

CREATE PROCEDURE users_chat_del(v_chatid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM users_chat_detail WHERE chat_id::text = v_chatid;
  DELETE FROM users_chat WHERE id::text = v_chatid;
  IF FOUND THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS message;
  END IF;
END $$;

CREATE PROCEDURE users_chat_detail_del(v_chatdetailid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM users_chat_detail WHERE id::text = v_chatdetailid;
  IF FOUND THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS message;
  END IF;
END $$;

-- ---------------------------------------------------------------- inbox messages

-- v_users_receved no filter = to every user of the service; the sender need not be an account (system messages)
CREATE PROCEDURE users_msg_send(v_users text, v_serviceid text, v_users_receved text, v_msg text, v_title text,
  v_msg_global text, v_title_global text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  IF NOT u_nf(v_users_receved) AND u_uid(v_users_receved, v_serviceid) IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Receiver not found' AS message;
  ELSIF v_msg IS NULL AND v_msg_global IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Message is empty' AS message;
  ELSE
    INSERT INTO users_msg (serviceid, users_from, users_to, title_local, message_local, title_global, message_global)
    VALUES (v_serviceid, v_users, CASE WHEN u_nf(v_users_receved) THEN NULL ELSE v_users_receved END,
            v_title, v_msg, v_title_global, v_msg_global);
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

-- v_isSend '1' = sent by v_users, '0' = received (incl. messages to everyone), no filter = both;
-- v_top = at most that many newest messages; v_language '1' = global text, else local; dates dd/MM/yyyy
CREATE PROCEDURE users_msg_get(v_users text, v_serviceid text, v_issend text, v_top text, v_msgid text, v_language text,
  v_fromdate text, v_todate text, v_rowsonpage text, v_seqpage text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := u_rows(v_rowsonpage); p bigint := u_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    WITH m AS (
      SELECT m.*, row_number() OVER (ORDER BY m.id DESC) AS rn FROM users_msg m
      WHERE (u_nf(v_serviceid) OR m.serviceid = v_serviceid)
        AND (u_nf(v_users) OR CASE WHEN v_issend = '1' THEN m.users_from = v_users
                                   WHEN v_issend = '0' THEN m.users_to = v_users OR m.users_to IS NULL
                                   ELSE v_users IN (m.users_from, m.users_to) OR m.users_to IS NULL END)
        AND (u_nf(v_msgid) OR m.id::text = v_msgid)
        AND (u_day(v_fromdate) IS NULL OR m.date_send >= u_day(v_fromdate))
        AND (u_day(v_todate) IS NULL OR m.date_send < u_day(v_todate) + 1))
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           m.id, m.users_from AS usersfrom, f.id AS userfromid, f.fullname AS usersfromname,
           m.users_to AS usersto, t.id AS userstoid, t.fullname AS userstoname, m.serviceid,
           CASE WHEN v_language = '1' THEN coalesce(m.message_global, m.message_local)
                ELSE coalesce(m.message_local, m.message_global) END AS message,
           u_fmt(m.date_send) AS datesend, m.is_check AS ischeck
    FROM m LEFT JOIN users f ON f.users = m.users_from AND f.serviceid = m.serviceid
    LEFT JOIN users t ON t.users = m.users_to AND t.serviceid = m.serviceid
    WHERE u_nf(v_top) OR m.rn <= v_top::bigint
    ORDER BY m.rn
    LIMIT n OFFSET (p - 1) * n;
END $$;

CREATE PROCEDURE users_msg_check(v_msgid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE users_msg SET is_check = '1' WHERE id::text = v_msgid;
  IF FOUND THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS message;
  END IF;
END $$;

-- ---------------------------------------------------------------- gifts and coins

CREATE PROCEDURE users_gift_get(v_language text, v_id text, v_serviceid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT id, code, u_name(v_language, name0, name1) AS name, charge_money, charge_code, coin, status FROM gift
    WHERE (u_nf(v_id) OR id::text = v_id) AND (u_nf(v_serviceid) OR serviceid IN (v_serviceid, '-1'))
    ORDER BY id;
END $$;

-- No row: no such gift (or sender/receiver unknown). v_giftType '1' = pay by coin: enough cash_coin -> the coins are
-- taken and the gift recorded here, STATUS '0'; otherwise STATUS '1'. Any other giftType: STATUS '2' and the
-- CHARGE_CODE of the money charge (the caller then charges and calls USERS_GIFT_SEND).
CREATE PROCEDURE users_gift_get_subservicecode(v_users text, v_serviceid text, v_users_receved text, v_giftid text,
  v_gifttype text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid); other bigint := u_uid(v_users_receved, v_serviceid); g gift%ROWTYPE;
BEGIN
  SELECT * INTO g FROM gift WHERE id::text = v_giftid AND status = '1'
    AND (u_nf(v_serviceid) OR serviceid IN (v_serviceid, '-1'));
  IF g.id IS NULL OR me IS NULL OR other IS NULL THEN
    OPEN p_result FOR SELECT NULL::text AS status, NULL::text AS charge_code WHERE false;
  ELSIF v_gifttype = '1' THEN
    UPDATE users SET cash_coin = cash_coin - g.coin WHERE id = me AND g.coin IS NOT NULL AND cash_coin >= g.coin;
    IF FOUND THEN
      INSERT INTO gift_send (user_send, user_receved, gift_id, pay_type, coin) VALUES (me, other, g.id, 'COIN', g.coin);
      INSERT INTO coin_log (user_id, coin, type, tran_code) VALUES (me, -g.coin, 'GIFT', 'GIFT_' || g.id);
      OPEN p_result FOR SELECT '0' AS status, g.charge_code;
    ELSE
      OPEN p_result FOR SELECT '1' AS status, g.charge_code;
    END IF;
  ELSE
    OPEN p_result FOR SELECT '2' AS status, g.charge_code;
  END IF;
END $$;

-- records a gift paid by money (called after a successful MPS charge)
CREATE PROCEDURE users_gift_send(v_users text, v_serviceid text, v_users_receved text, v_giftid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint := u_uid(v_users, v_serviceid); other bigint := u_uid(v_users_receved, v_serviceid); g bigint;
BEGIN
  SELECT id INTO g FROM gift WHERE id::text = v_giftid;
  IF g IS NULL OR me IS NULL OR other IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users or gift not found' AS message;
  ELSE
    INSERT INTO gift_send (user_send, user_receved, gift_id, pay_type) VALUES (me, other, g, 'MONEY');
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  END IF;
END $$;

-- v_type '2' = gifts received by v_users, anything else = gifts sent by v_users; newest first
CREATE PROCEDURE users_gift_get_buy_users(v_users text, v_serviceid text, v_rowsonpage text, v_seqpage text, v_type text,
  INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := u_rows(v_rowsonpage); p bigint := u_page(v_seqpage); me bigint := u_uid(v_users, v_serviceid);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY s.id DESC) AS seq, s.id AS giftsendid,
           s.user_send AS userssendid, a.fullname AS userssendname, s.user_receved AS usersrecevedid,
           b.fullname AS usersrecevedname, u_fmt(s.date_send) AS datesend, g.id AS giftid, g.code, g.name0 AS name,
           g.charge_money AS chargmoney, g.charge_code AS chargecode, g.coin, s.status
    FROM gift_send s JOIN gift g ON g.id = s.gift_id
    LEFT JOIN users a ON a.id = s.user_send LEFT JOIN users b ON b.id = s.user_receved
    WHERE (CASE WHEN v_type = '2' THEN s.user_receved ELSE s.user_send END) = me
    ORDER BY s.id DESC
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- the distinct gifts v_users has received
CREATE PROCEDURE users_gift_get_buy_total_users(v_users text, v_serviceid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT g.id, g.code, g.name0 AS name, g.charge_money, g.charge_code, g.coin, g.status FROM gift g
    WHERE g.id IN (SELECT gift_id FROM gift_send WHERE user_receved = u_uid(v_users, v_serviceid))
    ORDER BY g.id;
END $$;

-- v_usersId = users.id or login; v_type 0 refund, 1 top-up, 3 gift reward add coins, 2 fee takes them;
-- a tranCode already used for the same user and type is refused
CREATE PROCEDURE users_update_coin(v_usersid text, v_coin text, v_type text, v_trancode text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint; amount numeric := u_amount(v_coin);
BEGIN
  SELECT id INTO me FROM users WHERE id::text = v_usersid OR users = v_usersid ORDER BY (id::text = v_usersid) DESC, id LIMIT 1;
  IF me IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
  ELSIF amount IS NULL OR v_type IS NULL OR v_type NOT IN ('0', '1', '2', '3') THEN
    OPEN p_result FOR SELECT '2' AS status, 'Invalid coin or type' AS message;
  ELSIF NOT u_nf(v_trancode) AND EXISTS (SELECT 1 FROM coin_log WHERE user_id = me AND type = v_type AND tran_code = v_trancode) THEN
    OPEN p_result FOR SELECT '4' AS status, 'Duplicate tranCode' AS message;
  ELSE
    IF v_type = '2' THEN
      amount := -amount;
    END IF;
    UPDATE users SET cash_coin = cash_coin + amount WHERE id = me AND cash_coin + amount >= 0;
    IF FOUND THEN
      INSERT INTO coin_log (user_id, coin, type, tran_code) VALUES (me, amount, v_type, v_trancode);
      OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
    ELSE
      OPEN p_result FOR SELECT '3' AS status, 'Not enough coin' AS message;
    END IF;
  END IF;
END $$;

-- takes v_money coins (1 coin = 1 money) from the cash_coin of v_users (users.id or login)
CREATE PROCEDURE users_change_coin_money(v_users text, v_serviceid text, v_money text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE me bigint; amount numeric := u_amount(v_money);
BEGIN
  SELECT id INTO me FROM users WHERE (id::text = v_users OR users = v_users) AND (u_nf(v_serviceid) OR serviceid = v_serviceid)
  ORDER BY (id::text = v_users) DESC, id LIMIT 1;
  IF me IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Users not found' AS message;
  ELSIF amount IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Invalid money' AS message;
  ELSE
    UPDATE users SET cash_coin = cash_coin - amount WHERE id = me AND cash_coin >= amount;
    IF FOUND THEN
      INSERT INTO coin_log (user_id, coin, type, tran_code) VALUES (me, -amount, 'MONEY', NULL);
      OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
    ELSE
      OPEN p_result FOR SELECT '3' AS status, 'Not enough coin' AS message;
    END IF;
  END IF;
END $$;

-- seed: catalogs the userApi jobs list from (every service: serviceid '-1')
INSERT INTO interests (code, name0, name1, picture) VALUES
  ('MUSIC', 'Music', 'Musique', '/img/interests/music.png'),
  ('SPORT', 'Sport', 'Sport', '/img/interests/sport.png'),
  ('TRAVEL', 'Travel', 'Voyage', '/img/interests/travel.png'),
  ('MOVIE', 'Movies', 'Cinéma', '/img/interests/movie.png'),
  ('COOKING', 'Cooking', 'Cuisine', '/img/interests/cooking.png');
INSERT INTO province (code, name0, name1) VALUES
  ('PP', 'Phnom Penh', 'Phnom Penh'), ('SR', 'Siem Reap', 'Siem Reap'), ('BB', 'Battambang', 'Battambang'),
  ('KP', 'Kampot', 'Kampot'), ('SV', 'Sihanoukville', 'Sihanoukville');
INSERT INTO topic (code, name0, name1) VALUES
  ('FRIEND', 'Friendship', 'Amitié'), ('DATING', 'Dating', 'Rencontre'), ('MARRIAGE', 'Marriage', 'Mariage');
INSERT INTO gift (code, name0, name1, charge_money, charge_code, coin) VALUES
  ('ROSE', 'Rose', 'Rose', 500, 'GIFT_ROSE', 5),
  ('CAKE', 'Cake', 'Gâteau', 1000, 'GIFT_CAKE', 10),
  ('RING', 'Ring', 'Bague', 5000, 'GIFT_RING', 50);
