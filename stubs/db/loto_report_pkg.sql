-- Stand-in for the Oracle package LOTO_REPORT_PKG: its procedures on PostgreSQL (terms and results, tickets and wins of
-- a player, params, SMS commands, PIN-check and partner-token checks).
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- The tables are shared with the other loto packages and live in schema loto (stubs/db/loto.sql); the settlement of
-- winners is LOTO_PKG's (loto_pkg.settle).
DROP SCHEMA IF EXISTS loto_report_pkg CASCADE;
CREATE SCHEMA loto_report_pkg;
SET search_path = loto_report_pkg, public;

-- a 'dd/MM/yyyy' (or 'yyyy-MM-dd') day, time part ignored; NULL when the value is no filter or not a date
CREATE FUNCTION day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}' THEN to_date(substring(v FROM '^\d{1,2}/\d{1,2}/\d{4}'), 'DD/MM/YYYY')
              WHEN v ~ '^\d{4}-\d{1,2}-\d{1,2}' THEN to_date(substring(v FROM '^\d{4}-\d{1,2}-\d{1,2}'), 'YYYY-MM-DD') END $$;
CREATE FUNCTION rows_on_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^\d+$' AND v::bigint > 0 THEN v::bigint ELSE 1000000000 END $$;
CREATE FUNCTION seq_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^\d+$' AND v::bigint > 0 THEN v::bigint ELSE 1 END $$;
-- the label of a param in a language ('0'..'5' = display0..display5, display0 when empty)
CREATE FUNCTION display(v_language text, d0 text, d1 text, d2 text, d3 text, d4 text, d5 text) RETURNS text
LANGUAGE sql IMMUTABLE AS $$
  SELECT coalesce(CASE v_language WHEN '1' THEN d1 WHEN '2' THEN d2 WHEN '3' THEN d3 WHEN '4' THEN d4 WHEN '5' THEN d5 END, d0) $$;
-- queues an SMS to msisdn (nothing when there is no number)
CREATE FUNCTION send_mt(v_msisdn text, v_message text, v_channel text, v_serviceid text) RETURNS void LANGUAGE sql AS $$
  INSERT INTO loto.mt_his (msisdn, message, channel, service_id)
  SELECT v_msisdn, v_message, v_channel, v_serviceid WHERE v_msisdn IS NOT NULL AND v_msisdn <> '-1' AND v_message IS NOT NULL $$;

-- terms and results ---------------------------------------------------------------------------------------------

