-- Stand-in for the Oracle package news_pkg: its plain tables and procedures on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument; status '0' = success.
-- Service news (sv_news: a tree of multi-language news with read flags and purchases), simple web news, SMS news
-- (scheduled SMS bulletins) and the lottery results list.
DROP SCHEMA IF EXISTS news_pkg CASCADE;
CREATE SCHEMA news_pkg;
SET search_path = news_pkg, public;

-- a 'dd/MM/yyyy' or 'dd/MM/yyyy HH24:MI:SS' value; NULL for no filter, another format, or a day on or before
-- 01/01/1990 (the callers' defaults for "no date" are 01/01/1900 and 01/01/1990)
CREATE FUNCTION ts(v text) RETURNS timestamp LANGUAGE sql STABLE AS $$
  SELECT t FROM (SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}$' THEN to_date(v, 'DD/MM/YYYY')::timestamp
                             WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4} \d{1,2}:\d{1,2}(:\d{1,2})?$'
                               THEN to_timestamp(v, 'DD/MM/YYYY HH24:MI:SS')::timestamp END AS t) x
  WHERE t > timestamp '1990-01-01' $$;
-- the exclusive upper bound of a 'to' value: the next day for a day, the next second for a time
CREATE FUNCTION ts_end(v text) RETURNS timestamp LANGUAGE sql STABLE AS $$
  SELECT ts(v) + CASE WHEN v ~ ' ' THEN interval '1 second' ELSE interval '1 day' END $$;
