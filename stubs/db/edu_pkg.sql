-- Stand-in for the Oracle package EDU_PKG (edu controller): its plain tables and procedures on PostgreSQL.
-- Every input is text ('-1' or NULL = no filter), the cursor p_result is the last argument.
-- Catalogue: category > course > lesson > vocabulary, listen, grammar (> grammar_ex), question.
-- A user (the msisdn, v_users) learns a course while a purchase of it (user_course) is unexpired; answers count
-- for the ranking (one per user and question, the last one kept).
DROP SCHEMA IF EXISTS edu_pkg CASCADE;
CREATE SCHEMA edu_pkg;
SET search_path = edu_pkg, public;

CREATE TABLE category (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, service_id text, code text, name text, description text,
  introduction text, icon_path text, logo_paht text, is_delete text DEFAULT '0');
-- days: how long a purchase lasts when the package bought is not in sub_service
CREATE TABLE course (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, category_id bigint, code text, name text, description text,
  introduction text, icon_path text, logo_paht text, days integer DEFAULT 30, is_delete text DEFAULT '0');
CREATE TABLE lesson (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, course_id bigint, code text, name text, description text,
  introduction text, icon_path text, logo_paht text, ord integer DEFAULT 0, is_delete text DEFAULT '0');
CREATE TABLE vocabulary (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, lesson_id bigint, name_global text, name_local text,
  description_global text, description_local text, introduction_global text, introduction_local text, content text,
  content_type text, example text, spell text, picture text, is_delete text DEFAULT '0');
CREATE TABLE listen (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, lesson_id bigint, name text, description text,
  introduction_global text, introduction_local text, picture text, content text, content_type text,
  is_delete text DEFAULT '0');
CREATE TABLE grammar (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, lesson_id bigint, name text, description text, introduction text,
  picture text, is_delete text DEFAULT '0');
CREATE TABLE grammar_ex (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, grammar_id bigint, name text, description text,
  introduction text, picture text, content text, content_type text, is_delete text DEFAULT '0');
CREATE TABLE question (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, lesson_id bigint, name text, description text, icon_path text,
  content text, content_type text, question_type text, answer_true text, answer1 text, answer2 text, answer3 text,
  answer4 text, is_delete text DEFAULT '0');
-- the MPS sub-service codes a course is sold with (codeBuy of buyCourse) and the days each one gives
CREATE TABLE sub_service (code text, service_id text, days integer, price numeric, PRIMARY KEY (code, service_id));
CREATE TABLE user_course (
  id bigint GENERATED ALWAYS AS IDENTITY PRIMARY KEY, users text, service_id text, course_id bigint,
  sub_service_code text, buy_date timestamp DEFAULT now(), exp_date timestamp, UNIQUE (users, service_id, course_id));
CREATE TABLE user_answer (
  users text, service_id text, lesson_id bigint, question_id bigint, answer text, result text, time_sec numeric,
  vsysdate timestamp DEFAULT now(), PRIMARY KEY (users, service_id, question_id));

-- the lessons of a service with their course and category ('-1' service = every service)
CREATE VIEW lesson_tree AS
  SELECT l.id AS lesson_id, l.course_id, c.category_id, g.service_id
  FROM lesson l JOIN course c ON c.id = l.course_id JOIN category g ON g.id = c.category_id
  WHERE l.is_delete = '0' AND c.is_delete = '0' AND g.is_delete = '0';

