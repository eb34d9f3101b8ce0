-- Stand-in for the Oracle package LKS_PKG (Lucky Six, luckySix controller): its plain tables and procedures on
-- PostgreSQL. Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- Lucky Six: a bet is 6 distinct numbers of 1..48 on one draw; a draw takes 35 numbers of 1..48 in order. A bet wins
-- when its 6 numbers are all drawn, bet_money x the odds of the position at which the last of them came out.
-- Draws follow one another every 5 minutes: LKS_BET opens the ones it needs, and every procedure first draws the
-- open draws whose time is over (draw_due), settling their bets. lks_random_draw draws one at once (jobs, tests).
-- Players are the userApi accounts (api_pkg.users, one per users + serviceid): a bet takes its coins from bet_coin,
-- then cash_coin; winnings go to cash_coin.
DROP SCHEMA IF EXISTS lks_pkg CASCADE;
CREATE SCHEMA lks_pkg;
SET search_path = lks_pkg, public;

-- a 'dd/MM/yyyy' day, or NULL when the value is no filter
CREATE FUNCTION day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN nf(v) THEN NULL ELSE to_date(v, 'DD/MM/YYYY') END $$;
-- the numbers written in a text, in order ("1,2,3", "1 2 3", "1-2-3" ...)
CREATE FUNCTION numbers(v text) RETURNS integer[] LANGUAGE sql IMMUTABLE
  AS $$ SELECT coalesce(array_agg(m[1]::integer), '{}') FROM regexp_matches(coalesce(v, ''), '\d+', 'g') AS m $$;

-- status '0' = open for bets, '1' = drawn (str = the 35 numbers in the order drawn)
CREATE TABLE random (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, str text, status text DEFAULT '0', date_start timestamp,
  date_end timestamp, date_sys timestamp DEFAULT now());
-- status '0' = waiting for its draw, '1' = settled; is_win '1' = won money_win coins
CREATE TABLE bet (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, users_id bigint, users text, service_id text, str text,
  str_sort text, type text DEFAULT '6', bet_money numeric, money_win numeric DEFAULT 0, random_id bigint,
  status text DEFAULT '0', is_win text DEFAULT '0', vsysdate timestamp DEFAULT now());
-- what a winning bet pays, by the position (6..35) at which its last number was drawn
CREATE TABLE odds (position integer PRIMARY KEY, multiplier numeric);

-- draws one draw: v_str (35 distinct numbers of 1..48) or random numbers, then settles its bets; false when the draw
-- is not open or v_str is not a valid draw
CREATE FUNCTION draw(v_id bigint, v_str text) RETURNS boolean LANGUAGE plpgsql AS $$
DECLARE nums integer[] := numbers(v_str);
BEGIN
  IF v_str IS NULL THEN
    SELECT array_agg(n ORDER BY r) INTO nums
    FROM (SELECT n, random() AS r FROM generate_series(1, 48) n ORDER BY r LIMIT 35) x;
  ELSIF cardinality(nums) <> 35 OR (SELECT count(DISTINCT n) FROM unnest(nums) n WHERE n BETWEEN 1 AND 48) <> 35 THEN
    RETURN false;
  END IF;
  UPDATE random SET str = array_to_string(nums, ','), status = '1', date_sys = now() WHERE id = v_id AND status = '0';
  IF NOT FOUND THEN
    RETURN false;
  END IF;
  UPDATE bet b SET status = '1',
    is_win = CASE WHEN w.last_pos IS NULL THEN '0' ELSE '1' END,
    money_win = coalesce(b.bet_money * (SELECT o.multiplier FROM odds o WHERE o.position = w.last_pos), 0)
  FROM (SELECT x.id, CASE WHEN bool_and(array_position(nums, n) IS NOT NULL) THEN max(array_position(nums, n)) END AS last_pos
        FROM bet x CROSS JOIN unnest(numbers(x.str)) AS n WHERE x.random_id = v_id AND x.status = '0' GROUP BY x.id) w
  WHERE b.id = w.id;
  UPDATE api_pkg.users u SET cash_coin = u.cash_coin + s.win
  FROM (SELECT users_id, sum(money_win) AS win FROM bet WHERE random_id = v_id AND is_win = '1' GROUP BY users_id) s
  WHERE u.id = s.users_id;
  RETURN true;
END $$;

-- draws every open draw whose time is over
CREATE FUNCTION draw_due() RETURNS integer LANGUAGE plpgsql AS $$
DECLARE r bigint; n integer := 0;
BEGIN
  FOR r IN SELECT id FROM random WHERE status = '0' AND date_end <= now() ORDER BY id LOOP
    IF draw(r, NULL) THEN
      n := n + 1;
    END IF;
  END LOOP;
  RETURN n;
