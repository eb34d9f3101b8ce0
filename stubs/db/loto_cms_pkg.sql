-- Stand-in for the Oracle package LOTO_CMS_PKG: its procedures on PostgreSQL (CMS reports of the Thai lottery (THAILAN_*),
-- the number games (NF_*) and LKPS (LKPS_*), the promotion lookup, and the procedures of the luckyGameCms controller:
-- terms and results set by hand, revenue/payout/traffic reports, ticket lookup, subscriber locks and blacklist, payout
-- export batches, params, and the operator balance API (OPR_*)).
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- The loto tables are shared with the other loto packages and live in schema loto (stubs/db/loto.sql); the settlement of
-- winners is LOTO_PKG's (loto_pkg.settle). The CMS's own records (locks, result log, export batches) are tables here.
DROP SCHEMA IF EXISTS loto_cms_pkg CASCADE;
CREATE SCHEMA loto_cms_pkg;
SET search_path = loto_cms_pkg, public;

-- a 'dd/MM/yyyy' (or 'yyyy-MM-dd') day, time part ignored; NULL when the value is no filter or not a date
CREATE FUNCTION day(v text) RETURNS date LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}' THEN to_date(substring(v FROM '^\d{1,2}/\d{1,2}/\d{4}'), 'DD/MM/YYYY')
              WHEN v ~ '^\d{4}-\d{1,2}-\d{1,2}' THEN to_date(substring(v FROM '^\d{4}-\d{1,2}-\d{1,2}'), 'YYYY-MM-DD') END $$;
-- true when time t is inside the day range [v_from, v_to] (either end may be no filter)
CREATE FUNCTION in_days(t timestamp, v_from text, v_to text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$
  SELECT (day(v_from) IS NULL OR t >= day(v_from)) AND (day(v_to) IS NULL OR t < day(v_to) + 1) $$;
-- the partner share of the benefit (param SHARING_RATE), 0 when unset
CREATE FUNCTION share_rate() RETURNS numeric LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT p.svalues::numeric FROM loto.param p
                   WHERE p.code = 'SHARING_RATE' AND p.is_delete = '0' AND p.svalues ~ '^\d+(\.\d+)?$' ORDER BY p.id LIMIT 1), 0) $$;

-- paging: the rows of a page (all when not a positive number) and the page number (1 when not one)
CREATE FUNCTION rows_on_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^\d{1,12}$' AND v::bigint > 0 THEN v::bigint ELSE 1000000000 END $$;
CREATE FUNCTION seq_page(v text) RETURNS bigint LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN v ~ '^\d{1,12}$' AND v::bigint > 0 THEN v::bigint ELSE 1 END $$;
-- a tax rate in percent (param v_code of group TAX: VAT on ticket sales, PIT on prizes), 0 when unset
CREATE FUNCTION tax_rate(v_code text) RETURNS numeric LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT p.svalues::numeric FROM loto.param p
                   WHERE p.code_group = 'TAX' AND p.code = v_code AND p.is_delete = '0' AND p.svalues ~ '^\d+(\.\d+)?$'
                   ORDER BY p.id LIMIT 1), 0) $$;

-- tables: the CMS's own records; the shared loto tables are in stubs/db/loto.sql ----------------------------------

-- the numbers the CMS has locked or unlocked, one row a number: a blacklist import (blackInsertData) and a lock one by
-- one (cmsLockByMsisdn) write the same row; islock '1' locked, '0' unlocked; sub_id = the subscriber id given with a lock
CREATE TABLE blacklist (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text UNIQUE, sub_id text, users text, islock text DEFAULT '1',
  note text, lock_date timestamp, create_date timestamp DEFAULT now(), vsysdate timestamp DEFAULT now());
-- the log of the results set by hand (lkpwResultUpdate): str = the term's result after it, status = the term's status
CREATE TABLE result_his (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, random_id bigint, vsysdate timestamp DEFAULT now(), str text,
  users text, status text, action text, note text);
-- a payout export batch: the winners of game_id awarded from from_date to to_date (days), reconciled with the rows of
-- the paid file imported into it; status '0' open, '1' accepted (its imported winners are paid), '2' rejected
CREATE TABLE export (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, name text, game_id text, from_date date, to_date date,
  status text DEFAULT '0', created_users text, created_date timestamp DEFAULT now(), accept_users text,
  accept_date timestamp);
CREATE TABLE export_data (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, export_id bigint, winner_id text, msisdn text, money numeric,
  random_id text, bet_id text, winner_code text, vsysdate timestamp DEFAULT now());
-- action CREATE, ACCEPT or REJECT
CREATE TABLE export_his (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, export_id bigint, users text, vsysdate timestamp DEFAULT now(),
  action text, status text, note text);

-- every prize won, as the CMS shows it: is_pay_online '1' when the system paid it (coins credited or e-voucher sent),
-- is_pay '1' when it is in the paid file of an accepted export batch
CREATE FUNCTION winners() RETURNS TABLE (winner_id bigint, msisdn text, create_date timestamp, game_id text,
  random_id bigint, bet_id bigint, is_pay_online text, is_pay text, winner_code text, winner_name text, money numeric)
LANGUAGE sql STABLE AS $$
  SELECT w.id, w.users, w.create_date, k.game_id, w.term_id, w.ticket_id, w.status,
         CASE WHEN EXISTS (SELECT 1 FROM export_data d JOIN export e ON e.id = d.export_id
                           WHERE e.status = '1' AND d.winner_id = w.id::text) THEN '1' ELSE '0' END,
         w.winner_code, coalesce(p.name, w.winner_detail), w.winner_money
  FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id LEFT JOIN loto.prize p ON p.id = w.prize_id $$;
