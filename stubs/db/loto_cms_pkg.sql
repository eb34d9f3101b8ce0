-- Stand-in for the Oracle package LOTO_CMS_PKG: its procedures on PostgreSQL (CMS reports of the Thai lottery (THAILAN_*),
-- the number games (NF_*) and LKPS (LKPS_*), and the promotion lookup).
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- The loto tables are shared with the other loto packages and live in schema loto (stubs/db/loto.sql).
DROP SCHEMA IF EXISTS loto_cms_pkg CASCADE;
CREATE SCHEMA loto_cms_pkg;
SET search_path = loto_cms_pkg;

-- true when a filter value means "no filter"
CREATE FUNCTION nf(v text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT v IS NULL OR v = '-1' $$;
-- a 'dd/MM/yyyy' (or 'yyyy-MM-dd') day, time part ignored; NULL when the value is no filter or not a date
CREATE FUNCTION day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}' THEN to_date(substring(v FROM '^\d{1,2}/\d{1,2}/\d{4}'), 'DD/MM/YYYY')
              WHEN v ~ '^\d{4}-\d{1,2}-\d{1,2}' THEN to_date(substring(v FROM '^\d{4}-\d{1,2}-\d{1,2}'), 'YYYY-MM-DD') END $$;
CREATE FUNCTION fmt(t timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT to_char(t, 'DD/MM/YYYY HH24:MI:SS') $$;
-- true when time t is inside the day range [v_from, v_to] (either end may be no filter)
CREATE FUNCTION in_days(t timestamp, v_from text, v_to text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$
  SELECT (day(v_from) IS NULL OR t >= day(v_from)) AND (day(v_to) IS NULL OR t < day(v_to) + 1) $$;
-- the partner share of the benefit (param SHARING_RATE), 0 when unset
CREATE FUNCTION share_rate() RETURNS numeric LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT p.svalues::numeric FROM loto.param p
                   WHERE p.code = 'SHARING_RATE' AND p.is_delete = '0' AND p.svalues ~ '^\d+(\.\d+)?$' ORDER BY p.id LIMIT 1), 0) $$;

-- tables: LOTO_CMS_PKG has none of its own yet; the shared loto tables are in stubs/db/loto.sql --------------

-- number games (NF) and LKPS ------------------------------------------------------------------------------------

