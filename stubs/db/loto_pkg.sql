-- Stand-in for the Oracle package LOTO_PKG: its procedures on PostgreSQL (OTP, bets, Thai lottery draws, prizes and
-- e-vouchers). Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- The tables are shared with the other loto packages and live in schema loto (stubs/db/loto.sql).
DROP SCHEMA IF EXISTS loto_pkg CASCADE;
CREATE SCHEMA loto_pkg;
SET search_path = loto_pkg, public;

-- a 'dd/MM/yyyy[ HH24:MI:SS]' (or 'yyyy-MM-dd[ HH24:MI:SS]') time; NULL for anything else
CREATE FUNCTION ts(v text) RETURNS timestamp LANGUAGE sql STABLE AS $$
  SELECT CASE WHEN v ~ '^\d{1,2}/\d{1,2}/\d{4}' THEN to_timestamp(left(v, 19), 'DD/MM/YYYY HH24:MI:SS')::timestamp
              WHEN v ~ '^\d{4}-\d{1,2}-\d{1,2}'
              THEN to_timestamp(replace(left(v, 19), 'T', ' '), 'YYYY-MM-DD HH24:MI:SS')::timestamp END $$;
-- a whole number of seconds from a parameter, or the default
CREATE FUNCTION param_seconds(v_code text, v_default integer) RETURNS integer LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT p.svalues::integer FROM loto.param p
                   WHERE p.code = v_code AND p.is_delete = '0' AND p.svalues ~ '^\d{1,9}$' ORDER BY p.id LIMIT 1), v_default) $$;