-- The open term of the game (of the service): its id, dates, status ('1' open) and prize money.
CREATE PROCEDURE getcurentterm(v_serviceid text, v_gameid text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT m.id, m.game_id, fmt(m.date_start) AS date_start, fmt(m.date_end) AS date_end,
           fmt(m.date_random) AS date_random, m.status, m.money_win AS money, m.is_evening
    FROM loto.term m JOIN loto.game g ON g.id = m.game_id
    WHERE m.status = '1' AND (nf(v_gameid) OR m.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
    ORDER BY m.date_start DESC, m.id DESC LIMIT 1;
END $$;

-- Sets the result of term v_randomId by hand: v_result holds the numbers of prize seq 1, 2, ... separated by '-', ','
-- or spaces (e.g. '123-45-67'). The numbers are drawn, sales stop, and the winners are recorded and paid. Refused
-- ('1' no term, '2' term drawn or already paid, '4' bad result).
CREATE PROCEDURE getrerultupdatemanual(v_randomid text, v_result text, v_users text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE m loto.term; nums text[] := regexp_split_to_array(btrim(coalesce(v_result, '')), '[-,; ]+'); n bigint;
BEGIN
  SELECT * INTO m FROM loto.term WHERE id::text = v_randomid;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '1' AS status, 'Term not found' AS message;
    RETURN;
  ELSIF m.status = '3' OR EXISTS (SELECT 1 FROM loto.winner w WHERE w.term_id = m.id) THEN
    OPEN p_result FOR SELECT '2' AS status, 'The term is already drawn' AS message;
    RETURN;
  ELSIF v_result IS NULL OR cardinality(nums) > 7 OR EXISTS (SELECT 1 FROM unnest(nums) x WHERE x !~ '^\d+$') THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid result' AS message;
    RETURN;
  END IF;
  INSERT INTO loto.draw (term_id, seq, number, is_draw, users, draw_date)
  SELECT m.id, u.i, u.x, 1, v_users, now() FROM unnest(nums) WITH ORDINALITY u(x, i)
  ON CONFLICT (term_id, seq) DO UPDATE SET number = EXCLUDED.number, is_draw = 1, users = EXCLUDED.users, draw_date = now();
  UPDATE loto.term SET status = CASE WHEN status = '1' THEN '2' ELSE status END, users_update = v_users, date_update = now()
  WHERE id = m.id;
  n := loto_pkg.settle(m.id, NULL);
  OPEN p_result FOR
    SELECT '0' AS status, 'Success: result ' || coalesce(result, '') || ', ' || n || ' winner(s)' AS message
    FROM loto.term WHERE id = m.id;
END $$;

-- Terms with their results, paged: v_type = term status, dates on the draw time. result = the numbers drawn;
-- vNUMBER = lot 1, vLotto3 = its last 3 digits, vBolet = the last 2 digits of lots 1-3, vMariaj = their pairs,
-- vWin4 = lots 2 and 3 together.
CREATE PROCEDURE getrerultofterm(v_serviceid text, v_gameid text, v_type text, v_order text, v_rowsonpage text,
  v_seqpage text, v_id text, v_language text, v_fromdate text, v_todate text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page, count(*) OVER () AS total_row,
           row_number() OVER (ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -m.id ELSE m.id END) AS seq,
           m.id, m.status, fmt(m.date_start) AS date_start, fmt(m.date_end) AS date_end, fmt(m.date_random) AS date_random,
           m.game_id AS gameid, m.result, m.split, m.is_evening, m.money_win,
           d.l1 AS vnumber, right(d.l1, 3) AS vlotto3,
           nullif(concat_ws('-', right(d.l1, 2), right(d.l2, 2), right(d.l3, 2)), '') AS vbolet,
           right(d.l1, 2) || 'x' || right(d.l2, 2) || ', ' || right(d.l1, 2) || 'x' || right(d.l3, 2) || ', '
             || right(d.l2, 2) || 'x' || right(d.l3, 2) AS vmariaj,
           right(d.l2, 2) || right(d.l3, 2) AS vwin4
    FROM loto.term m JOIN loto.game g ON g.id = m.game_id
    CROSS JOIN LATERAL (
      SELECT max(x.number) FILTER (WHERE x.seq = 1) AS l1, max(x.number) FILTER (WHERE x.seq = 2) AS l2,
             max(x.number) FILTER (WHERE x.seq = 3) AS l3
      FROM loto.draw x WHERE x.term_id = m.id AND x.is_draw = 1) d
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR m.game_id = v_gameid)
      AND (nf(v_type) OR m.status = v_type) AND (nf(v_id) OR m.id::text = v_id)
      AND (day(v_fromdate) IS NULL OR m.date_random >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR m.date_random < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -m.id ELSE m.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- Per prize of term v_betId ('-1': the latest term with a number drawn) of the game: the number drawn for it, its
-- name, label, money and how many winners (of v_users / of ticket code v_ticket when given).
CREATE PROCEDURE gettotalwinnerbybet(v_serviceid text, v_gameid text, v_betid text, v_users text, v_ticket text,
  v_channel text, v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE t bigint;
BEGIN
  SELECT m.id INTO t FROM loto.term m JOIN loto.game g ON g.id = m.game_id
  WHERE CASE WHEN nf(v_betid)
             THEN (nf(v_gameid) OR m.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
                  AND EXISTS (SELECT 1 FROM loto.draw d WHERE d.term_id = m.id AND d.is_draw = 1)
             ELSE m.id::text = v_betid END
  ORDER BY m.date_random DESC, m.id DESC LIMIT 1;
  OPEN p_result FOR
    SELECT d.number AS result, p.name, p.display, CASE WHEN p.rate > 0 THEN p.rate || 'x' ELSE p.money::text END AS svalues,
           count(w.id) AS total, p.code, p.seq, m.id AS term_id
    FROM loto.term m JOIN loto.prize p ON p.game_id = m.game_id
    LEFT JOIN loto.draw d ON d.term_id = m.id AND d.seq = p.seq AND d.is_draw = 1
    LEFT JOIN (loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id)
      ON w.term_id = m.id AND w.prize_id = p.id AND (nf(v_users) OR w.users = v_users) AND (nf(v_ticket) OR k.code = v_ticket)
    WHERE m.id = t
    GROUP BY m.id, p.id, d.number ORDER BY p.seq, p.id;
END $$;

-- tickets and wins of a player ------------------------------------------------------------------------------------

-- The tickets, paged: v_type = ticket status ('0' waiting, '1' won, '2' lost), v_id = ticket id.
CREATE PROCEDURE getticketbyuser(v_serviceid text, v_gameid text, v_users text, v_type text, v_order text,
  v_rowsonpage text, v_seqpage text, v_id text, v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page, count(*) OVER () AS total_row,
           row_number() OVER (ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -k.id ELSE k.id END) AS seq,
           k.status, k.id, k.money, k.code, fmt(k.create_date) AS createdate, k.term_id AS termid,
           b.payment_code AS paymentcode, b.payment_message AS paymentmessage, m.split, b.bill_code, b.channel,
           b.channel_payment, fmt(m.date_start) AS term_startdate, fmt(m.date_end) AS term_endate,
           fmt(m.date_random) AS term_randomfate, m.result AS random_result, m.is_evening, k.money_win, k.game_id,
           k.users
    FROM loto.ticket k JOIN loto.bill b ON b.id = k.bill_id JOIN loto.term m ON m.id = k.term_id
    JOIN loto.game g ON g.id = k.game_id
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR k.game_id = v_gameid)
      AND (nf(v_users) OR k.users = v_users) AND (nf(v_type) OR k.status = v_type) AND (nf(v_id) OR k.id::text = v_id)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -k.id ELSE k.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- The prizes won, paged, with the e-voucher sent for them (money = the e-voucher money, else the prize money);
-- dates on the award time.
CREATE PROCEDURE getticketwinbyusers(v_serviceid text, v_gameid text, v_msisdn text, v_prize_code text, v_order text,
  v_rowsonpage text, v_seqpage text, v_language text, v_fromdate text, v_todate text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); p bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, p AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page, count(*) OVER () AS total_row,
           row_number() OVER (ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -w.id ELSE w.id END) AS seq,
           w.users, k.code AS tiket, fmt(k.create_date) AS ticket_date, k.money AS ticket_money, w.winner_code,
           w.winner_detail, w.term_id AS random_id, fmt(m.date_start) AS date_start, fmt(m.date_end) AS date_end,
           fmt(m.date_random) AS date_random, fmt(e.create_date) AS e_create_date, fmt(e.expire_date) AS e_expire_date,
           e.evoucher, coalesce(e.money, w.winner_money) AS money, w.winner_money, w.status
    FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id JOIN loto.term m ON m.id = w.term_id
    JOIN loto.game g ON g.id = k.game_id LEFT JOIN loto.evoucher_detail e ON e.id = w.evoucher_detail_id
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR k.game_id = v_gameid)
      AND (nf(v_msisdn) OR w.users = v_msisdn) AND (nf(v_prize_code) OR w.winner_code = v_prize_code)
      AND (day(v_fromdate) IS NULL OR w.create_date >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR w.create_date < day(v_todate) + 1)
    ORDER BY CASE WHEN lower(v_order) = 'desc' THEN -w.id ELSE w.id END
    LIMIT n OFFSET (p - 1) * n;
END $$;

-- params ----------------------------------------------------------------------------------------------------------

CREATE PROCEDURE pam_get(v_id text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT p.id, p.code, p.svalues, p.note, p.status, p.code_group, p.display0, p.display1, p.display2, p.display3,
           p.display4, p.display5, p.game_id, p.channel, p.users_created, fmt(p.date_created) AS date_created,
           p.users_update, fmt(p.date_update) AS date_update
    FROM loto.param p WHERE p.is_delete = '0' AND (nf(v_id) OR p.id::text = v_id) ORDER BY p.id;
END $$;

CREATE PROCEDURE pam_insert(v_code text, v_svalues text, v_note text, v_status text, v_code_group text, v_display0 text,
  v_display1 text, v_display2 text, v_display3 text, v_display4 text, v_display5 text, v_game_id text, v_channel text,
  v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF nf(v_code) THEN
    OPEN p_result FOR SELECT '4' AS status, 'Code is required' AS msg;
    RETURN;
  ELSIF EXISTS (SELECT 1 FROM loto.param WHERE code = v_code AND code_group IS NOT DISTINCT FROM v_code_group
                AND game_id IS NOT DISTINCT FROM v_game_id AND channel IS NOT DISTINCT FROM v_channel AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Code already exists' AS msg;
    RETURN;
  END IF;
  INSERT INTO loto.param (code, svalues, note, status, code_group, display0, display1, display2, display3, display4,
    display5, game_id, channel, users_created)
  VALUES (v_code, v_svalues, v_note, v_status, v_code_group, v_display0, v_display1, v_display2, v_display3, v_display4,
    v_display5, v_game_id, v_channel, v_users);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- v_type '1' deletes the row, anything else updates it
CREATE PROCEDURE pam_update(v_id text, v_code text, v_svalues text, v_note text, v_status text, v_code_group text,
  v_display0 text, v_display1 text, v_display2 text, v_display3 text, v_display4 text, v_display5 text, v_game_id text,
  v_channel text, v_users text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM loto.param WHERE id::text = v_id AND is_delete = '0') THEN
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg;
    RETURN;
  END IF;
  IF v_type = '1' THEN
    UPDATE loto.param SET is_delete = '1', users_update = v_users, date_update = now() WHERE id::text = v_id;
  ELSE
    UPDATE loto.param SET code = v_code, svalues = v_svalues, note = v_note, status = v_status, code_group = v_code_group,
      display0 = v_display0, display1 = v_display1, display2 = v_display2, display3 = v_display3, display4 = v_display4,
      display5 = v_display5, game_id = v_game_id, channel = v_channel, users_update = v_users, date_update = now()
    WHERE id::text = v_id;
  END IF;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- The params (of the service, or for every service) by game, group and code; display = the label in v_language.
CREATE PROCEDURE getparams(v_serviceid text, v_gameid text, v_language text, v_groupcode text, v_code text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT p.id, p.code, p.code_group, p.svalues,
           display(v_language, p.display0, p.display1, p.display2, p.display3, p.display4, p.display5) AS display,
           p.game_id, p.channel, p.status
    FROM loto.param p
    WHERE p.is_delete = '0' AND (nf(v_serviceid) OR p.service_id IS NULL OR p.service_id = v_serviceid)
      AND (nf(v_gameid) OR p.game_id = v_gameid) AND (nf(v_groupcode) OR p.code_group = v_groupcode)
      AND (nf(v_code) OR p.code = v_code)
    ORDER BY p.id;
END $$;

-- The bet amounts of the game: its params of group MONEY.
CREATE PROCEDURE getmoney(v_serviceid text, v_gameid text, v_language text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT p.id, p.code, p.svalues AS money,
           display(v_language, p.display0, p.display1, p.display2, p.display3, p.display4, p.display5) AS display, p.game_id
    FROM loto.param p
    WHERE p.is_delete = '0' AND p.code_group = 'MONEY' AND (nf(v_serviceid) OR p.service_id IS NULL OR p.service_id = v_serviceid)
      AND (nf(v_gameid) OR p.game_id = v_gameid)
    ORDER BY p.game_id, CASE WHEN p.svalues ~ '^\d+(\.\d+)?$' THEN p.svalues::numeric END, p.id;
END $$;

-- SMS -------------------------------------------------------------------------------------------------------------

-- An SMS command of v_users, answered (status, msg) and the answer queued to them by SMS:
-- KQ/RESULT [term id] the latest result, VE/TICKET [term id] their tickets of the open term, TRUNG/WIN their last
-- prizes, KY/TERM the open term; anything else gets the help text. status '1' when there is nothing to tell.
CREATE PROCEDURE searchbysms(v_serviceid text, v_gameid text, v_users text, v_type text, v_param text,
  v_language text, v_channel text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE cmd text := upper(coalesce(v_type, '')); st text := '0'; msg text; m record; sv text;
BEGIN
  IF cmd IN ('KQ', 'RESULT') THEN
    SELECT t.*, g.name AS game_name, g.service_id INTO m FROM loto.term t JOIN loto.game g ON g.id = t.game_id
    WHERE t.result IS NOT NULL AND (nf(v_gameid) OR t.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
      AND (v_param !~ '^\d+$' OR v_param IS NULL OR t.id::text = v_param)
    ORDER BY t.date_random DESC, t.id DESC LIMIT 1;
    IF FOUND THEN
      msg := m.game_name || ' draw #' || m.id || ' of ' || fmt(m.date_random) || ': ' || m.result || '.';
    ELSE
      st := '1'; msg := 'No result yet.';
    END IF;
  ELSIF cmd IN ('VE', 'TICKET') THEN
    SELECT t.*, g.name AS game_name, g.service_id INTO m FROM loto.term t JOIN loto.game g ON g.id = t.game_id
    WHERE (nf(v_gameid) OR t.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
      AND CASE WHEN v_param ~ '^\d+$' THEN t.id::text = v_param ELSE t.status = '1' END
    ORDER BY t.date_start DESC, t.id DESC LIMIT 1;
    IF NOT FOUND THEN
      st := '1'; msg := 'No draw is open.';
    ELSE
      SELECT 'Your ' || m.game_name || ' tickets in draw #' || m.id || ': ' || string_agg(k.code, ', ' ORDER BY k.id) || '.'
      INTO msg FROM loto.ticket k WHERE k.term_id = m.id AND k.users = v_users;
      IF msg IS NULL THEN
        st := '1'; msg := 'You have no ticket in draw #' || m.id || '.';
      END IF;
    END IF;
  ELSIF cmd IN ('TRUNG', 'WIN') THEN
    SELECT 'Your prizes: ' || string_agg(x.line, '; ' ORDER BY x.id DESC) || '.' INTO msg
    FROM (SELECT w.id, 'ticket ' || k.code || ' won ' || w.winner_detail || ' (' || w.winner_money || ') in draw #' || w.term_id AS line
          FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id JOIN loto.game g ON g.id = k.game_id
          WHERE w.users = v_users AND (nf(v_gameid) OR k.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
          ORDER BY w.id DESC LIMIT 5) x;
    IF msg IS NULL THEN
      st := '1'; msg := 'You have not won yet.';
    END IF;
  ELSIF cmd IN ('KY', 'TERM') THEN
    SELECT t.*, g.name AS game_name, g.service_id INTO m FROM loto.term t JOIN loto.game g ON g.id = t.game_id
    WHERE t.status = '1' AND (nf(v_gameid) OR t.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
    ORDER BY t.date_start DESC, t.id DESC LIMIT 1;
    IF FOUND THEN
      msg := m.game_name || ' draw #' || m.id || ' is on sale until ' || fmt(m.date_end) || ', drawn on ' || fmt(m.date_random) || '.';
    ELSE
      st := '1'; msg := 'No draw is open.';
    END IF;
  ELSE
    msg := 'Send KQ for the latest result, VE for your tickets, TRUNG for your prizes, KY for the open draw.';
  END IF;
  sv := coalesce(nullif(v_serviceid, '-1'), (SELECT g.service_id FROM loto.game g WHERE g.id = v_gameid));
  PERFORM send_mt(v_users, msg, v_channel, sv);
  OPEN p_result FOR SELECT st AS status, msg;
END $$;

-- Queues to v_user one SMS with the results of the last v_total_row drawn terms of the game (default 1, at most 10).
CREATE PROCEDURE getrerulttopsendsms(v_serviceid text, v_gameid text, v_user text, v_total_row text, v_channel text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE msg text; sv text;
  n integer := least(CASE WHEN v_total_row ~ '^\d{1,4}$' AND v_total_row::integer > 0 THEN v_total_row::integer ELSE 1 END, 10);
BEGIN
  IF nf(v_user) THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid request' AS msg;
    RETURN;
  END IF;
  SELECT string_agg(x.line, '; ' ORDER BY x.d DESC, x.id DESC), min(x.service_id) INTO msg, sv
  FROM (SELECT t.id, t.date_random AS d, g.service_id,
               g.name || ' #' || t.id || ' (' || to_char(t.date_random, 'DD/MM/YYYY') || '): ' || t.result AS line
        FROM loto.term t JOIN loto.game g ON g.id = t.game_id
        WHERE t.result IS NOT NULL AND (nf(v_gameid) OR t.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
        ORDER BY t.date_random DESC, t.id DESC LIMIT n) x;
  IF msg IS NULL THEN
    OPEN p_result FOR SELECT '1' AS status, 'No result yet.' AS msg;
    RETURN;
  END IF;
  PERFORM send_mt(v_user, 'Results: ' || msg || '.', v_channel, sv);
  OPEN p_result FOR SELECT '0' AS status, 'Results: ' || msg || '.' AS msg;
END $$;

-- Sends v_user an SMS: v_type '-1' / KQ / RESULT the last v_total_row results, any other SMS command as searchBySms.
CREATE PROCEDURE getexecutesendsms(v_serviceid text, v_gameid text, v_user text, v_total_row text, v_channel text,
  v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF nf(v_type) OR upper(v_type) IN ('KQ', 'RESULT') THEN
    CALL getrerulttopsendsms(v_serviceid, v_gameid, v_user, v_total_row, v_channel, p_result);
  ELSE
    CALL searchbysms(v_serviceid, v_gameid, v_user, v_type, NULL, '0', v_channel, p_result);
  END IF;
END $$;

-- PIN checks and partner tokens -----------------------------------------------------------------------------------

-- logs one PIN check (v_errCode '0' = right PIN)
CREATE PROCEDURE tokenupcheckpin(v_msisdn text, v_ip text, v_errcode text, v_message text, v_channel text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO loto.check_pin_log (msisdn, ip, err_code, message, channel) VALUES (v_msisdn, v_ip, v_errcode, v_message, v_channel);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message;
END $$;

-- status '1' when the number or the IP failed five PIN checks in the last 15 minutes, else '0'; total = those failures
CREATE PROCEDURE tokencheckspamcheckpin(v_msisdn text, v_ip text, v_channel text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT CASE WHEN count(*) >= 5 THEN '1' ELSE '0' END AS status,
           CASE WHEN count(*) >= 5 THEN 'Too many wrong PIN checks, try again later' ELSE 'Success' END AS message,
           count(*) AS total
    FROM loto.check_pin_log l
    WHERE coalesce(l.err_code, '') <> '0' AND l.created_at > now() - interval '15 minutes'
      AND (l.msisdn = v_msisdn OR l.ip = v_ip) AND (nf(v_channel) OR l.channel = v_channel);
END $$;

-- a partner token: status '0' when it is active for that IP and channel (an empty ip/channel allows any), else '35'
CREATE PROCEDURE tokencheck(v_ip text, v_channel text, v_token text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE u text;
BEGIN
  SELECT t.users INTO u FROM loto.api_token t
  WHERE t.token = v_token AND t.status = '1' AND (t.expire_at IS NULL OR t.expire_at > now())
    AND (t.ip IS NULL OR t.ip = v_ip) AND (t.channel IS NULL OR t.channel = v_channel)
  ORDER BY t.id LIMIT 1;
  IF FOUND THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, u AS users;
  ELSE
    OPEN p_result FOR SELECT '35' AS status, 'Token is invalid or expired' AS message, NULL::text AS users;
  END IF;
END $$;
