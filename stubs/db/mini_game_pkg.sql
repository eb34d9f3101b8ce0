-- Stand-in for the Oracle package MINI_GAME_PKG: the word game of the subApi controller on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument; errCode '0' = success.
DROP SCHEMA IF EXISTS mini_game_pkg CASCADE;
CREATE SCHEMA mini_game_pkg;
SET search_path = mini_game_pkg, public;

-- a 'dd/MM/yyyy' or 'dd/MM/yyyy HH24:MI:SS' value; NULL for no filter or another format
CREATE FUNCTION ts(v text) RETURNS timestamp LANGUAGE sql STABLE AS $$
  SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}$' THEN to_date(v, 'DD/MM/YYYY')::timestamp
              WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4} \d{1,2}:\d{1,2}(:\d{1,2})?$'
                THEN to_timestamp(v, 'DD/MM/YYYY HH24:MI:SS')::timestamp END $$;
-- the exclusive upper bound of a 'to' value: the next day for a day, the next second for a time
CREATE FUNCTION ts_end(v text) RETURNS timestamp LANGUAGE sql STABLE AS $$
  SELECT ts(v) + CASE WHEN v ~ ' ' THEN interval '1 second' ELSE interval '1 day' END $$;
-- a row limit: NULL (no limit) for no filter or anything but a whole number
CREATE FUNCTION lim(v text) RETURNS bigint LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN v ~ '^\d+$' THEN v::bigint END $$;

-- the words to guess, per service
CREATE TABLE words (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id text, word text, description text,
  is_active text DEFAULT '1');
-- one play: opened by CHECK_PLAY_GAME (status '0'), closed with its score by UPDATE_PLAY_GAME (status '1')
CREATE TABLE plays (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, play_key text, users text, service_id text, word_id bigint,
  start_time timestamp DEFAULT now(), end_time timestamp, score numeric, status text DEFAULT '0');
-- prizes paid to winners, written by the payout job (not in this repository), read by GET_WIN
CREATE TABLE wins (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, service_id text, vsysdate timestamp DEFAULT now(),
  status text, err_code text, err_msg text, money numeric, transcode text, transdate timestamp, transamount numeric,
  transfee numeric);

-- opens a play on a random word of the service
CREATE PROCEDURE check_play_game(v_users text, v_serviceid text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE w words; pid bigint; pkey text := md5(random()::text || clock_timestamp()::text);
BEGIN
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS errcode, 'Invalid user' AS errmesage, NULL AS vword, NULL AS description,
      NULL AS playid, NULL AS playkey;
    RETURN;
  END IF;
  SELECT * INTO w FROM words WHERE service_id = v_serviceid AND is_active = '1' ORDER BY random() LIMIT 1;
  IF w.id IS NULL THEN
    OPEN p_result FOR SELECT '2' AS errcode, 'No word for this service' AS errmesage, NULL AS vword,
      NULL AS description, NULL AS playid, NULL AS playkey;
    RETURN;
  END IF;
  INSERT INTO plays (play_key, users, service_id, word_id) VALUES (pkey, v_users, v_serviceid, w.id) RETURNING id INTO pid;
  OPEN p_result FOR SELECT '0' AS errcode, 'Success' AS errmesage, w.word AS vword, w.description,
    pid::text AS playid, pkey AS playkey;
END $$;

-- closes an open play with its score
CREATE PROCEDURE update_play_game(v_play_id text, v_score text, v_playkey text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE p plays;
BEGIN
  SELECT * INTO p FROM plays WHERE id::text = v_play_id FOR UPDATE;
  IF p.id IS NULL THEN
    OPEN p_result FOR SELECT '1' AS errcode, 'Play not found' AS errmesage;
  ELSIF p.play_key IS DISTINCT FROM v_playkey THEN
    OPEN p_result FOR SELECT '2' AS errcode, 'Invalid play key' AS errmesage;
  ELSIF p.status <> '0' THEN
    OPEN p_result FOR SELECT '3' AS errcode, 'Play already finished' AS errmesage;
  ELSIF v_score IS NULL OR v_score !~ '^\d+(\.\d+)?$' THEN
    OPEN p_result FOR SELECT '4' AS errcode, 'Invalid score' AS errmesage;
  ELSE
    UPDATE plays SET score = v_score::numeric, end_time = now(), status = '1' WHERE id = p.id;
    OPEN p_result FOR SELECT '0' AS errcode, 'Success' AS errmesage;
  END IF;
END $$;

-- leaderboard of the finished plays started in the range: best total score first, then the shortest total time
-- (seconds)
CREATE PROCEDURE get_top(v_fromdate text, v_todate text, v_top text, v_serviceid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT p.users AS msisdn, sum(p.score) AS total_score,
           round(sum(extract(epoch FROM p.end_time - p.start_time))) AS total_time
    FROM plays p
    WHERE p.status = '1' AND (nf(v_serviceid) OR p.service_id = v_serviceid)
      AND (ts(v_fromdate) IS NULL OR p.start_time >= ts(v_fromdate))
      AND (ts(v_todate) IS NULL OR p.start_time < ts_end(v_todate))
    GROUP BY p.users
    ORDER BY total_score DESC, total_time, msisdn
    LIMIT lim(v_top);
END $$;

CREATE PROCEDURE get_win(v_fromdate text, v_todate text, v_top text, v_serviceid text, v_msisdn text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT w.msisdn, fmt(w.vsysdate) AS vsysdate, w.status, w.err_code, w.err_msg, w.money, w.transcode,
           fmt(w.transdate) AS transdate, w.transamount, w.transfee, w.service_id
    FROM wins w
    WHERE (nf(v_serviceid) OR w.service_id = v_serviceid) AND (nf(v_msisdn) OR w.msisdn = v_msisdn)
      AND (ts(v_fromdate) IS NULL OR w.vsysdate >= ts(v_fromdate))
      AND (ts(v_todate) IS NULL OR w.vsysdate < ts_end(v_todate))
    ORDER BY w.vsysdate DESC, w.id DESC
    LIMIT lim(v_top);
END $$;

-- seed: the rows a job needs to start
INSERT INTO words (service_id, word, description) VALUES
  ('1', 'ANGKOR', 'The great temple city near Siem Reap'),
  ('1', 'MEKONG', 'The river that crosses Cambodia from north to south'),
  ('1', 'LOTUS', 'A water flower'),
  ('1', 'MANGO', 'A sweet yellow fruit'),
  ('1', 'RICE', 'The grain eaten at every meal');