CREATE FUNCTION rows_on_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^[1-9]\d{0,11}$' THEN v::bigint ELSE 1000000000000 END $$;
CREATE FUNCTION seq_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^[1-9]\d{0,11}$' THEN v::bigint ELSE 1 END $$;
-- a row limit: NULL (no limit) for no filter or anything but a whole number
CREATE FUNCTION lim(v text) RETURNS bigint LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN v ~ '^\d{1,12}$' THEN v::bigint END $$;
-- the text of a language: '1' global, '2' global1, '3' global2, anything else local (local when that one is empty)
CREATE FUNCTION pick(v_language text, loc text, glob text, glob1 text, glob2 text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT coalesce(CASE v_language WHEN '1' THEN glob WHEN '2' THEN glob1 WHEN '3' THEN glob2 END, loc) $$;

-- service news; parent_id NULL = top level. from/to_date: when the news is shown; is_show '1' shown
CREATE TABLE sv_news (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, parent_id bigint, sv_id text, code text,
  name_global text, name_local text, name_global1 text, name_global2 text,
  description_global text, description_local text, description_global1 text, description_global2 text,
  introduction_global text, introduction_local text, introduction_global1 text, introduction_global2 text,
  icon text, logo text, content text, content_global text, content_global1 text, content_global2 text,
  content_type text, province_id text, topic_id text, from_date timestamp, to_date timestamp, is_show text,
  type text, status text DEFAULT '1', note text, created_by text, created_date timestamp DEFAULT now(),
  update_date timestamp);
CREATE TABLE sv_news_read (users text, news_id bigint, sv_id text, read_date timestamp DEFAULT now(),
  PRIMARY KEY (users, news_id));
-- purchases made through MPS; news_id NULL when the purchase was not for one news
CREATE TABLE sv_news_buy (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, users text, sv_id text, news_id bigint, sub_service_code text,
  buy_date timestamp DEFAULT now());
-- depth (levels, 1 = top) and path from the top of every news in the tree
CREATE VIEW news_tree AS
  WITH RECURSIVE t (id, levels, path) AS (
    SELECT id, 1, ARRAY[id] FROM sv_news WHERE parent_id IS NULL
    UNION ALL
    SELECT c.id, t.levels + 1, t.path || c.id FROM sv_news c JOIN t ON c.parent_id = t.id)
  SELECT id, levels, path FROM t;

-- status '1' shown; is_delete '1' deleted by WEB_NEWS_UPDATE
CREATE TABLE web_news (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, serviceid text, status text DEFAULT '1', title text,
  content text, description text, url_picture text, is_delete text DEFAULT '0', vsysdate timestamp DEFAULT now(),
  date_update timestamp);
-- status '0' not sent, '1' sent (by the SMS sender job, not in this repository), '2' waiting delete
CREATE TABLE sms_news (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, serviceid text, status text DEFAULT '0', title text,
  content text, date_send timestamp, vsysdate timestamp DEFAULT now(), date_update timestamp);
-- results of the daily draws, written by the draw (not in this repository)
CREATE TABLE lottery_result (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, vsysdate date, number_morning text, number_evening text,
  win4_morning text, win4_evening text);

-- the full row set of the news ids, in the order of ids: NAME/DESCRIPTION/INTRODUCTION in v_language, IS_READ for
-- v_users, the content columns empty when v_isgetcontent is '0'
CREATE FUNCTION news38(ids bigint[], v_users text, v_language text, v_isgetcontent text)
RETURNS TABLE (id text, parent_id text, sv_id text, code text, name text, name_global text, name_local text,
  description text, description_global text, description_local text, introduction text, introduction_global text,
  introduction_local text, icon text, logo text, content text, content_type text, created_date text,
  update_date text, levels text, is_read text, province_id text, topic_id text, from_date text, to_date text,
  is_show text, type text, status text, note text, name_global1 text, name_global2 text, description_global1 text,
  description_global2 text, introduction_global1 text, introduction_global2 text, content_global text,
  content_global1 text, content_global2 text)
LANGUAGE sql STABLE AS $$
  SELECT n.id::text, n.parent_id::text, n.sv_id, n.code,
         pick(v_language, n.name_local, n.name_global, n.name_global1, n.name_global2), n.name_global, n.name_local,
         pick(v_language, n.description_local, n.description_global, n.description_global1, n.description_global2),
         n.description_global, n.description_local,
         pick(v_language, n.introduction_local, n.introduction_global, n.introduction_global1, n.introduction_global2),
         n.introduction_global, n.introduction_local, n.icon, n.logo,
         CASE WHEN v_isgetcontent = '0' THEN NULL ELSE n.content END, n.content_type,
         fmt(n.created_date), fmt(n.update_date), t.levels::text,
         CASE WHEN EXISTS (SELECT 1 FROM sv_news_read r WHERE r.news_id = n.id AND r.users = v_users) THEN '1' ELSE '0' END,
         n.province_id, n.topic_id, fmt(n.from_date), fmt(n.to_date), n.is_show, n.type, n.status, n.note,
         n.name_global1, n.name_global2, n.description_global1, n.description_global2, n.introduction_global1,
         n.introduction_global2,
         CASE WHEN v_isgetcontent = '0' THEN NULL ELSE n.content_global END,
         CASE WHEN v_isgetcontent = '0' THEN NULL ELSE n.content_global1 END,
         CASE WHEN v_isgetcontent = '0' THEN NULL ELSE n.content_global2 END
  FROM unnest(ids) WITH ORDINALITY AS k (news_id, ord)
  JOIN sv_news n ON n.id = k.news_id LEFT JOIN news_tree t ON t.id = n.id
  ORDER BY k.ord $$;

-- the same without NAME_GLOBAL, NAME_LOCAL, DESCRIPTION_GLOBAL, DESCRIPTION_LOCAL, INTRODUCTION_GLOBAL,
-- INTRODUCTION_LOCAL
CREATE FUNCTION news32(ids bigint[], v_users text, v_language text, v_isgetcontent text)
RETURNS TABLE (id text, parent_id text, sv_id text, code text, name text, description text, introduction text,
  icon text, logo text, content text, content_type text, created_date text, update_date text, levels text,
  is_read text, province_id text, topic_id text, from_date text, to_date text, is_show text, type text, status text,
  note text, name_global1 text, name_global2 text, description_global1 text, description_global2 text,
  introduction_global1 text, introduction_global2 text, content_global text, content_global1 text,
  content_global2 text)
LANGUAGE sql STABLE AS $$
  SELECT r.id, r.parent_id, r.sv_id, r.code, r.name, r.description, r.introduction, r.icon, r.logo, r.content,
         r.content_type, r.created_date, r.update_date, r.levels, r.is_read, r.province_id, r.topic_id, r.from_date,
         r.to_date, r.is_show, r.type, r.status, r.note, r.name_global1, r.name_global2, r.description_global1,
         r.description_global2, r.introduction_global1, r.introduction_global2, r.content_global, r.content_global1,
         r.content_global2
  FROM news38(ids, v_users, v_language, v_isgetcontent) r $$;

-- service news: writes --------------------------------------------------------------------------------------------

CREATE PROCEDURE sv_news_insert(v_serviceid text, v_parentid text, v_code text, v_name_global text,
  v_name_local text, v_description_global text, v_description_local text, v_introduction_global text,
  v_introduction_local text, v_icon text, v_logo text, v_content text, v_contentype text, v_provinceid text,
  v_topicid text, v_fromdate text, v_todate text, v_isshow text, v_type text, v_users text, v_note text,
  v_name_global1 text, v_name_global2 text, v_description_global1 text, v_description_global2 text,
  v_content_global text, v_content_global1 text, v_content_global2 text, v_introduction_global1 text,
  v_introduction_global2 text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE new_id bigint;
BEGIN
  IF nf(v_serviceid) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid service' AS message, NULL AS newsid;
    RETURN;
  END IF;
  IF NOT nf(v_parentid) AND NOT EXISTS (SELECT 1 FROM sv_news WHERE id::text = v_parentid AND sv_id = v_serviceid) THEN
    OPEN p_result FOR SELECT '2' AS status, 'Parent not found' AS message, NULL AS newsid;
    RETURN;
  END IF;
  INSERT INTO sv_news (parent_id, sv_id, code, name_global, name_local, name_global1, name_global2,
    description_global, description_local, description_global1, description_global2, introduction_global,
    introduction_local, introduction_global1, introduction_global2, icon, logo, content, content_global,
    content_global1, content_global2, content_type, province_id, topic_id, from_date, to_date, is_show, type, note,
    created_by)
  VALUES (CASE WHEN NOT nf(v_parentid) THEN v_parentid::bigint END, v_serviceid, v_code, v_name_global, v_name_local,
    v_name_global1, v_name_global2, v_description_global, v_description_local, v_description_global1,
    v_description_global2, v_introduction_global, v_introduction_local, v_introduction_global1,
    v_introduction_global2, v_icon, v_logo, v_content, v_content_global, v_content_global1, v_content_global2,
    v_contentype, CASE WHEN NOT nf(v_provinceid) THEN v_provinceid END, CASE WHEN NOT nf(v_topicid) THEN v_topicid END,
    ts(v_fromdate), ts(v_todate), CASE WHEN nf(v_isshow) THEN '1' ELSE v_isshow END, v_type, v_note,
    CASE WHEN NOT nf(v_users) THEN v_users END)
  RETURNING id INTO new_id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, new_id::text AS newsid;
END $$;

-- updates news v_id of service v_serviceid: a value left empty (or '-1', or a date on or before 01/01/1990) keeps
-- what the news has
CREATE PROCEDURE svs_news_update(v_serviceid text, v_parentid text, v_code text, v_name_global text,
  v_name_local text, v_description_global text, v_description_local text, v_introduction_global text,
  v_introduction_local text, v_icon text, v_logo text, v_content text, v_contentype text, v_type text, v_id text,
  v_provinceid text, v_topicid text, v_fromdate text, v_todate text, v_isshow text, v_note text,
  v_name_global1 text, v_name_global2 text, v_description_global1 text, v_description_global2 text,
  v_content_global text, v_content_global1 text, v_content_global2 text, v_introduction_global1 text,
  v_introduction_global2 text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n sv_news;
BEGIN
  SELECT * INTO n FROM sv_news WHERE id::text = v_id AND (nf(v_serviceid) OR sv_id = v_serviceid);
  IF n.id IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'News not found' AS message, v_id AS newsid;
    RETURN;
  END IF;
  -- the new parent must be a news of the same service, and neither the news itself nor one under it
  IF NOT nf(v_parentid) AND NOT EXISTS (
      SELECT 1 FROM sv_news p LEFT JOIN news_tree t ON t.id = p.id
      WHERE p.id::text = v_parentid AND p.sv_id = n.sv_id AND NOT (n.id = ANY (coalesce(t.path, ARRAY[p.id])))) THEN
    OPEN p_result FOR SELECT '2' AS status, 'Invalid parent' AS message, v_id AS newsid;
    RETURN;
  END IF;
  UPDATE sv_news SET
    parent_id = CASE WHEN nf(v_parentid) THEN parent_id ELSE v_parentid::bigint END,
    code = coalesce(v_code, code), name_global = coalesce(v_name_global, name_global),
    name_local = coalesce(v_name_local, name_local), name_global1 = coalesce(v_name_global1, name_global1),
    name_global2 = coalesce(v_name_global2, name_global2),
    description_global = coalesce(v_description_global, description_global),
    description_local = coalesce(v_description_local, description_local),
    description_global1 = coalesce(v_description_global1, description_global1),
    description_global2 = coalesce(v_description_global2, description_global2),
    introduction_global = coalesce(v_introduction_global, introduction_global),
    introduction_local = coalesce(v_introduction_local, introduction_local),
    introduction_global1 = coalesce(v_introduction_global1, introduction_global1),
    introduction_global2 = coalesce(v_introduction_global2, introduction_global2),
    icon = coalesce(v_icon, icon), logo = coalesce(v_logo, logo), content = coalesce(v_content, content),
    content_global = coalesce(v_content_global, content_global),
    content_global1 = coalesce(v_content_global1, content_global1),
    content_global2 = coalesce(v_content_global2, content_global2),
    content_type = coalesce(v_contentype, content_type),
    province_id = CASE WHEN nf(v_provinceid) THEN province_id ELSE v_provinceid END,
    topic_id = CASE WHEN nf(v_topicid) THEN topic_id ELSE v_topicid END,
    from_date = coalesce(ts(v_fromdate), from_date), to_date = coalesce(ts(v_todate), to_date),
    is_show = CASE WHEN nf(v_isshow) THEN is_show ELSE v_isshow END,
    type = CASE WHEN nf(v_type) THEN type ELSE v_type END, note = coalesce(v_note, note), update_date = now()
  WHERE id = n.id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, n.id::text AS newsid;
END $$;

CREATE PROCEDURE sv_news_up_read(v_usres text, v_serviceid text, v_newsid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE nid bigint; sv text;
BEGIN
  IF nf(v_usres) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid user' AS message;
    RETURN;
  END IF;
  SELECT id, sv_id INTO nid, sv FROM sv_news WHERE id::text = v_newsid AND (nf(v_serviceid) OR sv_id = v_serviceid);
  IF nid IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'News not found' AS message;
    RETURN;
  END IF;
  INSERT INTO sv_news_read (users, news_id, sv_id) VALUES (v_usres, nid, sv) ON CONFLICT DO NOTHING;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- queues the news (its content, else its local introduction or name) as an MT SMS to v_users
CREATE PROCEDURE svs_send_sms(v_users text, v_serviceid text, v_newsid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n sv_news;
BEGIN
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid user' AS message;
    RETURN;
  END IF;
  SELECT * INTO n FROM sv_news WHERE id::text = v_newsid AND (nf(v_serviceid) OR sv_id = v_serviceid);
  IF n.id IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'News not found' AS message;
    RETURN;
  END IF;
  IF coalesce(n.content, n.introduction_local, n.name_local) IS NULL THEN
    OPEN p_result FOR SELECT '3' AS status, 'News has no text' AS message;
    RETURN;
  END IF;
  INSERT INTO api_pkg.mt_queue (msisdn, service_id, short_code, message)
  VALUES (v_users, n.sv_id, (SELECT s.short_code FROM mps_pkg.services s WHERE s.id::text = n.sv_id),
          coalesce(n.content, n.introduction_local, n.name_local));
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- records a purchase charged through MPS (v_newsid '-1': a purchase not for one news)
CREATE PROCEDURE svs_news_buy(v_users text, v_serviceid text, v_newsid text, v_subservicecode text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE nid bigint;
BEGIN
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid user' AS message;
    RETURN;
  END IF;
  IF NOT nf(v_newsid) THEN
    SELECT id INTO nid FROM sv_news WHERE id::text = v_newsid AND (nf(v_serviceid) OR sv_id = v_serviceid);
    IF nid IS NULL THEN
      OPEN p_result FOR SELECT '2' AS status, 'News not found' AS message;
      RETURN;
    END IF;
  END IF;
  INSERT INTO sv_news_buy (users, sv_id, news_id, sub_service_code) VALUES (v_users, v_serviceid, nid, v_subservicecode);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- service news: reads ---------------------------------------------------------------------------------------------

CREATE PROCEDURE svs_news_getbyid(v_id text, v_svid text, v_users text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT * FROM news38(ARRAY(SELECT n.id FROM sv_news n WHERE (nf(v_id) OR n.id::text = v_id)
                                 AND (nf(v_svid) OR n.sv_id = v_svid) ORDER BY n.id DESC), v_users, v_language, '1');
END $$;

-- the news under v_id (direct children, or the whole subtree when v_isgetchildbyid is '1'); v_id '-1000' = the
-- top of the tree; newest first, paged; v_channel is not used
CREATE PROCEDURE svs_news_getbyparentid(v_id text, v_svid text, v_users text, v_rowsonpay text, v_seqpage text,
  v_isgetcontent text, v_isshow text, v_type text, v_channel text, v_language text, v_code text,
  v_isgetchildbyid text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpay); p bigint := seq_page(v_seqpage); ids bigint[]; total bigint;
  unread bigint;
BEGIN
  SELECT array_agg(x.id ORDER BY x.id DESC), max(x.cnt), max(x.unread) INTO ids, total, unread
  FROM (SELECT s.id, count(*) OVER () AS cnt,
               count(*) FILTER (WHERE NOT EXISTS (SELECT 1 FROM sv_news_read r WHERE r.news_id = s.id
                                                    AND r.users = v_users)) OVER () AS unread
        FROM sv_news s LEFT JOIN news_tree t ON t.id = s.id
        WHERE (nf(v_svid) OR s.sv_id = v_svid)
          AND CASE WHEN v_id = '-1000' THEN v_isgetchildbyid = '1' OR s.parent_id IS NULL
                   WHEN nf(v_id) THEN true
                   WHEN v_isgetchildbyid = '1' THEN s.id::text <> v_id AND v_id = ANY (t.path::text[])
                   ELSE s.parent_id::text = v_id END
          AND (nf(v_isshow) OR s.is_show = v_isshow) AND (nf(v_type) OR s.type = v_type)
          AND (nf(v_code) OR s.code = v_code)
        ORDER BY s.id DESC LIMIT n OFFSET (p - 1) * n) x;
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(total / n::numeric) AS total_page, total AS total_sub,
           unread AS total_not_read, r.*
    FROM news38(ids, v_users, v_language, v_isgetcontent) r;
END $$;

-- the news v_users created or bought; newest first, paged
CREATE PROCEDURE svs_news_getbyusers(v_svid text, v_users text, v_rowsonpay text, v_seqpage text,
  v_isgetcontent text, v_isshow text, v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpay); p bigint := seq_page(v_seqpage); ids bigint[]; total bigint;
BEGIN
  SELECT array_agg(x.id ORDER BY x.id DESC), max(x.cnt) INTO ids, total
  FROM (SELECT s.id, count(*) OVER () AS cnt
        FROM sv_news s
        WHERE (nf(v_svid) OR s.sv_id = v_svid) AND (nf(v_isshow) OR s.is_show = v_isshow)
          AND (nf(v_users) OR s.created_by = v_users
               OR EXISTS (SELECT 1 FROM sv_news_buy b WHERE b.news_id = s.id AND b.users = v_users))
        ORDER BY s.id DESC LIMIT n OFFSET (p - 1) * n) x;
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(total / n::numeric) AS total_page, total AS total_sub, r.*
    FROM news38(ids, v_users, v_language, v_isgetcontent) r;
END $$;

-- news by province, topic, creation date range and name (any language); newest first, paged
CREATE PROCEDURE svs_news_search(v_svid text, v_users text, v_provinid text, v_topicid text, v_fromdate text,
  v_todate text, v_rowsonpay text, v_seqpage text, v_isgetcontent text, v_name text, v_language text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpay); p bigint := seq_page(v_seqpage); ids bigint[]; total bigint;
BEGIN
  SELECT array_agg(x.id ORDER BY x.id DESC), max(x.cnt) INTO ids, total
  FROM (SELECT s.id, count(*) OVER () AS cnt
        FROM sv_news s
        WHERE (nf(v_svid) OR s.sv_id = v_svid) AND (nf(v_provinid) OR s.province_id = v_provinid)
          AND (nf(v_topicid) OR s.topic_id = v_topicid)
          AND (ts(v_fromdate) IS NULL OR s.created_date >= ts(v_fromdate))
          AND (ts(v_todate) IS NULL OR s.created_date < ts_end(v_todate))
          AND (nf(v_name) OR concat_ws(' ', s.name_local, s.name_global, s.name_global1, s.name_global2)
                               ILIKE '%' || v_name || '%')
        ORDER BY s.id DESC LIMIT n OFFSET (p - 1) * n) x;
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(total / n::numeric) AS total_page, r.*
    FROM news32(ids, v_users, v_language, v_isgetcontent) r;
END $$;

-- the v_top newest news (of depth v_level when given)
CREATE PROCEDURE svs_news_gettop(v_svid text, v_users text, v_top text, v_isgetcontent text, v_level text,
  v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT * FROM news32(ARRAY(SELECT s.id FROM sv_news s LEFT JOIN news_tree t ON t.id = s.id
                               WHERE (nf(v_svid) OR s.sv_id = v_svid) AND (nf(v_level) OR t.levels::text = v_level)
                               ORDER BY s.id DESC LIMIT lim(v_top)), v_users, v_language, v_isgetcontent);
END $$;

-- web news --------------------------------------------------------------------------------------------------------

CREATE PROCEDURE web_news_insert(v_title text, v_serviceid text, v_content text, v_des text, v_url text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE new_id bigint;
BEGIN
  IF v_title IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid title' AS message, NULL AS newsid;
    RETURN;
  END IF;
  INSERT INTO web_news (serviceid, title, content, description, url_picture)
  VALUES (v_serviceid, v_title, v_content, v_des, v_url) RETURNING id INTO new_id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, new_id::text AS newsid;
END $$;

-- v_type '1' deletes the news, anything else updates it (an empty value keeps what the news has)
CREATE PROCEDURE web_news_update(v_id text, v_title text, v_serviceid text, v_content text, v_des text, v_url text,
  v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM web_news WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'News not found' AS message;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE web_news SET is_delete = '1', date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE web_news SET title = coalesce(v_title, title), serviceid = coalesce(v_serviceid, serviceid),
      content = coalesce(v_content, content), description = coalesce(v_des, description),
      url_picture = coalesce(v_url, url_picture), date_update = now()
    WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- newest first; v_date: news made on or before it; v_top: how many; content empty when v_isgetcontent is '0'
CREATE PROCEDURE web_news_get(v_serviceid text, v_status text, v_date text, v_id text, v_top text,
  v_isgetcontent text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT w.id, w.serviceid, w.status AS newsstatus, w.title,
           CASE WHEN v_isgetcontent = '0' THEN NULL ELSE w.content END AS content, w.description,
           w.url_picture AS urlpicture, fmt(w.vsysdate) AS vsysdate
    FROM web_news w
    WHERE w.is_delete = '0' AND (nf(v_serviceid) OR w.serviceid = v_serviceid) AND (nf(v_status) OR w.status = v_status)
      AND (ts(v_date) IS NULL OR w.vsysdate < ts_end(v_date)) AND (nf(v_id) OR w.id::text = v_id)
    ORDER BY w.id DESC
    LIMIT lim(v_top);
END $$;

-- lottery results -------------------------------------------------------------------------------------------------

CREATE PROCEDURE lottery_get(v_tungay text, v_denngay text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT l.id, to_char(l.vsysdate, 'DD/MM/YYYY') AS vsysdate, l.number_morning, l.number_evening, l.win4_morning,
           l.win4_evening
    FROM lottery_result l
    WHERE (ts(v_tungay) IS NULL OR l.vsysdate >= ts(v_tungay)) AND (ts(v_denngay) IS NULL OR l.vsysdate < ts_end(v_denngay))
    ORDER BY l.vsysdate DESC, l.id DESC;
END $$;

-- SMS news --------------------------------------------------------------------------------------------------------

-- a bulletin to send at v_datesend (now when empty)
CREATE PROCEDURE sms_news_insert(v_title text, v_serviceid text, v_content text, v_datesend text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE new_id bigint;
BEGIN
  IF v_content IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid content' AS message, NULL AS newsid;
    RETURN;
  END IF;
  INSERT INTO sms_news (serviceid, title, content, date_send)
  VALUES (v_serviceid, v_title, v_content, coalesce(ts(v_datesend), now())) RETURNING id INTO new_id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, new_id::text AS newsid;
END $$;

-- v_type '1' appends v_content to the bulletin, '2' marks it waiting delete, anything else replaces the given values
-- and sets it back to not sent; an empty value keeps what the bulletin has
CREATE PROCEDURE sms_news_update(v_id text, v_title text, v_serviceid text, v_content text, v_datesend text,
  v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM sms_news WHERE id::text = v_id) THEN
    OPEN p_result FOR SELECT '1' AS status, 'News not found' AS message;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE sms_news SET content = concat_ws(E'\n', content, v_content), title = coalesce(v_title, title),
      date_send = coalesce(ts(v_datesend), date_send), date_update = now()
    WHERE id::text = v_id;
  ELSIF v_type = '2' THEN
    UPDATE sms_news SET status = '2', date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE sms_news SET title = coalesce(v_title, title), serviceid = coalesce(v_serviceid, serviceid),
      content = coalesce(v_content, content), date_send = coalesce(ts(v_datesend), date_send), status = '0',
      date_update = now()
    WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- bulletins in sending order; v_date: those to send on or before it; v_top: how many
CREATE PROCEDURE sms_news_get(v_serviceid text, v_status text, v_date text, v_id text, v_top text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT s.id, s.serviceid, s.status AS newsstatus, s.title, s.content, fmt(s.date_send) AS datesend,
           fmt(s.vsysdate) AS vsysdate
    FROM sms_news s
    WHERE (nf(v_serviceid) OR s.serviceid = v_serviceid) AND (nf(v_status) OR s.status = v_status)
      AND (ts(v_date) IS NULL OR s.date_send < ts_end(v_date)) AND (nf(v_id) OR s.id::text = v_id)
    ORDER BY s.date_send, s.id
    LIMIT lim(v_top);
END $$;

-- seed: the rows a job needs to start
-- the last three draws, for GetLotteryList
INSERT INTO lottery_result (vsysdate, number_morning, number_evening, win4_morning, win4_evening) VALUES
  (current_date - 3, '12', '87', '4512', '0987'),
  (current_date - 2, '45', '03', '7781', '2230'),
  (current_date - 1, '66', '29', '1406', '5873');