END $$;

-- v_listNumber: 6 distinct numbers of 1..48; v_money coins a draw, on each of the next v_times open draws
CREATE PROCEDURE lks_bet(v_users text, v_serviceid text, v_listnumber text, v_money text, v_times text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE me api_pkg.users%ROWTYPE; nums integer[] := numbers(v_listnumber); total numeric; n integer; t timestamp;
  from_bet numeric; bets text; draws text;
BEGIN
  PERFORM draw_due();
  SELECT * INTO me FROM api_pkg.users
  WHERE users = v_users AND (nf(v_serviceid) OR serviceid = v_serviceid) AND isactive = '1' ORDER BY id LIMIT 1;
  IF me.id IS NULL THEN
    OPEN p_result FOR SELECT NULL AS listbetid, '1' AS status, 'Users not found' AS message, NULL AS listrandomid,
      NULL AS bet_coin, NULL AS cash_coin;
    RETURN;
  ELSIF cardinality(nums) <> 6 OR (SELECT count(DISTINCT x) FROM unnest(nums) x WHERE x BETWEEN 1 AND 48) <> 6
        OR v_listnumber ~ '[^0-9,;\- ]' THEN
    OPEN p_result FOR SELECT NULL AS listbetid, '2' AS status, 'Invalid list number' AS message, NULL AS listrandomid,
      me.bet_coin, me.cash_coin;
    RETURN;
  ELSIF coalesce(v_money, '') !~ '^\d{1,12}$' OR coalesce(v_times, '') !~ '^\d{1,3}$' OR v_money::numeric <= 0
        OR v_times::integer NOT BETWEEN 1 AND 100 THEN
    OPEN p_result FOR SELECT NULL AS listbetid, '3' AS status, 'Invalid money or times' AS message,
      NULL AS listrandomid, me.bet_coin, me.cash_coin;
    RETURN;
  END IF;
  total := v_money::numeric * v_times::integer;
  IF me.bet_coin + me.cash_coin < total THEN
    OPEN p_result FOR SELECT NULL AS listbetid, '4' AS status, 'Not enough coin' AS message, NULL AS listrandomid,
      me.bet_coin, me.cash_coin;
    RETURN;
  END IF;
  -- open the draws still missing, one every 5 minutes after the last one
  SELECT count(*) INTO n FROM random WHERE status = '0' AND date_end > now();
  SELECT greatest(max(date_end), now()::timestamp) INTO t FROM random;
  t := coalesce(t, now()::timestamp);
  WHILE n < v_times::integer LOOP
    INSERT INTO random (date_start, date_end) VALUES (t, t + interval '5 minutes');
    t := t + interval '5 minutes';
    n := n + 1;
  END LOOP;
  WITH d AS (SELECT id FROM random WHERE status = '0' AND date_end > now() ORDER BY date_end LIMIT v_times::integer),
       b AS (INSERT INTO bet (users_id, users, service_id, str, str_sort, bet_money, random_id)
             SELECT me.id, me.users, me.serviceid, array_to_string(nums, ','),
                    (SELECT string_agg(x::text, ',' ORDER BY x) FROM unnest(nums) x), v_money::numeric, d.id
             FROM d RETURNING id, random_id)
  SELECT string_agg(b.id::text, ',' ORDER BY b.id), string_agg(b.random_id::text, ',' ORDER BY b.id) INTO bets, draws FROM b;
  from_bet := least(me.bet_coin, total);
  UPDATE api_pkg.users SET bet_coin = bet_coin - from_bet, cash_coin = cash_coin - (total - from_bet) WHERE id = me.id;
  OPEN p_result FOR
    SELECT bets AS listbetid, '0' AS status, 'Success' AS message, draws AS listrandomid, u.bet_coin, u.cash_coin
    FROM api_pkg.users u WHERE u.id = me.id;
END $$;

-- v_status: bet status ('0' waiting, '1' settled); v_date: day of the bet; v_top: at most that many, newest first;
-- v_isWin '1' = winning bets only, anything else = all
CREATE PROCEDURE lks_bet_get_list(v_users text, v_serviceid text, v_status text, v_date text, v_top text,
  v_iswin text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  PERFORM draw_due();
  OPEN p_result FOR
    SELECT b.id, b.users_id, b.str, b.str_sort, r.str AS randomresult, fmt(b.vsysdate) AS vsysdate, b.type,
           b.bet_money, b.money_win, b.random_id, r.status AS random_status, fmt(r.date_start) AS random_start_date,
           fmt(r.date_end) AS random_end_date, fmt(r.date_sys) AS random_sys_date,
           b.users, b.service_id AS serviceid, p.fullname, p.sex, p.address, p.provinceid, p.cardnumber, p.email,
           p.company, p.description, p.picture, p.sexneed, p.birthday, p.height, p.weight, p.work
    FROM bet b JOIN random r ON r.id = b.random_id
    LEFT JOIN api_pkg.users_profile p ON p.id = b.users_id
    WHERE (nf(v_users) OR b.users = v_users) AND (nf(v_serviceid) OR b.service_id = v_serviceid)
      AND (nf(v_status) OR b.status = v_status)
      AND (day(v_date) IS NULL OR b.vsysdate >= day(v_date) AND b.vsysdate < day(v_date) + 1)
      AND (v_iswin IS DISTINCT FROM '1' OR b.is_win = '1')
    ORDER BY b.id DESC
    LIMIT CASE WHEN nf(v_top) THEN NULL ELSE v_top::bigint END;
END $$;

-- players ranked by the coins they won (then by bets made) on v_date, or over all time; v_top = rows on the one
-- page; isLike = v_users likes that player
CREATE PROCEDURE lks_bet_get_top_users(v_users text, v_serviceid text, v_date text, v_top text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE me bigint; n bigint := CASE WHEN nf(v_top) THEN 1000000000000 ELSE greatest(v_top::bigint, 1) END;
BEGIN
  PERFORM draw_due();
  SELECT id INTO me FROM api_pkg.users WHERE users = v_users AND (nf(v_serviceid) OR serviceid = v_serviceid)
  ORDER BY id LIMIT 1;
  OPEN p_result FOR
    SELECT n AS row_on_page, 1 AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           p.id, p.users, p.serviceid, p.fullname, p.sex, p.address, p.provinceid, p.cardnumber, p.email, p.company,
           p.description, p.picture, p.sexneed, p.birthday, p.height, p.weight, p.work,
           CASE WHEN EXISTS (SELECT 1 FROM api_pkg.users_like l WHERE l.user_send = me AND l.user_receved = p.id
                             AND l.is_like = '1') THEN '1' ELSE '0' END AS islike,
           p.id AS user_id, p.pic_total, p.totallike, p.totalview, p.looking_for, s.total_win, s.total_bet
    FROM (SELECT b.users_id, sum(b.money_win) AS total_win, count(*) AS total_bet FROM bet b
          WHERE (nf(v_serviceid) OR b.service_id = v_serviceid)
            AND (day(v_date) IS NULL OR b.vsysdate >= day(v_date) AND b.vsysdate < day(v_date) + 1)
          GROUP BY b.users_id) s
    JOIN api_pkg.users_profile p ON p.id = s.users_id
    ORDER BY s.total_win DESC, s.total_bet DESC, p.id
    LIMIT n;
END $$;

-- per day of the last v_totalDay days (today included) with settled bets of v_users: winning and losing bets
CREATE PROCEDURE lks_bet_get_total(v_users text, v_serviceid text, v_totalday text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE d integer := CASE WHEN coalesce(v_totalday, '') ~ '^\d+$' THEN v_totalday::integer ELSE 30 END;
BEGIN
  PERFORM draw_due();
  OPEN p_result FOR
    SELECT to_char(b.vsysdate::date, 'DD/MM/YYYY') AS vdate, count(*) FILTER (WHERE b.is_win = '1') AS is_win,
           count(*) FILTER (WHERE b.is_win <> '1') AS is_lost
    FROM bet b
    WHERE b.users = v_users AND (nf(v_serviceid) OR b.service_id = v_serviceid) AND b.status = '1'
      AND b.vsysdate >= current_date - (d - 1)
    GROUP BY b.vsysdate::date
    ORDER BY b.vsysdate::date;
END $$;

CREATE PROCEDURE lks_random_get(v_id text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  PERFORM draw_due();
  OPEN p_result FOR
    SELECT r.id, r.status, r.str, fmt(r.date_start) AS date_start, fmt(r.date_end) AS date_end, fmt(r.date_sys) AS date_sys
    FROM random r WHERE r.id::text = v_id;
END $$;

-- v_date: the day the draw starts; newest first
CREATE PROCEDURE lks_random_get_by_date(v_id text, v_status text, v_date text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  PERFORM draw_due();
  OPEN p_result FOR
    SELECT r.id, r.status, r.str, fmt(r.date_start) AS date_start, fmt(r.date_end) AS date_end, fmt(r.date_sys) AS date_sys
    FROM random r
    WHERE (nf(v_id) OR r.id::text = v_id) AND (nf(v_status) OR r.status = v_status)
      AND (day(v_date) IS NULL OR r.date_start >= day(v_date) AND r.date_start < day(v_date) + 1)
    ORDER BY r.id DESC;
END $$;

-- per day from v_tungay to v_denngay with any activity: bets (count, coins, wins) and the players' coins bought
-- (userApi top-ups, api_pkg.coin_log type '1') and changed to money (type 'MONEY'); 1 coin = 1 money
CREATE PROCEDURE lks_report_total(v_users text, v_serviceid text, v_tungay text, v_denngay text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  PERFORM draw_due();
  OPEN p_result FOR
    SELECT to_char(d.d, 'DD/MM/YYYY') AS ngay, b.total_bet, b.total_bet_win, b.total_bet - b.total_bet_win AS total_bet_not_win,
           b.total_coins, b.total_coins_win, c.coins_buy AS total_money_buy, c.coins_buy AS total_coins_buy,
           c.coins_change AS total_money_change, c.coins_change AS total_coins_change
    FROM generate_series(day(v_tungay), day(v_denngay), interval '1 day') AS d(d)
    CROSS JOIN LATERAL (
      SELECT count(*) AS total_bet, count(*) FILTER (WHERE x.is_win = '1') AS total_bet_win,
             coalesce(sum(x.bet_money), 0) AS total_coins, coalesce(sum(x.money_win), 0) AS total_coins_win
      FROM bet x
      WHERE x.vsysdate >= d.d AND x.vsysdate < d.d + interval '1 day'
        AND (nf(v_users) OR x.users = v_users) AND (nf(v_serviceid) OR x.service_id = v_serviceid)) b
    CROSS JOIN LATERAL (
      SELECT coalesce(sum(l.coin) FILTER (WHERE l.type = '1'), 0) AS coins_buy,
             coalesce(-sum(l.coin) FILTER (WHERE l.type = 'MONEY'), 0) AS coins_change
      FROM api_pkg.coin_log l JOIN api_pkg.users u ON u.id = l.user_id
      WHERE l.vsysdate >= d.d AND l.vsysdate < d.d + interval '1 day'
        AND (nf(v_users) OR u.users = v_users) AND (nf(v_serviceid) OR u.serviceid = v_serviceid)) c
    WHERE b.total_bet > 0 OR c.coins_buy <> 0 OR c.coins_change <> 0
    ORDER BY d.d;
END $$;

-- draws v_id now (no filter = every open draw whose time is over) with the numbers v_str (no filter = random ones)
-- and settles its bets
CREATE PROCEDURE lks_random_draw(v_id text, v_str text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n integer;
BEGIN
  IF nf(v_id) THEN
    n := draw_due();
    OPEN p_result FOR SELECT '0' AS status, n || ' draws drawn' AS message;
  ELSIF draw((SELECT id FROM random WHERE id::text = v_id), CASE WHEN nf(v_str) THEN NULL ELSE v_str END) THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Draw not open or invalid numbers' AS message;
  END IF;
END $$;

-- seed: the rows a job needs to start: the odds, three past draws and the two open ones that follow them
INSERT INTO odds (position, multiplier) VALUES
  (6, 10000), (7, 7500), (8, 5000), (9, 2500), (10, 1000), (11, 500), (12, 300), (13, 200), (14, 150), (15, 100),
  (16, 90), (17, 80), (18, 70), (19, 60), (20, 50), (21, 40), (22, 30), (23, 25), (24, 20), (25, 15), (26, 10),
  (27, 9), (28, 8), (29, 7), (30, 6), (31, 5), (32, 4), (33, 3), (34, 2), (35, 1);
INSERT INTO random (str, status, date_start, date_end, date_sys) VALUES
  ('7,19,33,2,41,12,25,48,5,30,16,38,9,22,44,1,27,35,14,46,3,20,39,11,29,6,42,17,34,8,24,47,13,31,40', '1',
   date_trunc('minute', now()) - interval '15 minutes', date_trunc('minute', now()) - interval '10 minutes',
   date_trunc('minute', now()) - interval '10 minutes'),
  ('21,4,36,15,45,10,28,1,39,23,7,43,18,32,2,26,48,12,37,5,30,14,41,9,25,34,19,46,3,29,11,40,16,44,22', '1',
   date_trunc('minute', now()) - interval '10 minutes', date_trunc('minute', now()) - interval '5 minutes',
   date_trunc('minute', now()) - interval '5 minutes'),
  ('12,30,5,44,18,27,39,2,23,47,9,35,14,41,1,26,33,8,20,45,16,38,4,29,11,42,24,6,36,19,48,13,31,3,21', '1',
   date_trunc('minute', now()) - interval '5 minutes', date_trunc('minute', now()),
   date_trunc('minute', now()));
INSERT INTO random (date_start, date_end) VALUES
  (date_trunc('minute', now()), date_trunc('minute', now()) + interval '5 minutes'),
  (date_trunc('minute', now()) + interval '5 minutes', date_trunc('minute', now()) + interval '10 minutes');