-- Records the winners of the drawn prizes of term v_term (prize seq v_seq, or every drawn seq when NULL), pays the
-- unpaid winners of the term (coins credited for COIN games; for EVOUCHER games an unused e-voucher of the prize money
-- is sent, or the prize waits until one is uploaded) with an SMS each, and marks the winning tickets. Once every prize
-- of the term is drawn, the other tickets are lost, the term is drawn ('3') and, if the game has no open term, the
-- next one opens with the same lengths (and the same free ticket codes). Returns the number of new winners.
-- Also called by LOTO_REPORT_PKG.getRerultUpdateManual.
CREATE FUNCTION settle(v_term bigint, v_seq integer) RETURNS bigint LANGUAGE plpgsql SET search_path = loto_pkg, public AS $$
DECLARE n bigint; w record; e record; m loto.term; msg text; nt bigint;
BEGIN
  SELECT * INTO m FROM loto.term WHERE id = v_term;
  IF NOT FOUND THEN
    RETURN 0;
  END IF;
  INSERT INTO loto.winner (ticket_id, term_id, users, prize_id, winner_code, winner_detail, winner_money, result)
  SELECT k.id, k.term_id, k.users, p.id, p.code, p.name, p.money + p.rate * k.money, d.number
  FROM loto.ticket k
  JOIN loto.prize p ON p.game_id = m.game_id AND (v_seq IS NULL OR p.seq = v_seq)
  JOIN loto.draw d ON d.term_id = k.term_id AND d.seq = p.seq AND d.is_draw = 1
  WHERE k.term_id = v_term AND (p.code_length IS NULL OR length(k.code) = p.code_length)
    AND length(k.code) >= p.digits AND right(k.code, p.digits) = right(d.number, p.digits)
    AND NOT EXISTS (SELECT 1 FROM loto.winner x WHERE x.ticket_id = k.id AND x.prize_id = p.id);
  GET DIAGNOSTICS n = ROW_COUNT;

  FOR w IN SELECT x.*, k.code, g.prize_type, g.service_id FROM loto.winner x JOIN loto.ticket k ON k.id = x.ticket_id
           JOIN loto.game g ON g.id = k.game_id WHERE x.term_id = v_term AND x.status = '0' ORDER BY x.id LOOP
    IF w.prize_type = 'EVOUCHER' THEN
      SELECT * INTO e FROM loto.evoucher_detail
      WHERE status = '0' AND money = w.winner_money AND (expire_date IS NULL OR expire_date > now()) ORDER BY id LIMIT 1;
      CONTINUE WHEN NOT FOUND;
      msg := 'Congratulations! Your ticket ' || w.code || ' won the ' || w.winner_detail || ' of draw #' || v_term
             || ': e-voucher ' || e.evoucher || ' (' || e.money || ')'
             || coalesce(', valid until ' || to_char(e.expire_date, 'DD/MM/YYYY'), '') || '.';
      UPDATE loto.evoucher_detail SET status = '1', msisdn = w.users, update_date = now() WHERE id = e.id;
      UPDATE loto.winner SET status = '1', evoucher_detail_id = e.id, time_send_evoucher = now(), mt_winner = msg
      WHERE id = w.id;
    ELSE
      msg := 'Congratulations! Your ticket ' || w.code || ' won the ' || w.winner_detail || ' of draw #' || v_term
             || ': ' || w.winner_money || ' coins.';
      INSERT INTO loto.account (users, service_id, coin) VALUES (w.users, w.service_id, w.winner_money)
      ON CONFLICT (users, service_id) DO UPDATE SET coin = loto.account.coin + EXCLUDED.coin;
      UPDATE loto.winner SET status = '1', mt_winner = msg WHERE id = w.id;
    END IF;
    INSERT INTO loto.mt_his (msisdn, message, channel, service_id) VALUES (w.users, msg, 'SMS', w.service_id);
  END LOOP;

  UPDATE loto.ticket k SET status = '1', money_win = (SELECT sum(x.winner_money) FROM loto.winner x WHERE x.ticket_id = k.id)
  WHERE k.term_id = v_term AND EXISTS (SELECT 1 FROM loto.winner x WHERE x.ticket_id = k.id);
  UPDATE loto.term SET result = (SELECT string_agg(d.number, '-' ORDER BY d.seq) FROM loto.draw d
                                 WHERE d.term_id = v_term AND d.is_draw = 1),
                       split = (SELECT count(*) FROM loto.ticket k WHERE k.term_id = v_term AND k.status = '1')
  WHERE id = v_term;

  IF m.status <> '3' AND EXISTS (SELECT 1 FROM loto.prize p WHERE p.game_id = m.game_id)
     AND NOT EXISTS (SELECT 1 FROM loto.prize p WHERE p.game_id = m.game_id
                     AND NOT EXISTS (SELECT 1 FROM loto.draw d WHERE d.term_id = v_term AND d.seq = p.seq AND d.is_draw = 1)) THEN
    UPDATE loto.ticket SET status = '2' WHERE term_id = v_term AND status = '0';
    UPDATE loto.term SET status = '3', date_update = now() WHERE id = v_term;
    IF NOT EXISTS (SELECT 1 FROM loto.term WHERE game_id = m.game_id AND status = '1') THEN
      INSERT INTO loto.term (game_id, date_start, date_end, date_random, status, is_evening, money_win)
      VALUES (m.game_id, now(), now() + (m.date_end - m.date_start), now() + (m.date_random - m.date_start), '1',
              m.is_evening, m.money_win)
      RETURNING id INTO nt;
      INSERT INTO loto.free_ticket (term_id, code) SELECT nt, f.code FROM loto.free_ticket f WHERE f.term_id = v_term;
    END IF;
  END IF;
  RETURN n;
END $$;

-- OTP ----------------------------------------------------------------------------------------------------------