-- the rows of export batch v_export: kind 'S' the system's winners of the batch's game awarded in its days, kind 'I'
-- the rows imported from the paid file; matched = the other kind has a row of the same winner id; ord = the order of
-- the rows of a kind (the winners' order, the file's order)
CREATE FUNCTION export_rows(v_export bigint) RETURNS TABLE (kind text, matched boolean, ord bigint, winner_id text,
  msisdn text, vsysdate timestamp, game_id text, random_id text, bet_id text, is_pay_online text, is_pay text,
  winner_code text, winner_name text, money numeric) LANGUAGE sql STABLE AS $$
  WITH x AS (SELECT * FROM export WHERE id = v_export),
  s AS (SELECT w.* FROM winners() w, x
        WHERE w.game_id = x.game_id AND w.create_date >= x.from_date AND w.create_date < x.to_date + 1),
  i AS (SELECT d.* FROM export_data d WHERE d.export_id = v_export)
  SELECT 'S', EXISTS (SELECT 1 FROM i WHERE i.winner_id = s.winner_id::text), s.winner_id, s.winner_id::text, s.msisdn,
         s.create_date, s.game_id, s.random_id::text, s.bet_id::text, s.is_pay_online, s.is_pay, s.winner_code,
         s.winner_name, s.money
  FROM s
  UNION ALL
  SELECT 'I', EXISTS (SELECT 1 FROM s WHERE s.winner_id::text = i.winner_id), i.id, i.winner_id, i.msisdn, i.vsysdate,
         x.game_id, i.random_id, i.bet_id, (SELECT s.is_pay_online FROM s WHERE s.winner_id::text = i.winner_id),
         CASE WHEN x.status = '1' THEN '1' ELSE '0' END, i.winner_code,
         (SELECT p.name FROM loto.prize p WHERE p.game_id = x.game_id AND p.code = i.winner_code ORDER BY p.id LIMIT 1),
         i.money
  FROM i, x $$;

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

-- terms and results set by hand (luckyGameCms) ---------------------------------------------------------------------