CREATE PROCEDURE category_get(v_users text, v_serviceid text, v_categorycode text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT g.id, g.code, g.name, g.description, g.introduction, g.icon_path, g.logo_paht, g.service_id
    FROM category g
    WHERE g.is_delete = '0' AND (nf(v_serviceid) OR g.service_id = v_serviceid)
      AND (nf(v_categorycode) OR g.code = v_categorycode)
    ORDER BY g.id;
END $$;

-- is_learn '1' and expdate when v_users holds an unexpired purchase of the course
CREATE PROCEDURE course_get(v_users text, v_serviceid text, v_categoryid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT c.id, c.code, c.name, c.description, c.introduction,
           CASE WHEN u.exp_date > now() THEN '1' ELSE '0' END AS is_learn,
           CASE WHEN u.exp_date > now() THEN fmt(u.exp_date) END AS expdate,
           c.icon_path, c.logo_paht, c.category_id
    FROM course c JOIN category g ON g.id = c.category_id AND g.is_delete = '0'
    LEFT JOIN user_course u ON u.course_id = c.id AND u.users = v_users AND u.service_id = g.service_id
    WHERE c.is_delete = '0' AND (nf(v_serviceid) OR g.service_id = v_serviceid)
      AND (nf(v_categoryid) OR c.category_id::text = v_categoryid)
    ORDER BY c.id;
END $$;

CREATE PROCEDURE lesson_get(v_users text, v_serviceid text, v_courseid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT l.id, l.code, l.name, l.description, l.introduction, l.icon_path, l.logo_paht, l.course_id
    FROM lesson l JOIN lesson_tree t ON t.lesson_id = l.id
    WHERE (nf(v_serviceid) OR t.service_id = v_serviceid) AND (nf(v_courseid) OR l.course_id::text = v_courseid)
    ORDER BY l.course_id, l.ord, l.id;
END $$;

CREATE PROCEDURE vocabulary_get(v_users text, v_serviceid text, v_lessonid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT v.id, v.name_global, v.name_local, v.description_global, v.description_local, v.introduction_global,
           v.introduction_local, v.content, v.content_type, v.example, v.spell, v.picture, v.lesson_id
    FROM vocabulary v JOIN lesson_tree t ON t.lesson_id = v.lesson_id
    WHERE v.is_delete = '0' AND (nf(v_serviceid) OR t.service_id = v_serviceid)
      AND (nf(v_lessonid) OR v.lesson_id::text = v_lessonid)
    ORDER BY v.lesson_id, v.id;
END $$;

CREATE PROCEDURE listen_get(v_users text, v_serviceid text, v_lessonid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT s.id, s.name, s.description, s.introduction_global, s.introduction_local, s.picture, s.content,
           s.content_type, s.lesson_id
    FROM listen s JOIN lesson_tree t ON t.lesson_id = s.lesson_id
    WHERE s.is_delete = '0' AND (nf(v_serviceid) OR t.service_id = v_serviceid)
      AND (nf(v_lessonid) OR s.lesson_id::text = v_lessonid)
    ORDER BY s.lesson_id, s.id;
END $$;

CREATE PROCEDURE grammar_get(v_users text, v_serviceid text, v_lessonid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT r.id, r.name, r.description, r.introduction, r.picture, r.lesson_id
    FROM grammar r JOIN lesson_tree t ON t.lesson_id = r.lesson_id
    WHERE r.is_delete = '0' AND (nf(v_serviceid) OR t.service_id = v_serviceid)
      AND (nf(v_lessonid) OR r.lesson_id::text = v_lessonid)
    ORDER BY r.lesson_id, r.id;
END $$;

CREATE PROCEDURE grammar_ex_get(v_users text, v_serviceid text, v_grammarid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT e.id, e.name, e.description, e.introduction, e.picture, e.content, e.content_type, e.grammar_id
    FROM grammar_ex e JOIN grammar r ON r.id = e.grammar_id AND r.is_delete = '0'
    JOIN lesson_tree t ON t.lesson_id = r.lesson_id
    WHERE e.is_delete = '0' AND (nf(v_serviceid) OR t.service_id = v_serviceid)
      AND (nf(v_grammarid) OR e.grammar_id::text = v_grammarid)
    ORDER BY e.grammar_id, e.id;
END $$;

CREATE PROCEDURE question_get(v_users text, v_serviceid text, v_lessonid text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT q.id, q.name, q.description, q.icon_path, q.content, q.content_type, q.question_type, q.answer_true,
           q.answer1, q.answer2, q.answer3, q.answer4
    FROM question q JOIN lesson_tree t ON t.lesson_id = q.lesson_id
    WHERE q.is_delete = '0' AND (nf(v_serviceid) OR t.service_id = v_serviceid)
      AND (nf(v_lessonid) OR q.lesson_id::text = v_lessonid)
    ORDER BY q.lesson_id, q.id;
END $$;

-- the items of an answer list 'QUESTION_ID;ANSWER;RESULT;TIME$...', parts = how many ';' fields the item has
CREATE FUNCTION answers(v text) RETURNS TABLE (question_id text, answer text, result text, time_sec text, parts integer)
LANGUAGE sql IMMUTABLE AS $$
  SELECT split_part(a, ';', 1), split_part(a, ';', 2), split_part(a, ';', 3), split_part(a, ';', 4),
         array_length(string_to_array(a, ';'), 1)
  FROM unnest(string_to_array(v, '$')) AS a $$;

-- v_questionInfo: QUESTION_ID;ANSWER;RESULT;TIME joined by '$' (RESULT '1' = right, '0' = wrong, TIME in seconds);
-- every item must be a question of the lesson, else nothing is stored. The user's answer to a question is replaced.
CREATE PROCEDURE question_update(v_users text, v_serviceid text, v_lessonid text, v_questioninfo text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE svc text; bad integer;
BEGIN
  SELECT t.service_id INTO svc FROM lesson_tree t
  WHERE t.lesson_id::text = v_lessonid AND (nf(v_serviceid) OR t.service_id = v_serviceid);
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid users' AS message;
    RETURN;
  ELSIF svc IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Lesson not found' AS message;
    RETURN;
  ELSIF v_questioninfo IS NULL THEN
    OPEN p_result FOR SELECT '3' AS status, 'No answer' AS message;
    RETURN;
  END IF;
  SELECT count(*) INTO bad FROM answers(v_questioninfo) i
  WHERE i.parts <> 4 OR i.result NOT IN ('0', '1') OR i.time_sec !~ '^\d+(\.\d+)?$'
     OR NOT EXISTS (SELECT 1 FROM question q WHERE q.id::text = i.question_id AND q.lesson_id::text = v_lessonid
                    AND q.is_delete = '0');
  IF bad > 0 THEN
    OPEN p_result FOR SELECT '4' AS status, 'Invalid answer list' AS message;
    RETURN;
  END IF;
  INSERT INTO user_answer (users, service_id, lesson_id, question_id, answer, result, time_sec)
    SELECT DISTINCT ON (i.question_id) v_users, svc, v_lessonid::bigint, i.question_id::bigint, i.answer, i.result,
           i.time_sec::numeric
    FROM answers(v_questioninfo) i
  ON CONFLICT (users, service_id, question_id) DO UPDATE
    SET lesson_id = excluded.lesson_id, answer = excluded.answer, result = excluded.result,
        time_sec = excluded.time_sec, vsysdate = now();
  OPEN p_result FOR SELECT '0' AS status, 'success' AS message;
END $$;

-- called after the MPS charge: the package v_subserviceCode gives its days (the course's own days when it is not a
-- package of the service); an unexpired purchase is extended, an expired one starts again now
CREATE PROCEDURE course_buy(v_users text, v_serviceid text, v_courseid text, v_subservicecode text,
  INOUT p_result refcursor) LANGUAGE plpgsql AS $$
DECLARE svc text; d integer;
BEGIN
  SELECT g.service_id, c.days INTO svc, d FROM course c JOIN category g ON g.id = c.category_id AND g.is_delete = '0'
  WHERE c.id::text = v_courseid AND c.is_delete = '0' AND (nf(v_serviceid) OR g.service_id = v_serviceid);
  IF nf(v_users) THEN
    OPEN p_result FOR SELECT '1' AS status, 'Invalid users' AS message;
    RETURN;
  ELSIF svc IS NULL THEN
    OPEN p_result FOR SELECT '2' AS status, 'Course not found' AS message;
    RETURN;
  END IF;
  d := coalesce((SELECT s.days FROM sub_service s WHERE s.code = v_subservicecode AND s.service_id = svc), d, 30);
  INSERT INTO user_course (users, service_id, course_id, sub_service_code, exp_date)
  VALUES (v_users, svc, v_courseid::bigint, v_subservicecode, now() + make_interval(days => d))
  ON CONFLICT (users, service_id, course_id) DO UPDATE
    SET sub_service_code = excluded.sub_service_code, buy_date = now(),
        exp_date = greatest(user_course.exp_date, now()) + make_interval(days => d);
  OPEN p_result FOR SELECT '0' AS status, 'success' AS message;
END $$;

-- the courses v_users bought (expired ones too, is_learn '0'), with the lessons answered out of the course's lessons
CREATE PROCEDURE course_get_his(v_users text, v_serviceid text, v_categorycode text, INOUT p_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT c.id, c.code, c.name, c.description, c.introduction,
           CASE WHEN u.exp_date > now() THEN '1' ELSE '0' END AS is_learn, fmt(u.exp_date) AS expdate,
           c.icon_path, c.logo_paht, c.category_id, n.total_lesson, n.total_lesson_learn,
           CASE WHEN n.total_lesson = 0 THEN 0 ELSE round(n.total_lesson_learn * 100.0 / n.total_lesson) END AS percent
    FROM user_course u JOIN course c ON c.id = u.course_id AND c.is_delete = '0'
    JOIN category g ON g.id = c.category_id AND g.is_delete = '0'
    CROSS JOIN LATERAL (
      SELECT count(*) AS total_lesson,
             count(*) FILTER (WHERE EXISTS (SELECT 1 FROM user_answer a WHERE a.lesson_id = l.id
                                            AND a.users = u.users AND a.service_id = u.service_id)) AS total_lesson_learn
      FROM lesson l WHERE l.course_id = c.id AND l.is_delete = '0') n
    WHERE u.users = v_users AND (nf(v_serviceid) OR u.service_id = v_serviceid)
      AND (nf(v_categorycode) OR g.code = v_categorycode)
    ORDER BY u.buy_date DESC, c.id;
END $$;

-- users of the service ranked by right answers (then by less time); the profile comes from the userApi account
CREATE PROCEDURE get_top_user(v_users text, v_serviceid text, INOUT p_result refcursor) LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_result FOR
    SELECT row_number() OVER (ORDER BY s.total_score DESC, s.total_time, s.users) AS seq, p.id AS users_id, s.users,
           coalesce(p.msisdn, s.users) AS msisdn, s.service_id, p.fullname, to_char(p.birthday, 'DD/MM/YYYY') AS birthday,
           p.picture, s.total_score
    FROM (SELECT a.users, a.service_id, count(*) FILTER (WHERE a.result = '1') AS total_score,
                 sum(a.time_sec) AS total_time
          FROM user_answer a WHERE nf(v_serviceid) OR a.service_id = v_serviceid
          GROUP BY a.users, a.service_id) s
    LEFT JOIN LATERAL (SELECT x.id, x.msisdn, x.fullname, x.birthday, x.picture FROM api_pkg.users x
                       WHERE x.users = s.users AND x.serviceid = s.service_id LIMIT 1) p ON true
    ORDER BY seq;
END $$;

-- seed: the rows a job needs to start (service '1': one category, two courses, their lessons and content)
INSERT INTO category (service_id, code, name, description, introduction, icon_path, logo_paht) VALUES
  ('1', 'ENGLISH', 'English', 'English for everyone', 'Learn English step by step', '/img/edu/english.png', '/img/edu/english_logo.png');
INSERT INTO course (category_id, code, name, description, introduction, icon_path, logo_paht, days) VALUES
  (1, 'EN_BASIC', 'English basics', 'First words and sentences', 'Greetings, numbers, the verb to be', '/img/edu/basic.png', '/img/edu/basic_logo.png', 30),
  (1, 'EN_TRAVEL', 'English for travel', 'Words for the road', 'Airport, hotel, restaurant', '/img/edu/travel.png', '/img/edu/travel_logo.png', 30);
INSERT INTO lesson (course_id, code, name, description, introduction, icon_path, logo_paht, ord) VALUES
  (1, 'L1', 'Greetings', 'Say hello', 'Hello, goodbye, thank you', '/img/edu/l1.png', '/img/edu/l1_logo.png', 1),
  (1, 'L2', 'Numbers', 'Count to ten', 'One to ten', '/img/edu/l2.png', '/img/edu/l2_logo.png', 2),
  (2, 'T1', 'At the airport', 'Check in', 'Passport, ticket, gate', '/img/edu/t1.png', '/img/edu/t1_logo.png', 1);
INSERT INTO vocabulary (lesson_id, name_global, name_local, description_global, description_local, introduction_global,
  introduction_local, content, content_type, example, spell, picture) VALUES
  (1, 'Hello', 'សួស្តី', 'A greeting', 'ការស្វាគមន៍', 'Used to greet', 'ប្រើសម្រាប់ស្វាគមន៍', '/audio/hello.mp3', 'AUDIO', 'Hello, how are you?', '/həˈloʊ/', '/img/edu/hello.png'),
  (1, 'Thank you', 'អរគុណ', 'Thanks', 'ការអរគុណ', 'Used to thank', 'ប្រើសម្រាប់អរគុណ', '/audio/thanks.mp3', 'AUDIO', 'Thank you very much.', '/θæŋk juː/', '/img/edu/thanks.png'),
  (2, 'One', 'មួយ', 'The number 1', 'លេខ ១', 'Counting', 'ការរាប់', '/audio/one.mp3', 'AUDIO', 'One apple.', '/wʌn/', '/img/edu/one.png');
INSERT INTO listen (lesson_id, name, description, introduction_global, introduction_local, picture, content, content_type) VALUES
  (1, 'Meeting a friend', 'Two friends say hello', 'Listen and repeat', 'ស្តាប់ ហើយនិយាយតាម', '/img/edu/friends.png', '/audio/meeting.mp3', 'AUDIO'),
  (3, 'Boarding call', 'The gate announcement', 'Listen to the gate number', 'ស្តាប់លេខច្រកចេញ', '/img/edu/gate.png', '/audio/boarding.mp3', 'AUDIO');
INSERT INTO grammar (lesson_id, name, description, introduction, picture) VALUES
  (1, 'The verb to be', 'I am, you are, he is', 'Present tense of to be', '/img/edu/tobe.png');
INSERT INTO grammar_ex (grammar_id, name, description, introduction, picture, content, content_type) VALUES
  (1, 'I am', 'First person', 'I am a student.', '/img/edu/iam.png', 'I am a student.', 'TEXT'),
  (1, 'She is', 'Third person', 'She is a teacher.', '/img/edu/sheis.png', 'She is a teacher.', 'TEXT');
INSERT INTO question (lesson_id, name, description, icon_path, content, content_type, question_type, answer_true,
  answer1, answer2, answer3, answer4) VALUES
  (1, 'Q1', 'Choose the greeting', '/img/edu/q1.png', 'Which word is a greeting?', 'TEXT', '1', 'A', 'Hello', 'Table', 'Blue', 'Run'),
  (1, 'Q2', 'Choose the thanks', '/img/edu/q2.png', 'What do you say when someone helps you?', 'TEXT', '1', 'B', 'Goodbye', 'Thank you', 'Sorry', 'Yes'),
  (2, 'Q3', 'Count', '/img/edu/q3.png', 'What comes after one?', 'TEXT', '1', 'C', 'Three', 'Zero', 'Two', 'Ten');
INSERT INTO sub_service (code, service_id, days, price) VALUES ('EDU_WEEK', '1', 7, 1000), ('EDU_MONTH', '1', 30, 3000);