-- Per purchase day, the tickets of the games of product v_product: players, tickets, stakes, the same for the winners,
-- benefit = stakes - winnings and the partner sharing of it. v_channel is the channel payment.
CREATE PROCEDURE total_by_day(v_product text, v_msisdn text, v_tungay text, v_denngay text, v_gameid text,
  v_lottery text, v_isevening text, v_channel text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT to_char(k.create_date::date, 'DD/MM/YYYY') AS ngay, count(DISTINCT k.users) AS player, count(*) AS ticket,
           sum(k.money) AS money, count(DISTINCT k.users) FILTER (WHERE k.status = '1') AS player_win,
           count(*) FILTER (WHERE k.status = '1') AS ticket_win, sum(k.money_win) AS money_win,
           sum(k.money) - sum(k.money_win) AS benefit,
           round(greatest(sum(k.money) - sum(k.money_win), 0) * share_rate(), 2) AS sharing
    FROM loto.ticket k JOIN loto.bill b ON b.id = k.bill_id JOIN loto.term m ON m.id = k.term_id
    JOIN loto.game g ON g.id = k.game_id
    WHERE g.product = v_product AND (nf(v_msisdn) OR k.users = v_msisdn) AND in_days(k.create_date, v_tungay, v_denngay)
      AND (nf(v_gameid) OR k.game_id = v_gameid) AND (nf(v_lottery) OR g.lottery = v_lottery)
      AND (nf(v_isevening) OR m.is_evening = v_isevening) AND (nf(v_channel) OR b.channel_payment = v_channel)
    GROUP BY k.create_date::date ORDER BY k.create_date::date;
END $$;

-- The tickets of the games of product v_product with their draw; v_iswin '1' winners only, '0' the others;
-- v_unique: only the latest ticket of each player. str = the draw result, vsysdate = the purchase time.
CREATE PROCEDURE search_bet(v_product text, v_msisdn text, v_tungay text, v_denngay text, v_gameid text,
  v_lottery text, v_isevening text, v_channel text, v_iswin text, v_unique boolean, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT * FROM (
      SELECT DISTINCT ON (CASE WHEN v_unique THEN k.users ELSE k.id::text END)
             k.users, g.lottery, g.name AS game, b.channel, k.id AS ticketid, k.code AS ticketcode,
             fmt(k.create_date) AS vsysdate, m.is_evening, fmt(m.date_random) AS date_random, k.money, k.money_win,
             m.result AS str, k.status, k.game_id, m.id AS term_id, b.channel_payment
      FROM loto.ticket k JOIN loto.bill b ON b.id = k.bill_id JOIN loto.term m ON m.id = k.term_id
      JOIN loto.game g ON g.id = k.game_id
      WHERE g.product = v_product AND (nf(v_msisdn) OR k.users = v_msisdn) AND in_days(k.create_date, v_tungay, v_denngay)
        AND (nf(v_gameid) OR k.game_id = v_gameid) AND (nf(v_lottery) OR g.lottery = v_lottery)
        AND (nf(v_isevening) OR m.is_evening = v_isevening) AND (nf(v_channel) OR b.channel_payment = v_channel)
        AND (nf(v_iswin) OR (k.status = '1') = (v_iswin = '1'))
      ORDER BY CASE WHEN v_unique THEN k.users ELSE k.id::text END, k.id DESC) x
    ORDER BY x.ticketid;
END $$;

CREATE PROCEDURE nf_total_by_day(v_msisdn text, v_tungay text, v_denngay text, v_gameid text, v_lottery text,
  v_isevening text, v_channel text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL total_by_day('NF', v_msisdn, v_tungay, v_denngay, v_gameid, v_lottery, v_isevening, v_channel, p_result);
END $$;

CREATE PROCEDURE lkps_total_by_day(v_msisdn text, v_tungay text, v_denngay text, v_channel text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  CALL total_by_day('LKPS', v_msisdn, v_tungay, v_denngay, NULL, NULL, NULL, v_channel, p_result);
END $$;

-- like NF_TOTAL_BY_DAY, the wins split by bolet lot (prizes LOT1, LOT2, LOT3)
CREATE PROCEDURE nf_total_by_prize_bolet(v_msisdn text, v_tungay text, v_denngay text, v_lottery text,
  v_isevening text, v_channel text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT to_char(k.create_date::date, 'DD/MM/YYYY') AS ngay, count(DISTINCT k.users) AS player, count(*) AS ticket,
           sum(k.money) AS money, count(DISTINCT k.users) FILTER (WHERE k.status = '1') AS player_win,
           count(*) FILTER (WHERE k.status = '1') AS ticket_win, sum(k.money_win) AS money_win,
           count(*) FILTER (WHERE w.lot1 > 0) AS ticket_win_lot1, coalesce(sum(w.lot1), 0) AS money_win_lot1,
           count(*) FILTER (WHERE w.lot2 > 0) AS ticket_win_lot2, coalesce(sum(w.lot2), 0) AS money_win_lot2,
           count(*) FILTER (WHERE w.lot3 > 0) AS ticket_win_lot3, coalesce(sum(w.lot3), 0) AS money_win_lot3
    FROM loto.ticket k JOIN loto.bill b ON b.id = k.bill_id JOIN loto.term m ON m.id = k.term_id
    JOIN loto.game g ON g.id = k.game_id
    CROSS JOIN LATERAL (
      SELECT sum(x.winner_money) FILTER (WHERE x.winner_code = 'LOT1') AS lot1,
             sum(x.winner_money) FILTER (WHERE x.winner_code = 'LOT2') AS lot2,
             sum(x.winner_money) FILTER (WHERE x.winner_code = 'LOT3') AS lot3
      FROM loto.winner x WHERE x.ticket_id = k.id) w
    WHERE g.product = 'NF' AND (nf(v_msisdn) OR k.users = v_msisdn) AND in_days(k.create_date, v_tungay, v_denngay)
      AND (nf(v_lottery) OR g.lottery = v_lottery) AND (nf(v_isevening) OR m.is_evening = v_isevening)
      AND (nf(v_channel) OR b.channel_payment = v_channel)
    GROUP BY k.create_date::date ORDER BY k.create_date::date;
END $$;

CREATE PROCEDURE nf_search_detail_bet(v_msisdn text, v_tungay text, v_denngay text, v_gameid text, v_lottery text,
  v_isevening text, v_channel text, v_iswin text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL search_bet('NF', v_msisdn, v_tungay, v_denngay, v_gameid, v_lottery, v_isevening, v_channel, v_iswin, false, p_result);
END $$;

-- one row per player: the player's latest ticket
CREATE PROCEDURE nf_search_detail_bet_uni_msidn(v_msisdn text, v_tungay text, v_denngay text, v_gameid text,
  v_lottery text, v_isevening text, v_channel text, v_iswin text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL search_bet('NF', v_msisdn, v_tungay, v_denngay, v_gameid, v_lottery, v_isevening, v_channel, v_iswin, true, p_result);
END $$;

CREATE PROCEDURE lkps_search_detail_bet(v_msisdn text, v_tungay text, v_denngay text, v_channel text, v_iswin text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  CALL search_bet('LKPS', v_msisdn, v_tungay, v_denngay, NULL, NULL, NULL, v_channel, v_iswin, false, p_result);
END $$;

-- the SMS (MT) sent to a number
CREATE PROCEDURE nf_search_detail_mt(v_msisdn text, v_tungay text, v_denngay text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT t.mt_his_id, t.msisdn, t.message, fmt(t.sent_time) AS sent_time, fmt(t.receive_time) AS receive_time,
           t.status, t.channel
    FROM loto.mt_his t
    WHERE (nf(v_msisdn) OR t.msisdn = v_msisdn) AND in_days(t.sent_time, v_tungay, v_denngay)
    ORDER BY t.mt_his_id;
END $$;

-- per request day, the coin conversions by status (v_channel = channel payment)
CREATE PROCEDURE nf_total_by_day_convet_money(v_tungay text, v_denngay text, v_channel text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT to_char(c.time_request::date, 'DD/MM/YYYY') AS ngay, count(*) AS total, sum(c.money) AS money,
           count(*) FILTER (WHERE c.status = '1') AS totalsucces,
           coalesce(sum(c.money) FILTER (WHERE c.status = '1'), 0) AS moneysuccess,
           count(*) FILTER (WHERE c.status = '2') AS totalrevert,
           coalesce(sum(c.money) FILTER (WHERE c.status = '2'), 0) AS moneyrevert,
           count(*) FILTER (WHERE c.status = '0') AS totalpending,
           coalesce(sum(c.money) FILTER (WHERE c.status = '0'), 0) AS moneypending
    FROM loto.convert_money c
    WHERE in_days(c.time_request, v_tungay, v_denngay) AND (nf(v_channel) OR c.channel_payment = v_channel)
    GROUP BY c.time_request::date ORDER BY c.time_request::date;
END $$;

-- Thai lottery (THAILAN) ------------------------------------------------------------------------------------------

-- per purchase day: players, purchases, tickets, money paid, winning tickets, winnings, profit; v_channel = buy
-- channel, v_pack = number of tickets in the purchase
CREATE PROCEDURE thailan_total_revenue(v_tungay text, v_denngay text, v_channel text, v_pack text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    WITH b AS (
      SELECT b.* FROM loto.bill b JOIN loto.game g ON g.id = b.game_id
      WHERE g.product = 'THAILAN' AND in_days(b.create_date, v_tungay, v_denngay)
        AND (nf(v_channel) OR b.channel = v_channel) AND (nf(v_pack) OR b.total_ticket::text = v_pack)),
    s AS (SELECT b.create_date::date AS d, count(DISTINCT b.users) AS total_users, count(*) AS total_tran,
                 sum(b.money) AS total_money FROM b GROUP BY 1),
    t AS (SELECT b.create_date::date AS d, count(*) AS total_ticket, count(*) FILTER (WHERE k.status = '1') AS total_win,
                 sum(k.money_win) AS money_win FROM b JOIN loto.ticket k ON k.bill_id = b.id GROUP BY 1)
    SELECT row_number() OVER (ORDER BY s.d) AS stt, to_char(s.d, 'DD/MM/YYYY') AS ngay, s.total_users, s.total_tran,
           t.total_ticket, s.total_money, t.total_win, t.money_win, s.total_money - t.money_win AS profit
    FROM s JOIN t ON t.d = s.d ORDER BY s.d;
END $$;

-- one row per prize won (dates on the award time); v_prize = the prize money
CREATE PROCEDURE thailan_detail_prize(v_tungay text, v_denngay text, v_msisdn text, v_channel text, v_prize text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY w.id) AS stt, w.users AS msisdn, k.code AS ticket, b.total_ticket AS pack,
           b.id AS pack_id, fmt(k.create_date) AS time_buy, b.channel, m.id AS term_id,
           fmt(m.date_start) AS time_term_start, fmt(m.date_end) AS time_term_end, fmt(m.date_random) AS time_term_random,
           w.winner_code, w.winner_detail, w.winner_money, w.result, fmt(w.time_send_evoucher) AS time_send_evoucher,
           w.status, e.evoucher, fmt(e.expire_date) AS e_expire_date, w.mt_winner
    FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id JOIN loto.bill b ON b.id = k.bill_id
    JOIN loto.term m ON m.id = w.term_id JOIN loto.game g ON g.id = k.game_id
    LEFT JOIN loto.evoucher_detail e ON e.id = w.evoucher_detail_id
    WHERE g.product = 'THAILAN' AND in_days(w.create_date, v_tungay, v_denngay) AND (nf(v_msisdn) OR w.users = v_msisdn)
      AND (nf(v_channel) OR b.channel = v_channel)
      AND (nf(v_prize) OR (v_prize ~ '^\d+(\.\d+)?$' AND w.winner_money = v_prize::numeric))
    ORDER BY w.id;
END $$;

-- the prizes won (dates on the award time), by prize: tickets, players, money
CREATE PROCEDURE thailan_total_prize(v_tungay text, v_denngay text, v_channel text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY min(p.seq), w.winner_detail) AS stt, w.winner_detail,
           count(DISTINCT w.ticket_id) AS total_ticket, count(DISTINCT w.users) AS total_player,
           sum(w.winner_money) AS total_money
    FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id JOIN loto.bill b ON b.id = k.bill_id
    JOIN loto.game g ON g.id = k.game_id LEFT JOIN loto.prize p ON p.id = w.prize_id
    WHERE g.product = 'THAILAN' AND in_days(w.create_date, v_tungay, v_denngay) AND (nf(v_channel) OR b.channel = v_channel)
    GROUP BY w.winner_detail ORDER BY min(p.seq), w.winner_detail;
END $$;

-- one row per ticket bought (dates on the purchase time)
CREATE PROCEDURE thailan_detail_ticket(v_tungay text, v_denngay text, v_msisdn text, v_channel text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY k.id) AS stt, k.users, fmt(k.create_date) AS time_buy, k.code AS ticket,
           b.total_ticket AS pack, b.id AS pack_id, b.money AS pack_money, m.id AS random_id,
           fmt(m.date_start) AS time_term_start, fmt(m.date_end) AS time_term_end, fmt(m.date_random) AS time_term_random,
           k.mt_ticket, b.channel
    FROM loto.ticket k JOIN loto.bill b ON b.id = k.bill_id JOIN loto.term m ON m.id = k.term_id
    JOIN loto.game g ON g.id = k.game_id
    WHERE g.product = 'THAILAN' AND in_days(k.create_date, v_tungay, v_denngay) AND (nf(v_msisdn) OR k.users = v_msisdn)
      AND (nf(v_channel) OR b.channel = v_channel)
    ORDER BY k.id;
END $$;

-- the e-vouchers (dates on their creation); update_date = the time it was sent
CREATE PROCEDURE thailan_detail_evoucher(v_tungay text, v_denngay text, v_msisdn text, v_evoucher text, v_status text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY e.id) AS stt, e.msisdn, e.evoucher, e.money, e.status,
           fmt(e.expire_date) AS e_expire_date, fmt(e.create_date) AS create_date, fmt(e.update_date) AS update_date,
           e.serial, e.evoucher_id
    FROM loto.evoucher_detail e
    WHERE in_days(e.create_date, v_tungay, v_denngay) AND (nf(v_msisdn) OR e.msisdn = v_msisdn)
      AND (nf(v_evoucher) OR e.evoucher = v_evoucher) AND (nf(v_status) OR e.status = v_status)
    ORDER BY e.id;
END $$;

-- the e-vouchers by money: sl = how many
CREATE PROCEDURE thailan_total_evoucher(v_tungay text, v_denngay text, v_status text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY e.money) AS stt, e.money, count(*) AS sl
    FROM loto.evoucher_detail e
    WHERE in_days(e.create_date, v_tungay, v_denngay) AND (nf(v_status) OR e.status = v_status)
    GROUP BY e.money ORDER BY e.money;
END $$;

-- promotions ----------------------------------------------------------------------------------------------------

-- The promotion of code v_code for v_msisdn (its own code first, else a code for anyone): STATUS '2' used,
-- '1' usable, '0' inactive or expired. No row: no such code.
CREATE PROCEDURE pro_get_promotionbycode(v_code text, v_msisdn text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT p.id, trunc(p.money)::bigint AS money,
           CASE WHEN p.used_at IS NOT NULL THEN '2'
                WHEN p.status = '1' AND (p.expire_date IS NULL OR p.expire_date > now()) THEN '1' ELSE '0' END AS status,
           p.code, fmt(p.expire_date) AS expire_date
    FROM loto.promotion p
    WHERE p.code = v_code AND (p.msisdn IS NULL OR p.msisdn = v_msisdn)
    ORDER BY p.msisdn IS NULL, p.id LIMIT 1;
END $$;