-- Terms, newest first, paged: by game, service, status, id and start day. STR = the result, SPLT = the number of
-- winning tickets, countDown = seconds until the draw (0 once drawn). users, channel and language are the caller's.
CREATE PROCEDURE get_list_term(v_users text, v_gameid text, v_serviceid text, v_channel text, v_language text,
  v_fromdate text, v_todate text, v_status text, v_rowsonpage text, v_seqpage text, v_id text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY m.date_start DESC, m.id DESC) AS seq, m.id, fmt(m.date_start) AS date_start,
           fmt(m.date_end) AS date_end, fmt(m.date_random) AS date_random, m.status, m.game_id AS gameid,
           m.result AS str, m.split AS splt,
           CASE WHEN m.status = '3' THEN 0
                ELSE greatest(0, ceil(extract(epoch FROM m.date_random - localtimestamp)))::bigint END AS countdown
    FROM loto.term m JOIN loto.game g ON g.id = m.game_id
    WHERE (nf(v_gameid) OR m.game_id = v_gameid) AND (nf(v_serviceid) OR g.service_id = v_serviceid)
      AND (nf(v_status) OR m.status = v_status) AND (nf(v_id) OR m.id::text = v_id)
      AND in_days(m.date_start, v_fromdate, v_todate)
    ORDER BY m.date_start DESC, m.id DESC
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- Sets the result of term v_randomId by hand: v_result holds the numbers of prize seq 1, 2, ... separated by '-', ','
-- or spaces (e.g. '12-34'). The numbers are drawn, sales stop, the winners are recorded and paid (loto_pkg.settle:
-- once every prize is drawn the term is drawn and the game's next term opens), and the change is logged with the
-- request's action (v_status) and note. Refused: '1' no term, '2' term drawn or with winners already, '4' bad result.
CREATE PROCEDURE lkpw_result_update(v_randomid text, v_users text, v_result text, v_status text, v_note text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE m loto.term; nums text[] := regexp_split_to_array(btrim(coalesce(v_result, '')), '[-,; ]+');
BEGIN
  SELECT * INTO m FROM loto.term WHERE id::text = v_randomid;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '1' AS status, 'Term not found' AS msg;
    RETURN;
  ELSIF m.status = '3' OR EXISTS (SELECT 1 FROM loto.winner w WHERE w.term_id = m.id) THEN
    OPEN p_result FOR SELECT '2' AS status, 'The term is already drawn' AS msg;
    RETURN;
  ELSIF nf(v_result) OR EXISTS (SELECT 1 FROM unnest(nums) x WHERE x !~ '^\d+$')
        OR cardinality(nums) > (SELECT count(DISTINCT p.seq) FROM loto.prize p WHERE p.game_id = m.game_id) THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid result' AS msg;
    RETURN;
  END IF;
  INSERT INTO loto.draw (term_id, seq, number, is_draw, users, draw_date)
  SELECT m.id, u.i, u.x, 1, v_users, now() FROM unnest(nums) WITH ORDINALITY u(x, i)
  ON CONFLICT (term_id, seq) DO UPDATE SET number = EXCLUDED.number, is_draw = 1, users = EXCLUDED.users, draw_date = now();
  UPDATE loto.term SET status = CASE WHEN status = '1' THEN '2' ELSE status END, users_update = v_users, date_update = now()
  WHERE id = m.id;
  PERFORM loto_pkg.settle(m.id, NULL);
  INSERT INTO result_his (random_id, str, users, status, action, note)
  SELECT t.id, t.result, v_users, t.status, v_status, v_note FROM loto.term t WHERE t.id = m.id;
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- the log of the results set by hand, newest first
CREATE PROCEDURE lkpw_result_get_his(v_randomid text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT h.id, h.random_id, fmt(h.vsysdate) AS vsysdate, h.str, h.users, h.status, h.action, h.note
    FROM result_his h
    WHERE (nf(v_randomid) OR h.random_id::text = v_randomid) AND (nf(v_users) OR h.users = v_users)
    ORDER BY h.id DESC;
END $$;

-- revenue and payout reports (luckyGameCms) ------------------------------------------------------------------------
-- v_channel is the caller's own channel (the C# checks the token against it), not a filter. Dates are purchase days
-- (revenue) or award days (payouts). The ticket price includes VAT (param VAT); prizes are paid less PIT (param PIT).

-- per game: tickets sold, money with VAT (tienSauThue), without it (tienTruocThue), the VAT rate and amount
CREATE PROCEDURE baocao_doanhthu_tonghop(v_channel text, v_serviceid text, v_gameid text, v_fromdate text,
  v_todate text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE vat numeric := tax_rate('VAT');
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY g.id) AS seq, g.name AS tengiai, count(*) AS tongbet,
           sum(k.money) AS tiensauthue, trim_scale(round(sum(k.money) * 100 / (100 + vat), 2)) AS tientruocthue,
           vat AS thue, trim_scale(sum(k.money) - round(sum(k.money) * 100 / (100 + vat), 2)) AS tienthue
    FROM loto.ticket k JOIN loto.game g ON g.id = k.game_id
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR k.game_id = v_gameid)
      AND in_days(k.create_date, v_fromdate, v_todate)
    GROUP BY g.id, g.name ORDER BY g.id;
END $$;

-- one row per ticket: its bill, the player (NAME = the player's app profile name), one ticket at its price
CREATE PROCEDURE baocao_doanhthu_chitiet(v_channel text, v_serviceid text, v_gameid text, v_fromdate text,
  v_todate text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE vat numeric := tax_rate('VAT');
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY k.id) AS seq, g.name AS tengiai, b.bill_code, k.id, fmt(k.create_date) AS vsysdate,
           u.fullname AS name, k.users, 1 AS soluong, k.money AS dongia, k.money AS tien_sau_thue,
           trim_scale(round(k.money * 100 / (100 + vat), 2)) AS tien_truoc_thue, vat AS thue,
           trim_scale(k.money - round(k.money * 100 / (100 + vat), 2)) AS tien_thue
    FROM loto.ticket k JOIN loto.game g ON g.id = k.game_id LEFT JOIN loto.bill b ON b.id = k.bill_id
    LEFT JOIN LATERAL (SELECT x.fullname FROM api_pkg.users x WHERE x.users = k.users ORDER BY x.id LIMIT 1) u ON true
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR k.game_id = v_gameid)
      AND in_days(k.create_date, v_fromdate, v_todate)
    ORDER BY k.id;
END $$;

-- per game: prizes won, their money before PIT (tienTruocThue), the PIT rate and amount, the money paid (tienSauThue)
CREATE PROCEDURE baocao_trathuong_tonghop(v_channel text, v_serviceid text, v_gameid text, v_fromdate text,
  v_todate text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE pit numeric := tax_rate('PIT');
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY g.id) AS seq, g.name AS tengiai, count(*) AS tongbet,
           trim_scale(sum(w.winner_money) - round(sum(w.winner_money) * pit / 100, 2)) AS tiensauthue,
           sum(w.winner_money) AS tientruocthue, pit AS thue, trim_scale(round(sum(w.winner_money) * pit / 100, 2)) AS tienthue
    FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id JOIN loto.game g ON g.id = k.game_id
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR k.game_id = v_gameid)
      AND in_days(w.create_date, v_fromdate, v_todate)
    GROUP BY g.id, g.name ORDER BY g.id;
END $$;

-- one row per prize won (tenGiai = the prize, ID = the winner id), with the bill and the player of its ticket
CREATE PROCEDURE baocao_trathuong_chitiet(v_channel text, v_serviceid text, v_gameid text, v_fromdate text,
  v_todate text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE pit numeric := tax_rate('PIT');
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY w.id) AS seq, w.winner_detail AS tengiai, b.bill_code, w.id,
           fmt(w.create_date) AS vsysdate, u.fullname AS name, w.users, 1 AS soluong, w.winner_money AS dongia,
           trim_scale(w.winner_money - round(w.winner_money * pit / 100, 2)) AS tien_sau_thue,
           w.winner_money AS tien_truoc_thue, pit AS thue, trim_scale(round(w.winner_money * pit / 100, 2)) AS tien_thue
    FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id JOIN loto.game g ON g.id = k.game_id
    LEFT JOIN loto.bill b ON b.id = k.bill_id
    LEFT JOIN LATERAL (SELECT x.fullname FROM api_pkg.users x WHERE x.users = w.users ORDER BY x.id LIMIT 1) u ON true
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR k.game_id = v_gameid)
      AND in_days(w.create_date, v_fromdate, v_todate)
    ORDER BY w.id;
END $$;

