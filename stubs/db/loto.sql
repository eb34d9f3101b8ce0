-- The tables the Oracle loto packages share (LOTO_PKG, LOTO_CMS_PKG, LOTO_REPORT_PKG, CONVERT_COINS_MONEY_PKG share one
-- Oracle schema): games, terms (draws) and their drawn numbers, prizes, bills, tickets, winners, params, OTP codes,
-- promotions, e-vouchers, MT messages, coin accounts and coin conversions. The package files name them loto.<table>.
-- Files load in name order: convert_coins_money_pkg.sql, loto.sql, loto_cms_pkg.sql, loto_pkg.sql, loto_report_pkg.sql.
DROP SCHEMA IF EXISTS loto CASCADE;
CREATE SCHEMA loto;
SET search_path = loto, public;

-- product: NF (number games), LKPS or THAILAN (Thai lottery), the family each CMS report covers;
-- prize_type: COIN (winnings go to the player's coin account) or EVOUCHER (an e-voucher of the prize money is sent);
-- unique_ticket '1': a ticket code is sold at most once per term
CREATE TABLE game (
  id text PRIMARY KEY, service_id text, code text, name text, lottery text, product text, prize_type text DEFAULT 'COIN',
  unique_ticket text DEFAULT '0', is_active text DEFAULT '1', date_created timestamp DEFAULT now());
-- a term (draw, "random"): status '1' open (on sale), '2' closed (drawing), '3' drawn; result = the drawn numbers in
-- seq order joined by '-'; split = number of winning tickets; money_win = the prize money announced for the term
CREATE TABLE term (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, game_id text, date_start timestamp, date_end timestamp,
  date_random timestamp, status text DEFAULT '1', is_evening text DEFAULT '0', result text, split bigint DEFAULT 0,
  money_win numeric DEFAULT 0, vsysdate timestamp DEFAULT now(), users_update text, date_update timestamp);
-- the number drawn for the prizes of one seq of a term (G1..G7 of the Thai lottery, lot 1..3 of the number games)
CREATE TABLE draw (
  term_id bigint, seq integer, number text, is_draw smallint DEFAULT 0, users text, draw_date timestamp,
  PRIMARY KEY (term_id, seq));
-- a ticket wins the prize when its last `digits` digits equal those of the number drawn for `seq` (and its length is
-- code_length when set); it is paid money + rate * ticket money
CREATE TABLE prize (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, game_id text, seq integer, code text, name text, display text,
  money numeric DEFAULT 0, rate numeric DEFAULT 0, digits integer, code_length integer);
-- the free ticket codes of a term (the pool the Thai lottery offers; is_buy '1' once sold)
CREATE TABLE free_ticket (term_id bigint, code text, is_buy text DEFAULT '0', PRIMARY KEY (term_id, code));
-- one purchase (pack): channel_payment '1' charged through the gateway, '2' paid by wallet
CREATE TABLE bill (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, bill_code text, users text, promotion_id text, money numeric,
  total_ticket integer, request_id_ui text, request_id_api text, request_id_payment text, tran_id text,
  payment_code text, payment_message text, start_time_send timestamp, end_time_send timestamp, duration text,
  game_id text, channel text, channel_payment text, language text, create_date timestamp DEFAULT now());
-- status '0' waiting for the draw, '1' won, '2' lost; mt_ticket = the SMS sent for the purchase
CREATE TABLE ticket (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, bill_id bigint, users text, term_id bigint, game_id text,
  code text, money numeric, status text DEFAULT '0', money_win numeric DEFAULT 0, channel text, mt_ticket text,
  create_date timestamp DEFAULT now());
-- one prize won by one ticket; status '0' not paid yet, '1' paid (coins credited or e-voucher sent)
CREATE TABLE winner (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, ticket_id bigint, term_id bigint, users text, prize_id bigint,
  winner_code text, winner_detail text, winner_money numeric, result text, evoucher_detail_id bigint,
  time_send_evoucher timestamp, status text DEFAULT '0', mt_winner text, create_date timestamp DEFAULT now());
-- game and system parameters (channel SYSTEM for the system ones); display0..display5 are labels by language
CREATE TABLE param (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id text, code text, svalues text, note text, status text,
  code_group text, display0 text, display1 text, display2 text, display3 text, display4 text, display5 text,
  game_id text, channel text, is_delete text DEFAULT '0', users_created text, date_created timestamp DEFAULT now(),
  users_update text, date_update timestamp);
-- status '0' waiting, '1' confirmed, '2' void (replaced, or too many wrong tries)
CREATE TABLE otp (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, users text, service_id text, channel text, otp text,
  created_at timestamp DEFAULT now(), expire_at timestamp, status text DEFAULT '0', tries integer DEFAULT 0);
-- msisdn NULL = a code anyone may use; status '0' inactive, '1' active; used once (used_at set by INSERT_BET)
CREATE TABLE promotion (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, code text, msisdn text, money numeric, status text DEFAULT '1',
  expire_date timestamp, used_by text, used_at timestamp, bill_id bigint, create_date timestamp DEFAULT now());
-- an uploaded e-voucher batch and its e-vouchers (status '0' unused, '1' sent to msisdn)
CREATE TABLE evoucher (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, name text, code text, users text, total_row text,
  total_money text, create_date timestamp DEFAULT now());
CREATE TABLE evoucher_detail (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, evoucher_id bigint, serial text, evoucher text, money numeric,
  expire_date timestamp, create_date timestamp DEFAULT now(), update_date timestamp, status text DEFAULT '0',
  msisdn text);
-- SMS (MT) queued for subscribers: status '0' queued, '1' sent
CREATE TABLE mt_his (
  mt_his_id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, message text, sent_time timestamp DEFAULT now(),
  receive_time timestamp, status text DEFAULT '0', channel text, service_id text);
-- a player's coins (credited by winnings of COIN games, spent by conversions)
CREATE TABLE account (users text, service_id text, coin numeric DEFAULT 0, PRIMARY KEY (users, service_id));
-- coins converted to money: status '0' pending, '1' success, '2' reverted; channel_payment '1' top-up, '2' wallet
CREATE TABLE convert_money (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id text, acount_send text, acount_receive text,
  time_request timestamp DEFAULT now(), time_topup timestamp, status text DEFAULT '0', money numeric,
  channel_request text, channel_payment text, reqeust_id text, response_id text, err_code text, err_msg text,
  language text);
-- PIN checks (one row per attempt) and the tokens partner systems may call with
CREATE TABLE check_pin_log (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, msisdn text, ip text, err_code text, message text, channel text,
  created_at timestamp DEFAULT now());
CREATE TABLE api_token (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, token text, ip text, channel text, users text,
  status text DEFAULT '1', expire_at timestamp);

-- seed: the rows a job needs to start
INSERT INTO game (id, service_id, code, name, lottery, product, prize_type, unique_ticket) VALUES
  ('1', '1', 'LOTO', 'Loto', 'BOLET', 'NF', 'COIN', '0'),
  ('2', '1', 'THAILAN', 'Thai lottery', 'THAILAN', 'THAILAN', 'EVOUCHER', '1'),
  ('3', '1', 'LKPS', 'Lucky pick six', 'LKPS', 'LKPS', 'COIN', '0');
-- one open term per game, on sale from yesterday until three days from now
INSERT INTO term (game_id, date_start, date_end, date_random, status, is_evening, money_win)
SELECT g, date_trunc('hour', now()) - interval '1 day', date_trunc('hour', now()) + interval '3 days',
       date_trunc('hour', now()) + interval '3 days 1 hour', '1', '0', m
FROM (VALUES ('1', 5000), ('2', 2000000), ('3', 1000000)) v(g, m);
INSERT INTO prize (game_id, seq, code, name, display, money, rate, digits, code_length) VALUES
  ('1', 1, 'LOT1', 'Bolet lot 1', 'Lot 1', 0, 50, 2, 2),
  ('1', 2, 'LOT2', 'Bolet lot 2', 'Lot 2', 0, 20, 2, 2),
  ('1', 3, 'LOT3', 'Bolet lot 3', 'Lot 3', 0, 10, 2, 2),
  ('1', 1, 'LOTTO3', 'Lotto 3', 'Lotto 3', 0, 500, 3, 3),
  ('2', 1, 'G1', 'First prize', '6 digits', 2000000, 0, 6, 6),
  ('2', 2, 'G2', 'Second prize', 'Last 5 digits', 100000, 0, 5, 6),
  ('2', 3, 'G3', 'Third prize', 'Last 4 digits', 10000, 0, 4, 6),
  ('2', 4, 'G4', 'Fourth prize', 'Last 3 digits', 2000, 0, 3, 6),
  ('2', 5, 'G5', 'Fifth prize', 'Last 3 digits', 1000, 0, 3, 6),
  ('2', 6, 'G6', 'Sixth prize', 'Last 2 digits', 500, 0, 2, 6),
  ('2', 7, 'G7', 'Seventh prize', 'Last 2 digits', 199, 0, 2, 6),
  ('3', 1, 'JACKPOT', 'Jackpot', '6 digits', 1000000, 0, 6, 6);
INSERT INTO param (code, svalues, note, status, code_group, display0, display1, game_id, channel, users_created) VALUES
  ('TICKET_CONFIRM_TIMEOUT', '300', 'seconds a bought ticket waits for its confirmation', '1', 'TICKET_CONFIRM_TIMEOUT',
   'Ticket confirm timeout', 'Délai de confirmation', '-1', 'SYSTEM', 'seed'),
  ('THUEBAO_TRASAU', ',2,3,', 'post-paid customer types, who may not buy', '1', 'THUEBAO_TRASAU',
   'Post-paid types', 'Types post-payés', '-1', 'SYSTEM', 'seed'),
  ('OTP_TIMEOUT', '300', 'seconds an OTP stays valid', '1', 'OTP_TIMEOUT', 'OTP timeout', 'Délai OTP', '-1', 'SYSTEM', 'seed'),
  ('SHARING_RATE', '0.3', 'partner share of the benefit', '1', 'SHARING', 'Sharing rate', 'Taux de partage', '-1', 'SYSTEM', 'seed'),
  ('M10', '10', 'bet amount', '1', 'MONEY', '10', '10', '1', 'APP', 'seed'),
  ('M25', '25', 'bet amount', '1', 'MONEY', '25', '25', '1', 'APP', 'seed'),
  ('M50', '50', 'bet amount', '1', 'MONEY', '50', '50', '1', 'APP', 'seed'),
  ('M100', '100', 'bet amount', '1', 'MONEY', '100', '100', '1', 'APP', 'seed'),
  ('M199', '199', 'ticket price', '1', 'MONEY', '199', '199', '2', 'APP', 'seed'),
  ('M10', '10', 'bet amount', '1', 'MONEY', '10', '10', '3', 'APP', 'seed');
INSERT INTO promotion (code, msisdn, money, status, expire_date) VALUES ('PROMO100', NULL, 100, '1', now() + interval '30 days');
-- twenty free six-digit codes for the open Thai lottery term
INSERT INTO free_ticket (term_id, code)
SELECT t.id, to_char((i * 104729 + 13) % 1000000, 'FM000000')
FROM term t CROSS JOIN generate_series(1, 20) i WHERE t.game_id = '2' AND t.status = '1';