-- A new six-digit OTP for the user and service (the previous waiting one is void), valid OTP_TIMEOUT seconds,
-- queued to the user by SMS. Answers status '0', or '4' without a user.
CREATE PROCEDURE otp_send(v_user text, v_serviceid text, v_channel text, v_language text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
DECLARE code text := lpad(floor(random() * 1000000)::bigint::text, 6, '0'); secs integer := param_seconds('OTP_TIMEOUT', 300);
BEGIN
  IF nf(v_user) THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid request' AS mesage;
    RETURN;
  END IF;
  UPDATE loto.otp SET status = '2' WHERE users = v_user AND service_id IS NOT DISTINCT FROM v_serviceid AND status = '0';
  INSERT INTO loto.otp (users, service_id, channel, otp, expire_at)
  VALUES (v_user, v_serviceid, v_channel, code, now() + make_interval(secs => secs));
  INSERT INTO loto.mt_his (msisdn, message, channel, service_id)
  VALUES (v_user, 'Your OTP code is ' || code || ', valid for ' || ceil(secs / 60.0) || ' minutes.', v_channel, v_serviceid);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS mesage;
END $$;

-- Checks v_otp against the user's waiting OTP: '0' confirmed, '8001' none waiting, '41' expired, '4' wrong (the OTP is
-- void after five wrong tries).
CREATE PROCEDURE otp_confirm(v_user text, v_serviceid text, v_channel text, v_otp text, v_language text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE o loto.otp;
BEGIN
  SELECT * INTO o FROM loto.otp
  WHERE users = v_user AND service_id IS NOT DISTINCT FROM v_serviceid AND status = '0' ORDER BY id DESC LIMIT 1;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '8001' AS status, 'No OTP is waiting' AS mesage;
  ELSIF o.expire_at < now() THEN
    UPDATE loto.otp SET status = '2' WHERE id = o.id;
    OPEN p_result FOR SELECT '41' AS status, 'The OTP has expired' AS mesage;
  ELSIF o.otp IS DISTINCT FROM v_otp THEN
    UPDATE loto.otp SET tries = tries + 1, status = CASE WHEN tries + 1 >= 5 THEN '2' ELSE status END WHERE id = o.id;
    OPEN p_result FOR SELECT '4' AS status, 'Wrong OTP' AS mesage;
  ELSE
    UPDATE loto.otp SET status = '1' WHERE id = o.id;
    OPEN p_result FOR SELECT '0' AS status, 'Success' AS mesage;
  END IF;
END $$;

-- bets ---------------------------------------------------------------------------------------------------------

-- Records a paid purchase: v_ticket is 'termId#money#code' items joined by '*'; v_serviceId carries the promotion id
-- ('-1' none), which is marked used. One bill and one ticket per item; the ticket codes become sold in the term's free
-- pool and the purchase is confirmed by SMS. Answers bill_code (order id) and tran_code (the ticket ids, comma-joined);
-- no row when an item is malformed, its term is not open (or not of v_gameId), or a code of a one-sale game is sold.
CREATE PROCEDURE insert_bet(v_user text, v_serviceid text, v_ticket text, v_money text, v_requestidui text,
  v_requestidapi text, v_requestidpayment text, v_tranid text, v_paymentcode text, v_paymentmessage text,
  v_starttimesend text, v_endtimesend text, v_duration text, v_gameid text, v_channel text, v_language text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE b bigint; bcode text; ids text; codes text; g loto.game; m loto.term; msg text; cnt integer;
BEGIN
  IF nf(v_user) OR v_ticket IS NULL OR EXISTS (
       SELECT 1 FROM regexp_split_to_table(v_ticket, '\*') x
       LEFT JOIN loto.term t ON t.id::text = split_part(x, '#', 1) AND t.status = '1'
       LEFT JOIN loto.game gg ON gg.id = t.game_id
       WHERE t.id IS NULL OR split_part(x, '#', 3) !~ '^\d+$' OR (NOT nf(v_gameid) AND t.game_id <> v_gameid)
          OR CASE WHEN split_part(x, '#', 2) ~ '^\d+(\.\d+)?$' THEN split_part(x, '#', 2)::numeric <= 0 ELSE true END
          OR (gg.unique_ticket = '1'
              AND EXISTS (SELECT 1 FROM loto.ticket k WHERE k.term_id = t.id AND k.code = split_part(x, '#', 3))))
     OR EXISTS (SELECT 1 FROM regexp_split_to_table(v_ticket, '\*') x
                JOIN loto.term t ON t.id::text = split_part(x, '#', 1) JOIN loto.game gg ON gg.id = t.game_id
                WHERE gg.unique_ticket = '1' GROUP BY t.id, split_part(x, '#', 3) HAVING count(*) > 1) THEN
    OPEN p_result FOR SELECT NULL::text AS bill_code, NULL::text AS tran_code WHERE false;
    RETURN;
  END IF;
  SELECT t.* INTO m FROM loto.term t WHERE t.id::text = split_part(v_ticket, '#', 1);
  SELECT * INTO g FROM loto.game WHERE id = m.game_id;
  INSERT INTO loto.bill (users, promotion_id, money, total_ticket, request_id_ui, request_id_api, request_id_payment, tran_id,
    payment_code, payment_message, start_time_send, end_time_send, duration, game_id, channel, channel_payment, language)
  VALUES (v_user, coalesce(v_serviceid, '-1'), CASE WHEN v_money ~ '^\d+(\.\d+)?$' THEN v_money::numeric ELSE 0 END,
    (SELECT count(*) FROM regexp_split_to_table(v_ticket, '\*')), v_requestidui, v_requestidapi, v_requestidpayment,
    v_tranid, v_paymentcode, v_paymentmessage, ts(v_starttimesend), ts(v_endtimesend), v_duration, g.id, v_channel,
    CASE WHEN v_channel = 'WALLET' THEN '2' ELSE '1' END, v_language)
  RETURNING id INTO b;
  bcode := 'B' || to_char(now(), 'YYYYMMDD') || lpad(b::text, 6, '0');
  UPDATE loto.bill SET bill_code = bcode WHERE id = b;
  INSERT INTO loto.ticket (bill_id, users, term_id, game_id, code, money, channel)
  SELECT b, v_user, t.id, t.game_id, split_part(x, '#', 3), split_part(x, '#', 2)::numeric, v_channel
  FROM regexp_split_to_table(v_ticket, '\*') WITH ORDINALITY AS s(x, i) JOIN loto.term t ON t.id::text = split_part(x, '#', 1)
  ORDER BY s.i;
  SELECT string_agg(id::text, ',' ORDER BY id), string_agg(code, ', ' ORDER BY id), count(*) INTO ids, codes, cnt
  FROM loto.ticket WHERE bill_id = b;
  UPDATE loto.free_ticket f SET is_buy = '1' FROM loto.ticket k WHERE k.bill_id = b AND f.term_id = k.term_id AND f.code = k.code;
  IF v_serviceid ~ '^\d+$' THEN
    UPDATE loto.promotion SET used_by = v_user, used_at = now(), bill_id = b WHERE id = v_serviceid::bigint AND used_at IS NULL;
  END IF;
  msg := 'You bought ' || cnt || ' ' || g.name || ' ticket(s) for draw #' || m.id || ' (drawn on ' || fmt(m.date_random)
         || '): ' || codes || '. Order ' || bcode || '.';
  UPDATE loto.ticket SET mt_ticket = msg WHERE bill_id = b;
  INSERT INTO loto.mt_his (msisdn, message, channel, service_id) VALUES (v_user, msg, v_channel, g.service_id);
  OPEN p_result FOR SELECT '0' AS status, 'Success' AS message, bcode AS bill_code, ids AS tran_code;
END $$;

-- terms and prizes -----------------------------------------------------------------------------------------------

-- The open term of game v_type with its prize money.
CREATE PROCEDURE thailan_get_moneywin(v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT m.id, m.game_id, fmt(m.date_start) AS date_start, fmt(m.date_end) AS date_end, fmt(m.date_random) AS date_random,
           m.money_win AS money_win_7, m.status
    FROM loto.term m WHERE m.status = '1' AND (nf(v_type) OR m.game_id = v_type)
    ORDER BY m.date_start DESC, m.id DESC LIMIT 1;
END $$;

-- The prizes of game v_type.
CREATE PROCEDURE thailan_get_list_prize(v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT p.id, p.name, CASE WHEN p.rate > 0 THEN p.rate || 'x' ELSE p.money::text END AS money, p.code, p.game_id,
           p.seq, p.display
    FROM loto.prize p WHERE nf(v_type) OR p.game_id = v_type ORDER BY p.game_id, p.seq, p.id;
END $$;

-- Terms with a prize not drawn yet (of game v_type), with the numbers drawn so far: Gn / Gn_IS_DRAW for prize seq n.
CREATE PROCEDURE thailan_get_random_not_draw(v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT m.id, m.status, m.game_id, fmt(m.vsysdate) AS vsysdate, fmt(m.date_start) AS date_start,
           fmt(m.date_end) AS date_end, fmt(m.date_random) AS date_random,
           max(d.number) FILTER (WHERE d.seq = 1) AS g1, max(d.number) FILTER (WHERE d.seq = 2) AS g2,
           max(d.number) FILTER (WHERE d.seq = 3) AS g3, max(d.number) FILTER (WHERE d.seq = 4) AS g4,
           max(d.number) FILTER (WHERE d.seq = 5) AS g5, max(d.number) FILTER (WHERE d.seq = 6) AS g6,
           max(d.number) FILTER (WHERE d.seq = 7) AS g7,
           coalesce(max(d.is_draw) FILTER (WHERE d.seq = 1), 0) AS g1_is_draw,
           coalesce(max(d.is_draw) FILTER (WHERE d.seq = 2), 0) AS g2_is_draw,
           coalesce(max(d.is_draw) FILTER (WHERE d.seq = 3), 0) AS g3_is_draw,
           coalesce(max(d.is_draw) FILTER (WHERE d.seq = 4), 0) AS g4_is_draw,
           coalesce(max(d.is_draw) FILTER (WHERE d.seq = 5), 0) AS g5_is_draw,
           coalesce(max(d.is_draw) FILTER (WHERE d.seq = 6), 0) AS g6_is_draw,
           coalesce(max(d.is_draw) FILTER (WHERE d.seq = 7), 0) AS g7_is_draw
    FROM loto.term m LEFT JOIN loto.draw d ON d.term_id = m.id
    WHERE (nf(v_type) OR m.game_id = v_type)
      AND EXISTS (SELECT 1 FROM loto.prize p WHERE p.game_id = m.game_id
                  AND NOT EXISTS (SELECT 1 FROM loto.draw x WHERE x.term_id = m.id AND x.seq = p.seq AND x.is_draw = 1))
    GROUP BY m.id ORDER BY m.id;
END $$;

-- Draws prize seq v_seq (every seq not drawn yet when '-1') of term v_random: a random number as long as the longest
-- match of the seq's prizes. Sales of the term stop ('1' -> '2'). Winners are recorded by THAILAN_UP_PRIZE.
CREATE PROCEDURE thailan_up_random_not_draw(v_random text, v_seq text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE m loto.term; n integer;
BEGIN
  SELECT * INTO m FROM loto.term WHERE id::text = v_random;
  IF NOT FOUND THEN
    OPEN p_result FOR SELECT '1' AS status, 'Term not found' AS msg;
    RETURN;
  ELSIF m.status = '3' THEN
    OPEN p_result FOR SELECT '2' AS status, 'The term is already drawn' AS msg;
    RETURN;
  END IF;
  INSERT INTO loto.draw (term_id, seq, number, is_draw, users, draw_date)
  SELECT m.id, p.seq, lpad(floor(random() * 10 ^ max(p.digits))::bigint::text, max(p.digits), '0'), 1, 'SYSTEM', now()
  FROM loto.prize p WHERE p.game_id = m.game_id AND (nf(v_seq) OR p.seq::text = v_seq)
  GROUP BY p.seq
  ON CONFLICT (term_id, seq) DO UPDATE SET number = coalesce(loto.draw.number, EXCLUDED.number), is_draw = 1,
    users = EXCLUDED.users, draw_date = now() WHERE loto.draw.is_draw = 0;
  GET DIAGNOSTICS n = ROW_COUNT;
  UPDATE loto.term SET status = CASE WHEN status = '1' THEN '2' ELSE status END, date_update = now(),
    result = (SELECT string_agg(d.number, '-' ORDER BY d.seq) FROM loto.draw d WHERE d.term_id = m.id AND d.is_draw = 1)
  WHERE id = m.id;
  OPEN p_result FOR
    SELECT '0' AS status, n || ' prize(s) drawn: ' || coalesce(result, '') AS msg FROM loto.term WHERE id = m.id;
END $$;

-- Records and pays the winners of prize seq v_type ('-1' every drawn seq) of term v_random ('-1' every closed term and
-- every term with a prize still unpaid).
CREATE PROCEDURE thailan_up_prize(v_random text, v_type text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE t record; n bigint := 0; terms integer := 0; waiting bigint;
BEGIN
  FOR t IN SELECT m.id FROM loto.term m
           WHERE CASE WHEN nf(v_random)
                      THEN m.status = '2' OR EXISTS (SELECT 1 FROM loto.winner w WHERE w.term_id = m.id AND w.status = '0')
                      ELSE m.id::text = v_random END
           ORDER BY m.id LOOP
    n := n + settle(t.id, CASE WHEN v_type ~ '^\d+$' THEN v_type::integer END);
    terms := terms + 1;
  END LOOP;
  IF terms = 0 AND NOT nf(v_random) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Term not found' AS msg;
    RETURN;
  END IF;
  SELECT count(*) INTO waiting FROM loto.winner w JOIN loto.term m ON m.id = w.term_id
  WHERE w.status = '0' AND CASE WHEN nf(v_random) THEN true ELSE m.id::text = v_random END;
  OPEN p_result FOR SELECT '0' AS status, n || ' new winner(s) in ' || terms || ' term(s); ' || waiting
                                          || ' prize(s) wait for an e-voucher' AS msg;
END $$;

-- Whether ticket code v_ticket is sold in term v_random: status '1' sold, '0' free.
CREATE PROCEDURE thailan_check_ticket_buy(v_ticket text, v_random text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT CASE WHEN count(k.id) > 0 THEN '1' ELSE '0' END AS status,
           CASE WHEN count(k.id) > 0 THEN 'The ticket is already bought' ELSE 'The ticket is free' END AS msg,
           count(k.id) AS total
    FROM loto.ticket k WHERE k.code = v_ticket AND k.term_id::text = v_random;
END $$;

-- The free ticket codes of term v_random still on sale (the pool the API loads into Redis when its key space is empty).
CREATE PROCEDURE thailan_get_free_ticket(v_random text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT f.code, f.term_id FROM loto.free_ticket f
    WHERE f.term_id::text = v_random AND f.is_buy = '0'
      AND NOT EXISTS (SELECT 1 FROM loto.ticket k WHERE k.term_id = f.term_id AND k.code = f.code)
    ORDER BY f.code;
END $$;

-- e-vouchers -----------------------------------------------------------------------------------------------------

-- A new e-voucher upload batch; answers its id.
CREATE PROCEDURE thailan_evoucher_in(v_name text, v_code text, v_users text, v_total_row text, v_total_money text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE b bigint;
BEGIN
  INSERT INTO loto.evoucher (name, code, users, total_row, total_money) VALUES (v_name, v_code, v_users, v_total_row, v_total_money)
  RETURNING id INTO b;
  OPEN p_result FOR SELECT b AS id, '0' AS status, 'Success' AS msg;
END $$;

-- called once per row of an array-bound upload, no cursor: one unused e-voucher of batch v_evoucher_id
CREATE PROCEDURE thailan_evoucher_detail_in(v_evoucher_id text, v_serial text, v_evoucher text, v_money text,
  v_expire_date text, v_create_date text) LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO loto.evoucher_detail (evoucher_id, serial, evoucher, money, expire_date, create_date)
  VALUES (CASE WHEN v_evoucher_id ~ '^\d+$' THEN v_evoucher_id::bigint END, v_serial, v_evoucher,
          CASE WHEN v_money ~ '^\d+(\.\d+)?$' THEN v_money::numeric END, ts(v_expire_date), coalesce(ts(v_create_date), now()));
END $$;

-- a health check of the database: v_typw is not used
CREATE PROCEDURE db_check(v_typw text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT '0' AS status, 'Success' AS msg, fmt(now()::timestamp) AS vsysdate,
           (SELECT count(*) FROM loto.term WHERE status = '1') AS open_terms;
END $$;