-- per term on sale in the days (newest first): its result, status, ticket money, winnings and their rate (%)
CREATE PROCEDURE baocao_tonghop_kyquay(v_channel text, v_serviceid text, v_gameid text, v_fromdate text,
  v_todate text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT m.id, fmt(m.date_start) AS date_start, fmt(m.date_end) AS date_end, m.result, m.status,
           coalesce(t.money, 0) AS money, coalesce(t.money_win, 0) AS money_win,
           CASE WHEN t.money > 0 THEN trim_scale(round(t.money_win * 100 / t.money, 2)) ELSE 0 END AS rate
    FROM loto.term m JOIN loto.game g ON g.id = m.game_id
    LEFT JOIN LATERAL (SELECT sum(k.money) AS money, sum(k.money_win) AS money_win FROM loto.ticket k
                       WHERE k.term_id = m.id) t ON true
    WHERE (nf(v_serviceid) OR g.service_id = v_serviceid) AND (nf(v_gameid) OR m.game_id = v_gameid)
      AND (day(v_fromdate) IS NULL OR m.date_end >= day(v_fromdate))
      AND (day(v_todate) IS NULL OR m.date_start < day(v_todate) + 1)
    ORDER BY m.id DESC;
END $$;

-- traffic (luckyGameCms) -------------------------------------------------------------------------------------------

-- per purchase day and game, paged: players, tickets, money, winning tickets, winnings, tyle = winnings / money (%)
CREATE PROCEDURE report_get_total_by_day(v_gameid text, v_fromdate text, v_todate text, v_rowsonpage text,
  v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           to_char(d.d, 'DD/MM/YYYY') AS ngay, d.game_id AS gameid, d.unique_users, d.ticket, d.money_buy, d.ticket_win,
           d.money_win, CASE WHEN d.money_buy > 0 THEN trim_scale(round(d.money_win * 100 / d.money_buy, 2)) ELSE 0 END AS tyle
    FROM (SELECT k.create_date::date AS d, k.game_id, count(DISTINCT k.users) AS unique_users, count(*) AS ticket,
                 sum(k.money) AS money_buy, count(*) FILTER (WHERE k.status = '1') AS ticket_win,
                 sum(k.money_win) AS money_win
          FROM loto.ticket k
          WHERE (nf(v_gameid) OR k.game_id = v_gameid) AND in_days(k.create_date, v_fromdate, v_todate)
          GROUP BY k.create_date::date, k.game_id) d
    ORDER BY d.d, d.game_id
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- the same over the whole range: always one row
CREATE PROCEDURE report_get_trafic_total(v_gameid text, v_tungay text, v_denngay text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT count(DISTINCT k.users) AS unique_users, count(*) AS ticket, coalesce(sum(k.money), 0) AS money_buy,
           count(*) FILTER (WHERE k.status = '1') AS ticket_win, coalesce(sum(k.money_win), 0) AS money_win
    FROM loto.ticket k
    WHERE (nf(v_gameid) OR k.game_id = v_gameid) AND in_days(k.create_date, v_tungay, v_denngay);
END $$;

-- The top v_total_row players (default 1000) by the money of their tickets (v_type '1') or by their winnings ('2',
-- winners only), paged, with the profile of their app account (api_pkg.users) and the sub id of a CMS lock.
CREATE PROCEDURE report_get_top(v_gameid text, v_tungay text, v_denngay text, v_type text, v_total_row text,
  v_rowsonpage text, v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
  top bigint := CASE WHEN v_total_row ~ '^\d{1,9}$' AND v_total_row::bigint > 0 THEN v_total_row::bigint ELSE 1000 END;
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page, r.seq, r.money,
           u.id, u.isactive AS actstatus, u.address, to_char(u.birthday, 'DD/MM/YYYY') AS birthdate, NULL::text AS district,
           u.sex AS gender, u.card_number AS idno, NULL::text AS idtype, NULL::text AS imagename1,
           NULL::text AS imagename2, NULL::text AS imagename3, u.picture AS imagepath, r.users, u.language,
           NULL::text AS precinct, u.province_id AS province, b.sub_id AS subid, u.fullname AS subname,
           u.isactive AS is_confirm, fmt(u.dateregist) AS vsysdate, fmt(b.vsysdate) AS last_update
    FROM (SELECT s.users, s.money, row_number() OVER (ORDER BY s.money DESC, s.users) AS seq
          FROM (SELECT k.users, CASE WHEN v_type = '2' THEN sum(k.money_win) ELSE sum(k.money) END AS money
                FROM loto.ticket k
                WHERE (nf(v_gameid) OR k.game_id = v_gameid) AND in_days(k.create_date, v_tungay, v_denngay)
                GROUP BY k.users
                HAVING v_type IS DISTINCT FROM '2' OR sum(k.money_win) > 0) s
          ORDER BY s.money DESC, s.users LIMIT top) r
    LEFT JOIN LATERAL (SELECT x.* FROM api_pkg.users x WHERE x.users = r.users ORDER BY x.id LIMIT 1) u ON true
    LEFT JOIN blacklist b ON b.msisdn = r.users
    ORDER BY r.seq
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- ticket lookup (luckyGameCms) -------------------------------------------------------------------------------------

-- the tickets bought (STR = the ticket's number, RANDOM_ID = its term, NOTE = its state), newest first, paged
CREATE PROCEDURE report_ticket_get_info(v_gameid text, v_msisdn text, v_tungay text, v_denngay text,
  v_rowsonpage text, v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY k.id DESC) AS seq, k.id, b.bill_code, x.sub_id AS subid, k.users,
           fmt(k.create_date) AS vsysdate, k.money, k.game_id AS gameid, k.code AS str,
           CASE k.status WHEN '1' THEN 'Won ' || trim_scale(k.money_win) WHEN '2' THEN 'Lost' ELSE 'Waiting for the draw' END
             AS note, k.term_id AS random_id
    FROM loto.ticket k LEFT JOIN loto.bill b ON b.id = k.bill_id LEFT JOIN blacklist x ON x.msisdn = k.users
    WHERE (nf(v_gameid) OR k.game_id = v_gameid) AND (nf(v_msisdn) OR k.users = v_msisdn)
      AND in_days(k.create_date, v_tungay, v_denngay)
    ORDER BY k.id DESC
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- the prizes won (BET_ID = the ticket), newest first, paged; v_subId = the sub id of a CMS lock of the number
CREATE PROCEDURE report_ticket_get_win(v_gameid text, v_msisdn text, v_subid text, v_tungay text, v_denngay text,
  v_rowsonpage text, v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY w.winner_id DESC) AS seq, w.winner_id, fmt(w.create_date) AS vsysdate, w.msisdn,
           w.game_id, w.random_id, w.bet_id, w.is_pay_online, w.is_pay, w.winner_code, w.winner_name
    FROM winners() w LEFT JOIN blacklist x ON x.msisdn = w.msisdn
    WHERE (nf(v_gameid) OR w.game_id = v_gameid) AND (nf(v_msisdn) OR w.msisdn = v_msisdn)
      AND (nf(v_subid) OR x.sub_id = v_subid) AND in_days(w.create_date, v_tungay, v_denngay)
    ORDER BY w.winner_id DESC
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- subscriber locks and blacklist (luckyGameCms) ------------------------------------------------------------------

-- The lock state of the numbers matching sub id / msisdn: the numbers the CMS locked or unlocked and the players.
-- status '1' locked ('Locked'), '0' not; lastLogin = the number's last ticket, createDate = when it was first seen.
CREATE PROCEDURE report_lock_stats_get(v_subid text, v_msisdn text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT b.sub_id, CASE WHEN b.islock = '1' THEN 'Locked' ELSE 'Active' END AS msg, s.msisdn,
           fmt(a.last_time) AS lastlogin, fmt(least(b.create_date, a.first_time)) AS createdate, b.note,
           coalesce(b.islock, '0') AS status, fmt(b.lock_date) AS lockdate
    FROM (SELECT x.msisdn FROM blacklist x WHERE (nf(v_subid) OR x.sub_id = v_subid) AND (nf(v_msisdn) OR x.msisdn = v_msisdn)
          UNION
          SELECT k.users FROM loto.ticket k WHERE nf(v_subid) AND (nf(v_msisdn) OR k.users = v_msisdn)) s
    LEFT JOIN blacklist b ON b.msisdn = s.msisdn
    LEFT JOIN LATERAL (SELECT min(k.create_date) AS first_time, max(k.create_date) AS last_time FROM loto.ticket k
                       WHERE k.users = s.msisdn) a ON true
    ORDER BY s.msisdn;
END $$;

-- Locks (v_isLock '1') or unlocks ('0') a number, with the sub id, note and CMS user. A row '0' when done; no row
-- (the API answers -1) without a number or a lock flag.
CREATE PROCEDURE report_lock_by_msisdn(v_subid text, v_msisdn text, v_users text, v_islock text, v_note text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  IF nf(v_msisdn) OR coalesce(v_islock, '') NOT IN ('0', '1') THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid request' AS msg WHERE false;
    RETURN;
  END IF;
  INSERT INTO blacklist (msisdn, sub_id, users, islock, note, lock_date)
  VALUES (v_msisdn, nullif(v_subid, '-1'), nullif(v_users, '-1'), v_islock, v_note, CASE WHEN v_islock = '1' THEN now() END)
  ON CONFLICT (msisdn) DO UPDATE SET sub_id = coalesce(EXCLUDED.sub_id, blacklist.sub_id), users = EXCLUDED.users,
    islock = EXCLUDED.islock, note = EXCLUDED.note, lock_date = EXCLUDED.lock_date, vsysdate = now();
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- called once per row of an array-bound import, no cursor: locks (v_isLock anything but '0') or unlocks the number
CREATE PROCEDURE blacklist_insert_data(v_users text, v_msisdn text, v_islock text, v_note text) LANGUAGE plpgsql AS $$
BEGIN
  IF nf(v_msisdn) THEN
    RAISE EXCEPTION 'blacklist_insert_data: msisdn is required';
  END IF;
  INSERT INTO blacklist (msisdn, users, islock, note, lock_date)
  VALUES (v_msisdn, v_users, CASE WHEN v_islock = '0' THEN '0' ELSE '1' END, v_note,
          CASE WHEN v_islock = '0' THEN NULL ELSE now() END)
  ON CONFLICT (msisdn) DO UPDATE SET users = EXCLUDED.users, islock = EXCLUDED.islock, note = EXCLUDED.note,
    lock_date = EXCLUDED.lock_date, vsysdate = now();
END $$;

-- the numbers locked or unlocked, by CMS user, number and day of the last change, paged
CREATE PROCEDURE blacklist_get_data(v_users text, v_msisdn text, v_fromdate text, v_todate text, v_rowsonpage text,
  v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY b.id) AS seq, b.id, b.msisdn, fmt(b.vsysdate) AS vsysdate, b.users, b.islock, b.note
    FROM blacklist b
    WHERE (nf(v_users) OR b.users = v_users) AND (nf(v_msisdn) OR b.msisdn = v_msisdn)
      AND in_days(b.vsysdate, v_fromdate, v_todate)
    ORDER BY b.id
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- payout export batches (luckyGameCms) ----------------------------------------------------------------------------

-- A new open batch for the winners of game v_gameId awarded from day v_fromDate to day v_toDate, logged (CREATE).
-- Refused: '1' no such game, '4' no name or bad days.
CREATE PROCEDURE export_created(v_users text, v_gameid text, v_name text, v_fromdate text, v_todate text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE e bigint;
BEGIN
  IF NOT EXISTS (SELECT 1 FROM loto.game WHERE id = v_gameid) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Game not found' AS msg;
    RETURN;
  ELSIF nf(v_name) OR day(v_fromdate) IS NULL OR day(v_todate) IS NULL OR day(v_fromdate) > day(v_todate) THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid name or dates' AS msg;
    RETURN;
  END IF;
  INSERT INTO export (name, game_id, from_date, to_date, created_users)
  VALUES (v_name, v_gameid, day(v_fromdate), day(v_todate), nullif(v_users, '-1')) RETURNING id INTO e;
  UPDATE export SET code = 'EX' || to_char(now(), 'YYYYMMDD') || lpad(e::text, 6, '0') WHERE id = e;
  INSERT INTO export_his (export_id, users, action, status, note) VALUES (e, nullif(v_users, '-1'), 'CREATE', '0', v_name);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- Closes an open batch: v_type '1' accepts it (its imported winners count as paid), '2' rejects it; logged with the
-- note. Refused: '1' no such batch, '2' batch already closed, '4' another type.
CREATE PROCEDURE export_action(v_users text, v_export_id text, v_type text, v_note text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE x export;
BEGIN
  SELECT * INTO x FROM export WHERE id::text = v_export_id;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '1' AS status, 'Export not found' AS msg;
    RETURN;
  ELSIF coalesce(v_type, '') NOT IN ('1', '2') THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid action' AS msg;
    RETURN;
  ELSIF x.status <> '0' THEN
    OPEN p_result FOR SELECT '2' AS status, 'The export is already closed' AS msg;
    RETURN;
  END IF;
  UPDATE export SET status = v_type, accept_users = nullif(v_users, '-1'), accept_date = now() WHERE id = x.id;
  INSERT INTO export_his (export_id, users, action, status, note)
  VALUES (x.id, nullif(v_users, '-1'), CASE v_type WHEN '1' THEN 'ACCEPT' ELSE 'REJECT' END, v_type, nullif(v_note, '-1'));
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
END $$;

-- the prizes won of the game in the award days, paged: v_payOnline filters IS_PAY_ONLINE, v_payType IS_PAY
CREATE PROCEDURE export_winner_get_data(v_users text, v_gameid text, v_fromdate text, v_todate text, v_payonline text,
  v_rowsonpage text, v_seqpage text, v_paytype text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY w.winner_id) AS seq, w.winner_id, w.msisdn, fmt(w.create_date) AS vsysdate,
           w.game_id, w.random_id, w.bet_id, w.is_pay_online, w.is_pay, w.winner_code, w.winner_name, w.money
    FROM winners() w
    WHERE (nf(v_gameid) OR w.game_id = v_gameid) AND in_days(w.create_date, v_fromdate, v_todate)
      AND (nf(v_payonline) OR w.is_pay_online = v_payonline) AND (nf(v_paytype) OR w.is_pay = v_paytype)
    ORDER BY w.winner_id
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- The rows of batch v_export_id, paged: v_type '1' (or none) the system's winners of its game and days, '2' the
-- imported rows, '3' the system's winners not imported, '4' the imported rows the system has no winner for.
CREATE PROCEDURE export_winner_get_data_byid(v_users text, v_export_id text, v_type text, v_rowsonpage text,
  v_seqpage text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY r.ord) AS seq, r.winner_id, r.msisdn, fmt(r.vsysdate) AS vsysdate,
           r.game_id, r.random_id, r.bet_id, r.is_pay_online, r.is_pay, r.winner_code, r.winner_name, r.money
    FROM export_rows(CASE WHEN v_export_id ~ '^\d{1,18}$' THEN v_export_id::bigint END) r
    WHERE CASE WHEN v_type = '2' THEN r.kind = 'I' WHEN v_type = '3' THEN r.kind = 'S' AND NOT r.matched
               WHEN v_type = '4' THEN r.kind = 'I' AND NOT r.matched ELSE r.kind = 'S' END
    ORDER BY r.ord
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- the log of a batch (by CMS user), newest first
CREATE PROCEDURE export_get_his(v_export_id text, v_users text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT h.id, h.users, fmt(h.vsysdate) AS vsysdate, h.note, h.status, h.export_id, h.action
    FROM export_his h
    WHERE (nf(v_export_id) OR h.export_id::text = v_export_id) AND (nf(v_users) OR h.users = v_users)
    ORDER BY h.id DESC;
END $$;

-- The batches by creator, game, creation day, status and id, newest first, paged, reconciled: MONEY_SYSTEM = the
-- system's winners in its game and days, MONEY_IMPORT = the imported rows, MONEY_NOT_IN_IMPORT = the system's winners
-- not imported, MONEY_NOT_IN_SYS = the imported rows without a system winner (matched on the winner id).
CREATE PROCEDURE export_get_list(v_users text, v_gameid text, v_fromdate text, v_todate text, v_rowsonpage text,
  v_seqpage text, v_status text, v_exportid text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE n bigint := rows_on_page(v_rowsonpage); pg bigint := seq_page(v_seqpage);
BEGIN
  OPEN p_result FOR
    SELECT n AS row_on_page, pg AS seq_page, ceil(count(*) OVER () / n::numeric) AS total_page,
           row_number() OVER (ORDER BY e.id DESC) AS seq, e.id, e.code, e.name, e.game_id,
           to_char(e.from_date, 'DD/MM/YYYY') AS from_date, to_char(e.to_date, 'DD/MM/YYYY') AS to_date, e.status,
           e.created_users, fmt(e.created_date) AS created_date, e.accept_users, fmt(e.accept_date) AS accept_date,
           m.money_system, m.money_import, m.money_not_in_import, m.money_not_in_sys
    FROM export e
    CROSS JOIN LATERAL (
      SELECT coalesce(sum(r.money) FILTER (WHERE r.kind = 'S'), 0) AS money_system,
             coalesce(sum(r.money) FILTER (WHERE r.kind = 'I'), 0) AS money_import,
             coalesce(sum(r.money) FILTER (WHERE r.kind = 'S' AND NOT r.matched), 0) AS money_not_in_import,
             coalesce(sum(r.money) FILTER (WHERE r.kind = 'I' AND NOT r.matched), 0) AS money_not_in_sys
      FROM export_rows(e.id) r) m
    WHERE (nf(v_users) OR e.created_users = v_users) AND (nf(v_gameid) OR e.game_id = v_gameid)
      AND in_days(e.created_date, v_fromdate, v_todate) AND (nf(v_status) OR e.status = v_status)
      AND (nf(v_exportid) OR e.id::text = v_exportid)
    ORDER BY e.id DESC
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- called once per row of an array-bound import, no cursor: one row of the paid file into an open batch (a row of the
-- same winner id replaces the earlier one); a batch that is not open refuses the whole import
CREATE PROCEDURE export_insert_data(v_export_id text, v_winner_id text, v_msisdn text, v_money text, v_random_id text,
  v_bet_id text, v_winner_code text) LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM export WHERE id::text = v_export_id AND status = '0') THEN
    RAISE EXCEPTION 'export_insert_data: export % is not open', v_export_id;
  END IF;
  DELETE FROM export_data WHERE export_id::text = v_export_id AND winner_id = v_winner_id;
  INSERT INTO export_data (export_id, winner_id, msisdn, money, random_id, bet_id, winner_code)
  VALUES (v_export_id::bigint, v_winner_id, v_msisdn, CASE WHEN v_money ~ '^\d+(\.\d+)?$' THEN v_money::numeric END,
          v_random_id, v_bet_id, v_winner_code);
END $$;

-- params (luckyGameCms) ---------------------------------------------------------------------------------------------

-- the params by group and code (v_channel is the caller's own channel, which the C# checks the token against)
CREATE PROCEDURE param_get_list(v_channel text, v_pram_group_code text, v_pram_code text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT p.id, p.code, p.svalues, p.note, p.status, p.code_group, p.display0, p.display1, p.display2, p.display3,
           p.display4, p.display5, p.game_id, p.channel
    FROM loto.param p
    WHERE p.is_delete = '0' AND (nf(v_pram_group_code) OR p.code_group = v_pram_group_code)
      AND (nf(v_pram_code) OR p.code = v_pram_code)
    ORDER BY p.id;
END $$;

-- the value, note and labels of param v_id; a row when it was updated, none when there is no such param
CREATE PROCEDURE param_update(v_id text, v_values text, v_note text, v_ds0 text, v_ds1 text, v_ds2 text, v_ds3 text,
  v_ds4 text, v_ds5 text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  UPDATE loto.param SET svalues = v_values, note = v_note, display0 = v_ds0, display1 = v_ds1, display2 = v_ds2,
    display3 = v_ds3, display4 = v_ds4, display5 = v_ds5, date_update = now()
  WHERE id::text = v_id AND is_delete = '0';
  IF FOUND THEN
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS msg;
  ELSE
    OPEN p_result FOR SELECT '1' AS status, 'Not found' AS msg WHERE false;
  END IF;
END $$;

-- operator balance API (src/Models/game/luckyGame.cs) --------------------------------------------------------------
-- An operator (opr_sid) is a service: its games are those of the service; a member (member_code) is a player, whose
-- coins of the service are credited by the prizes of its COIN games and debited by coin conversions (not reverted).
-- Dates are days 'yyyy-MM-dd'; pages of v_page_amount rows (1000 at most); order 'ASC' oldest first, else newest first.

CREATE PROCEDURE opr_game_get(v_opr_sid text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT g.id AS game_id, g.name AS game_name, g.is_active AS status FROM loto.game g
    WHERE g.service_id = v_opr_sid ORDER BY g.id;
END $$;

-- the member's coin movements (v_type '1' prizes, '2' conversions) with the balance after each
CREATE PROCEDURE opr_balance_get(v_opr_sid text, v_member_code text, v_type text, v_start text, v_end text,
  v_set_page text, v_page_amount text, v_order text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE pg bigint := seq_page(v_set_page); asc_order boolean := upper(coalesce(v_order, '')) = 'ASC';
  n bigint := CASE WHEN v_page_amount ~ '^\d{1,9}$' AND v_page_amount::bigint > 0 THEN least(v_page_amount::bigint, 1000)
                   ELSE 1000 END;
BEGIN
  OPEN p_result FOR
    SELECT v_member_code AS member_code, to_char(b.t, 'YYYY-MM-DD') AS delivery_date, round(b.amount)::bigint AS amount,
           round(b.balance)::bigint AS current_amount
    FROM (SELECT mv.*, sum(mv.amount) OVER (ORDER BY mv.t, mv.kind, mv.id) AS balance,
                 row_number() OVER (ORDER BY mv.t, mv.kind, mv.id) AS ord
          FROM (SELECT w.create_date AS t, '1' AS kind, w.id, w.winner_money AS amount
                FROM loto.winner w JOIN loto.ticket k ON k.id = w.ticket_id JOIN loto.game g ON g.id = k.game_id
                WHERE w.users = v_member_code AND g.service_id = v_opr_sid AND g.prize_type = 'COIN' AND w.status = '1'
                UNION ALL
                SELECT c.time_request, '2', c.id, -c.money FROM loto.convert_money c
                WHERE c.acount_send = v_member_code AND c.service_id = v_opr_sid AND c.status <> '2') mv) b
    WHERE (nf(v_type) OR b.kind = v_type) AND (day(v_start) IS NULL OR b.t >= day(v_start))
      AND (day(v_end) IS NULL OR b.t < day(v_end) + 1)
    ORDER BY CASE WHEN asc_order THEN b.ord ELSE -b.ord END
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- the member's tickets in the operator's games, by purchase day, with their winnings and the draw time
CREATE PROCEDURE opr_game_result_get(v_opr_sid text, v_member_code text, v_start text, v_end text, v_set_page text,
  v_page_amount text, v_order text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE pg bigint := seq_page(v_set_page); asc_order boolean := upper(coalesce(v_order, '')) = 'ASC';
  n bigint := CASE WHEN v_page_amount ~ '^\d{1,9}$' AND v_page_amount::bigint > 0 THEN least(v_page_amount::bigint, 1000)
                   ELSE 1000 END;
BEGIN
  OPEN p_result FOR
    SELECT k.users AS member_code, g.name AS game_name, k.term_id, k.code AS ticket, round(k.money)::bigint AS bet_amount,
           round(k.money_win)::bigint AS win_amount,
           to_char(coalesce(d.draw_date, m.date_random), 'YYYY-MM-DD HH24:MI:SS') AS draw_date
    FROM loto.ticket k JOIN loto.game g ON g.id = k.game_id JOIN loto.term m ON m.id = k.term_id
    LEFT JOIN LATERAL (SELECT max(x.draw_date) AS draw_date FROM loto.draw x WHERE x.term_id = m.id AND x.is_draw = 1) d
      ON true
    WHERE k.users = v_member_code AND g.service_id = v_opr_sid AND (day(v_start) IS NULL OR k.create_date >= day(v_start))
      AND (day(v_end) IS NULL OR k.create_date < day(v_end) + 1)
    ORDER BY CASE WHEN asc_order THEN k.id ELSE -k.id END
    LIMIT n OFFSET (pg - 1) * n;
END $$;

-- seed: the rows a job needs to start
-- the tax rates (%) of the revenue (VAT, in the ticket price) and payout (PIT, withheld from prizes) reports
INSERT INTO loto.param (code, svalues, note, status, code_group, display0, display1, game_id, channel, users_created)
SELECT v.code, v.svalues, v.note, '1', 'TAX', v.d0, v.d1, '-1', 'SYSTEM', 'seed'
FROM (VALUES ('VAT', '10', 'VAT % included in the ticket price', 'VAT', 'TVA'),
             ('PIT', '10', 'income tax % withheld from prizes', 'Income tax', 'Impôt sur le revenu')) v(code, svalues, note, d0, d1)
WHERE NOT EXISTS (SELECT 1 FROM loto.param p WHERE p.code = v.code AND p.code_group = 'TAX' AND p.is_delete = '0');
-- LKPW (Lucky power): a number game whose result the CMS sets by hand (lkpwResultUpdate); a ticket is a two-digit
-- number, prize 1 pays 70 times the stake and prize 2 ten times, in coins; a term stays on sale until it is drawn
INSERT INTO loto.game (id, service_id, code, name, lottery, product, prize_type, unique_ticket)
VALUES ('9', '1', 'LKPW', 'Lucky power', 'LKPW', 'LKPW', 'COIN', '0') ON CONFLICT (id) DO NOTHING;
INSERT INTO loto.prize (game_id, seq, code, name, display, money, rate, digits, code_length)
SELECT '9', v.seq, v.code, v.name, v.display, 0, v.rate, 2, 2
FROM (VALUES (1, 'P1', 'First prize', 'Number 1', 70), (2, 'P2', 'Second prize', 'Number 2', 10)) v(seq, code, name, display, rate)
WHERE NOT EXISTS (SELECT 1 FROM loto.prize p WHERE p.game_id = '9');
INSERT INTO loto.term (game_id, date_start, date_end, date_random, status, is_evening, money_win)
SELECT '9', date_trunc('hour', now()) - interval '1 day', date_trunc('hour', now()) + interval '10 years',
       date_trunc('hour', now()) + interval '10 years 1 hour', '1', '0', 0
WHERE NOT EXISTS (SELECT 1 FROM loto.term t WHERE t.game_id = '9' AND t.status = '1');
