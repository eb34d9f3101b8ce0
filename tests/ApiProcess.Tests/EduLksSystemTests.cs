/*
 * Drives the edu, luckySix, webservice, systemApi and happyCall routes end to end through the
 * shared ApiFactory host and asserts the JSON or SOAP answers they give. Rows that no route can
 * create are written straight into PostgreSQL by sql, which takes its connection string from the
 * host's own configuration, so the test and the routes use one database. SOAP callbacks are built
 * by soap and its wrapper mps, and Lucky Six players are registered and funded through userApi by
 * player. Draws are closed by calling the draw database function. Tests stay apart through random
 * tags and phone numbers, so they share the database without any cleanup.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace ApiProcess.Tests
{
    // edu, luckySix, webservice (MPS SOAP callbacks), systemApi and happyCall. None of them checks a token; the Lucky Six
    // players are userApi accounts made with their own token.
    [Collection("api")]
    public class EduLksSystemTests
    {
        /// <summary>
        /// The collection fixture that every helper posts through; sql also resolves the
        /// configuration from its services.
        /// </summary>
        private readonly ApiFactory api;
        /// <summary>
        /// xUnit passes in the one ApiFactory shared by the "api" collection.
        /// </summary>
        public EduLksSystemTests(ApiFactory api) { this.api = api; }

        /// <summary>
        /// Shared by every instance and test, so phone locks on it before drawing a number.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// The first 8 hex characters of a new GUID. These make service ids, logins, codes and
        /// transaction ids unique per run; for example, "L" + tag() gives a 9-character service id.
        /// </summary>
        private static string tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        /// <summary>
        /// "856" followed by 8 digits from 10000000 to 99999998, since the upper bound of Next is
        /// exclusive, giving an 11-character number.
        /// </summary>
        private static string phone() { lock (rnd) return "856" + rnd.Next(10000000, 99999999); }
        /// <summary>
        /// The UTC date shifted by days, in the dd/MM/yyyy form the routes both return and accept.
        /// today(7) is compared with a week-long course expiry, and today(-1) opens a report
        /// window.
        /// </summary>
        private static string today(int days = 0) { return DateTime.UtcNow.AddDays(days).ToString("dd/MM/yyyy"); }

        // rows no route makes (the edu catalogue, MPS keywords and content) and reads no route offers; first value back
        private string sql(string q, string schema = "public")
        {
            // A new connection for each call, opened on the same connection string the host reads,
            // so inserted rows are visible to the routes.
            using (NpgsqlConnection c = new NpgsqlConnection(api.Services.GetRequiredService<IConfiguration>()["webConfig:ConnectionString"]))
            {
                c.Open();
                // The package schema is searched before public, so unqualified names resolve there
                // first. The draw function is found in lks_pkg this way, and gift_send, users and
                // gift in api_pkg.
                new NpgsqlCommand("SET search_path TO " + schema + ", public", c).ExecuteNonQuery();
                // ExecuteScalar yields the first column of the first row. Convert.ToString turns
                // null or DBNull into "", so statements without RETURNING come back empty, and a
                // boolean comes back as "True".
                return Convert.ToString(new NpgsqlCommand(q, c).ExecuteScalar());
            }
        }

        // a SOAP call as MPS makes it (unprefixed child tags); the <return> text of the answer
        private string soap(string action, params string[] tagValue)
        {
            // A SOAP 1.1 envelope whose action element carries the ns2 prefix, while its children
            // stay unprefixed and without a namespace.
            StringBuilder x = new StringBuilder("<S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\"><S:Body><ns2:" + action + " xmlns:ns2=\"http://contentws/xsd\">");
            // Arguments are read in pairs of tag name and value and appended without XML escaping.
            // An odd count throws on the missing value.
            for (int i = 0; i < tagValue.Length; i += 2)
                x.Append("<" + tagValue[i] + ">" + tagValue[i + 1] + "</" + tagValue[i] + ">");
            x.Append("</ns2:" + action + "></S:Body></S:Envelope>");
            // Every action posts to /api/webservice/{action}/data as text/xml; .Result blocks
            // until the answer arrives.
            HttpResponseMessage r = api.CreateClient().PostAsync("/api/webservice/" + action + "/data", new StringContent(x.ToString(), Encoding.UTF8, "text/xml")).Result;
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            Assert.Equal("text/xml", r.Content.Headers.ContentType.MediaType);
            // Picks the single element named "return" in any namespace and gives back its text,
            // such as "0|success". Single throws if there is none or more than one.
            return XDocument.Parse(r.Content.ReadAsStringAsync().Result).Descendants().Single(e => e.Name.LocalName == "return").Value;
        }

        /// <summary>
        /// The subscription call with every field it needs. chargetime is the current UTC time as
        /// yyyyMMddHHmmss, the amount is fixed at 500, and transaction is a fresh tag so no two
        /// calls repeat it.
        /// </summary>
        private string mps(string action, string service, string msisdn, string param, string mode = "REAL", string command = "DK", string password = "mps@123")
        {
            return soap(action, "username", "mps", "password", password, "serviceid", service, "msisdn", msisdn, "chargetime", DateTime.UtcNow.ToString("yyyyMMddHHmmss"),
                "params", param, "mode", mode, "amount", "500", "command", command, "transaction", tag());
        }

        // a userApi account of the service, with coins and interests: its login
        private string player(string svc, string interests = "")
        {
            // The login is "p" plus a tag, which is unique per call.
            string users = "p" + tag();
            // Registers with a fresh phone number; the token in the answer authorises the two
            // updates that follow.
            JObject reg = api.post("userApi", "usersRegister", new { users, pass = "pw", msisdn = phone(), serviceId = svc, command = "REGIST", channel = "APP", role = "1", language = "0" });
            Assert.Equal("0", (string)reg["status"]);
            string token = (string)reg["token"];
            // Credits 100 coins under a fresh tranCode, and bets spend from this balance. A bet of
            // 10 coins over 2 draws leaves 80, the cash_coin the Lucky Six test expects.
            Assert.Equal("0", (string)api.post("userApi", "usersUpdateCoin", new { token, channel = "APP", userId = users, coin = "100", type = "1", tranCode = tag() })["status"]);
            // Interests are a comma-separated list of ids. The top-users test shows "1" coming
            // back as MUSIC and "2,3" as SPORT and TRAVEL.
            Assert.Equal("0", (string)api.post("userApi", "usersInterestsUpdate", new { token, channel = "APP", users, serviceId = svc, listInterests = interests })["status"]);
            return users;
        }

        private JObject bet(string users, string svc, string numbers, string money, string times)
        {
            // money is the stake per draw and times the number of draws. The answer carries
            // comma-separated listBetId and listRandomId, one entry per draw.
            return api.post("luckySix", "bet", new { users, serviceId = svc, listNumber = numbers, money, times });
        }

        // draws a Lucky Six draw now with the given numbers (in the order drawn) and settles its bets
        private void draw(string id, int from, int to)
        {
            // The range from..to is inclusive, so draw(id, 1, 35) sends "1,2,...,35": 35 numbers
            // in that order.
            string str = string.Join(",", Enumerable.Range(from, to - from + 1));
            // Calls lks_pkg's draw function and expects true, which sql renders as "True".
            Assert.Equal("True", sql("SELECT draw(" + id + ", '" + str + "')", "lks_pkg"));
        }

        private JObject buy(string msisdn, string courseId, string requestId = null, string otp = null, string serviceId = "1")
        {
            // Both steps use the EDU_WEEK code. The first call, without requestId and otp, asks
            // for a code; the second passes both to confirm payment.
            return api.post("edu", "buyCourse", new { users = msisdn, serviceId, courseId, codeBuy = "EDU_WEEK", requestId, otp });
        }

        [Fact]
        public void eduCatalogueAndLessonContent()
        {
            // A fresh service id, so the category tree returned holds only this test's rows.
            string svc = "E" + tag();
            // RETURNING id gives the new id as a string, which keys the child rows below.
            string cat = sql($"INSERT INTO edu_pkg.category (service_id, code, name) VALUES ('{svc}', '{svc}', 'Category') RETURNING id");
            string c1 = sql($"INSERT INTO edu_pkg.course (category_id, code, name) VALUES ({cat}, 'C1', 'First course') RETURNING id");
            // The second course gets no lessons, so its LIST_LESSON comes back as JSON null.
            sql($"INSERT INTO edu_pkg.course (category_id, code, name) VALUES ({cat}, 'C2', 'Second course')");
            string l1 = sql($"INSERT INTO edu_pkg.lesson (course_id, code, name, ord) VALUES ({c1}, 'L1', 'Lesson one', 1) RETURNING id");
            string l2 = sql($"INSERT INTO edu_pkg.lesson (course_id, code, name, ord) VALUES ({c1}, 'L2', 'Lesson two', 2) RETURNING id");
            sql($"INSERT INTO edu_pkg.vocabulary (lesson_id, name_global, name_local, spell) VALUES ({l1}, 'Hello', 'Bonjour', 'he-lo'), ({l1}, 'Bye', 'Salut', 'bai')");
            sql($"INSERT INTO edu_pkg.listen (lesson_id, name, content) VALUES ({l1}, 'Dialog', '/a.mp3'), ({l1}, 'Song', '/b.mp3')");
            string g1 = sql($"INSERT INTO edu_pkg.grammar (lesson_id, name) VALUES ({l1}, 'To be') RETURNING id");
            sql($"INSERT INTO edu_pkg.grammar (lesson_id, name) VALUES ({l1}, 'To have')");
            sql($"INSERT INTO edu_pkg.grammar_ex (grammar_id, name, content) VALUES ({g1}, 'I am', 'I am here'), ({g1}, 'You are', 'You are there')");
            sql($"INSERT INTO edu_pkg.question (lesson_id, name, answer_true, answer1, answer2) VALUES ({l1}, 'Q1', 'A', 'greeting', 'colour'), ({l1}, 'Q2', 'B', 'colour', 'farewell')");

            // Without users, no course counts as bought, so IS_LEARN is "0".
            JObject tree = api.post("edu", "getLessonOfCategory", new { serviceId = svc });
            Assert.Equal("0", (string)tree["status"]);
            JToken category = Assert.Single((JArray)tree["LIST_CATEGORY"]);
            Assert.Equal(svc, (string)category["CODE"]);
            JArray courses = (JArray)category["LIST_COURSE"];
            Assert.Equal(new[] { "First course", "Second course" }, courses.Select(c => (string)c["NAME"]));
            Assert.Equal("0", (string)courses[0]["IS_LEARN"]);
            Assert.Equal(new[] { "Lesson one", "Lesson two" }, courses[0]["LIST_LESSON"].Select(l => (string)l["NAME"]));
            // A course with no lessons yields null, not an empty array.
            Assert.Equal(JTokenType.Null, courses[1]["LIST_LESSON"].Type);
            // An unknown categoryCode answers status "1".
            Assert.Equal("1", (string)api.post("edu", "getLessonOfCategory", new { serviceId = svc, categoryCode = "none" })["status"]);

            // One request body is reused for all four content routes of lesson one.
            var lesson = new { serviceId = svc, lessonId = l1 };
            JObject voc = api.post("edu", "getContentOfVocabulary", lesson);
            Assert.Equal(new[] { "Hello|Bonjour|he-lo", "Bye|Salut|bai" }, voc["LIST_VOCABULARY"].Select(v => v["NAME_GLOBAL"] + "|" + v["NAME_LOCAL"] + "|" + v["SPELL"]));
            JObject listen = api.post("edu", "getContentOfListen", lesson);
            Assert.Equal(new[] { "Dialog|/a.mp3", "Song|/b.mp3" }, listen["LIST_LISTEN"].Select(v => v["NAME"] + "|" + v["CONTENT"]));
            JObject questions = api.post("edu", "getContentOfQuestion", lesson);
            // Only ANSWER1 of the two wrong answers is checked.
            Assert.Equal(new[] { "Q1|A|greeting", "Q2|B|colour" }, questions["LIST_QUESTION"].Select(v => v["NAME"] + "|" + v["ANSWER_TRUE"] + "|" + v["ANSWER1"]));

            // each grammar item carries its own examples; one without any has none (edu.cs:276 tested the grammar list)
            JObject grammar = api.post("edu", "getContentOfGrammar", lesson);
            Assert.Equal("0", (string)grammar["status"]);
            Assert.Equal(new[] { "To be", "To have" }, grammar["LIST_GRAMMAR"].Select(v => (string)v["NAME"]));
            Assert.Equal(new[] { "I am here", "You are there" }, grammar["LIST_GRAMMAR"][0]["LIST_GRAMMAR_EX"].Select(v => (string)v["CONTENT"]));
            Assert.Equal(JTokenType.Null, grammar["LIST_GRAMMAR"][1]["LIST_GRAMMAR_EX"].Type);

            // Lesson two has no vocabulary, so the route answers status "1" with "No data".
            JObject empty = api.post("edu", "getContentOfVocabulary", new { serviceId = svc, lessonId = l2 });
            Assert.Equal("1", (string)empty["status"]);
            Assert.Equal("No data", (string)empty["message"]);
        }

        [Fact]
        public void eduAnswersCourseHistoryAndRanking()
        {
            // code keeps this category apart; me buys and answers, while other only answers.
            string code = "H" + tag(), me = phone(), other = phone();
            // Service "1", because buy, getCourseHis and getRanking are all called with it.
            string cat = sql($"INSERT INTO edu_pkg.category (service_id, code, name) VALUES ('1', '{code}', 'History') RETURNING id");
            string c1 = sql($"INSERT INTO edu_pkg.course (category_id, code, name) VALUES ({cat}, 'C1', 'Two lessons') RETURNING id");
            // C1 has two lessons and C2 has one, so learning lesson A later gives C1 1 of 2, or 50
            // percent.
            string c2 = sql($"INSERT INTO edu_pkg.course (category_id, code, name) VALUES ({cat}, 'C2', 'One lesson') RETURNING id");
            string l1 = sql($"INSERT INTO edu_pkg.lesson (course_id, name) VALUES ({c1}, 'A') RETURNING id");
            string l2 = sql($"INSERT INTO edu_pkg.lesson (course_id, name) VALUES ({c1}, 'B') RETURNING id");
            sql($"INSERT INTO edu_pkg.lesson (course_id, name) VALUES ({c2}, 'C')");
            // Q1 and Q2 belong to lesson A and Q3 to lesson B; the mismatch is used to provoke
            // status "4".
            string q1 = sql($"INSERT INTO edu_pkg.question (lesson_id, name, answer_true) VALUES ({l1}, 'Q1', 'A') RETURNING id");
            string q2 = sql($"INSERT INTO edu_pkg.question (lesson_id, name, answer_true) VALUES ({l1}, 'Q2', 'B') RETURNING id");
            string q3 = sql($"INSERT INTO edu_pkg.question (lesson_id, name, answer_true) VALUES ({l2}, 'Q3', 'C') RETURNING id");

            // both courses bought through the gateway: OTP step, then the confirmation of a number the test armed
            foreach (string course in new[] { c1, c2 })
            {
                // Armed before each course, so the confirmation is paid; the unpaid test skips
                // this and gets "-12".
                ApiFactory.arm(me);
                JObject otp = buy(me, course);
                // Status "100" means a code was sent, together with the requestId to confirm with.
                Assert.Equal("100", (string)otp["status"]);
                JObject paid = buy(me, course, (string)otp["requestId"], "1234");
                Assert.Equal("0", (string)paid["status"]);
                Assert.Equal("success", (string)paid["message"]);
                Assert.Equal((string)otp["requestId"], (string)paid["requestId"]);
            }
            JObject his = api.post("edu", "getCourseHis", new { users = me, serviceId = "1", categoryCode = code });
            Assert.Equal("0", (string)his["status"]);
            // C2 is listed first. Both courses are bought (IS_LEARN 1) with no lesson learnt yet,
            // in the form NAME|IS_LEARN|TOTAL_LESSON|TOTAL_LESSON_LEARN.
            Assert.Equal(new[] { "One lesson|1|1|0", "Two lessons|1|2|0" }, his["LIST_COURSE_HIS"].Select(c => c["NAME"] + "|" + c["IS_LEARN"] + "|" + c["TOTAL_LESSON"] + "|" + c["TOTAL_LESSON_LEARN"]));
            // StartsWith, because the expiry may carry a time after the date a week ahead.
            Assert.StartsWith(today(7), (string)his["LIST_COURSE_HIS"][0]["EXP_DATE"]);
            // With users given, the catalogue marks both bought courses as IS_LEARN "1".
            JArray owned = (JArray)api.post("edu", "getLessonOfCategory", new { users = me, serviceId = "1", categoryCode = code })["LIST_CATEGORY"][0]["LIST_COURSE"];
            Assert.Equal(new[] { "1", "1" }, owned.Select(c => (string)c["IS_LEARN"]));

            // Builds an answer set for lesson A, with Q1 right and a chosen second question. The
            // upper-case field names are the ones the route reads.
            Func<string, string, object> answers = (users, second) => new { users, serviceId = "1", LESSON_ID = l1,
                ANSWER_LIST = new[] { new { QUESTION_ID = q1, ANSWER = "A", RESULT = "1", TIME = "3" }, new { QUESTION_ID = second, ANSWER = "B", RESULT = "1", TIME = "4" } } };
            JObject saved = api.post("edu", "getAnsweerOfQuestion", answers(me, q2));
            Assert.Equal("0", (string)saved["status"]);
            Assert.Equal("success", (string)saved["message"]);
            Assert.Equal("4", (string)api.post("edu", "getAnsweerOfQuestion", answers(other, q3))["status"]); // Q3 is not of lesson A
            // other answers Q1 right and Q2 wrong (RESULT 0), so it scores 1.
            Assert.Equal("0", (string)api.post("edu", "getAnsweerOfQuestion", new { users = other, serviceId = "1", LESSON_ID = l1,
                ANSWER_LIST = new[] { new { QUESTION_ID = q1, ANSWER = "A", RESULT = "1", TIME = "5" }, new { QUESTION_ID = q2, ANSWER = "C", RESULT = "0", TIME = "5" } } })["status"]);
            // Omitting ANSWER_LIST gives "-1" with "Err unknow".
            JObject noList = api.post("edu", "getAnsweerOfQuestion", new { users = me, serviceId = "1", LESSON_ID = l1 });
            Assert.Equal("-1", (string)noList["status"]);
            Assert.Equal("Err unknow", (string)noList["message"]);

            // Index 1 is "Two lessons" by the order shown above; lesson A is now learnt, so 1 of 2
            // gives 50.
            JToken learnt = api.post("edu", "getCourseHis", new { users = me, serviceId = "1", categoryCode = code })["LIST_COURSE_HIS"][1];
            Assert.Equal("1|50", learnt["TOTAL_LESSON_LEARN"] + "|" + learnt["PERCENT"]);

            // me has two right answers and other one, so the scores are 2 and 1, and me has the
            // lower SEQ.
            JObject ranking = api.post("edu", "getRanking", new { users = me, serviceId = "1" });
            Assert.Equal("0", (string)ranking["status"]);
            JToken mine = ranking["LIST_RANKING"].Single(r => (string)r["USERS"] == me), theirs = ranking["LIST_RANKING"].Single(r => (string)r["USERS"] == other);
            Assert.Equal("2|1", mine["TOTAL_SCORE"] + "|" + theirs["TOTAL_SCORE"]);
            Assert.True((int)mine["SEQ"] < (int)theirs["SEQ"]);
            // MSISDN equals users here, because the login is the phone number itself.
            Assert.Equal(me, (string)mine["MSISDN"]);
        }

        [Fact]
        public void eduBuyCourseSendsTheOtpThenAnswersUnpaid()
        {
            string me = phone();
            // Not armed, so the OTP step succeeds but the confirmation is refused.
            JObject otp = buy(me, "1");
            Assert.Equal("100", (string)otp["status"]);
            Assert.False(string.IsNullOrEmpty((string)otp["requestId"]));

            JObject unpaid = buy(me, "1", (string)otp["requestId"], "1234");
            // The message must match exactly, including its trailing space.
            Assert.Equal("-12", (string)unpaid["status"]);
            Assert.Equal("Not enough money ", (string)unpaid["message"]);
            Assert.Equal("-14", (string)buy(me, "1", "not-given", "1234")["status"]);   // a request the gateway never gave
            Assert.Equal("-1", (string)buy(me, "1", serviceId: "999999")["status"]);       // no gateway for the service
            // Nothing was bought, so the history answers status "1".
            Assert.Equal("1", (string)api.post("edu", "getCourseHis", new { users = me, serviceId = "1" })["status"]);
        }

        [Fact]
        public void luckySixBetsListsTotalsAndTopUsers()
        {
            string svc = "L" + tag();
            // a has interests "1" and b has "2,3"; both start with 100 coins.
            string a = player(svc, "1"), b = player(svc, "2,3");
            // Numbers may be space-separated and unsorted; they come back sorted in
            // listNumberSort. Two draws at 10 coins each cost 20, leaving 80.
            JObject betA = bet(a, svc, "6 5 4 3 2 1", "10", "2");
            Assert.Equal("0", (string)betA["status"]);
            Assert.Equal(2, ((string)betA["listBetId"]).Split(',').Length);
            Assert.Equal("0|80", betA["bet_coin"] + "|" + betA["cash_coin"]);
            // b spends 5 x 2 = 10 and has 90 left, so the 100-coin bet below is refused with "4".
            JObject betB = bet(b, svc, "42,43,44,45,46,47", "5", "2");
            Assert.Equal("0", (string)betB["status"]);
            Assert.Equal("4", (string)bet(b, svc, "1,2,3,4,5,6", "100", "1")["status"]);      // more than the coins left
            Assert.Equal("2", (string)bet(b, svc, "1,2,3", "5", "1")["status"]);              // not 6 numbers
            // A login that does not exist answers "1".
            Assert.Equal("1", (string)bet("nobody" + tag(), svc, "1,2,3,4,5,6", "5", "1")["status"]);

            // a's first draw gives 1..35 (a wins, last number 6th: 10 x 10000), the second 7..41; b's numbers never come
            string[] drawsA = ((string)betA["listRandomId"]).Split(',');
            // 1..35 contains all of a's numbers.
            draw(drawsA[0], 1, 35);
            // b's draws and a's second draw are closed with 7..41, which holds none of 1..6 or
            // 42..47, so all of these bets lose. Distinct and the filter keep any draw id from
            // being drawn twice when the bets share one.
            foreach (string id in ((string)betB["listRandomId"]).Split(',').Append(drawsA[1]).Distinct().Where(id => id != drawsA[0]))
                draw(id, 7, 41);

            // every bet shows its own player (luckySix.cs:109-124 read row 0)
            JObject list = api.post("luckySix", "getListBet", new { serviceId = svc });
            Assert.Equal("0", (string)list["status"]);
            // Newest first: b's two bets, then a's, so index 3 is a's first, winning bet.
            Assert.Equal(new[] { b, b, a, a }, list["listBet"].Select(x => (string)x["users"]));
            JToken won = list["listBet"][3];
            // Sorted numbers, a stake of 10, a win of 100000, and randomStatus "1" for a closed
            // draw.
            Assert.Equal("1,2,3,4,5,6|10|100000|1", won["listNumberSort"] + "|" + won["moneyBet"] + "|" + won["moneyWin"] + "|" + won["randomStatus"]);
            Assert.StartsWith("1,2,3,4,5,6,7,", (string)won["randomResult"]);
            // isWin "1" keeps only a's one winning bet.
            Assert.Single((JArray)api.post("luckySix", "getListBet", new { users = a, serviceId = svc, isWin = "1" })["listBet"]);
            // top "1" limits the list to a single row.
            Assert.Single((JArray)api.post("luckySix", "getListBet", new { serviceId = svc, top = "1" })["listBet"]);

            // A window of 7 days; a has one win and one loss, both dated today.
            JObject totalA = api.post("luckySix", "getTotalBet", new { users = a, serviceId = svc, totalDay = "7" });
            Assert.Equal("0", (string)totalA["status"]);
            Assert.Equal(today() + "|1|1", string.Join(";", totalA["listTotalBet"].Select(t => t["date"] + "|" + t["betWin"] + "|" + t["betLost"])));
            // Without totalDay, b still gets its row: no wins and two losses.
            Assert.Equal("0|2", string.Join(";", api.post("luckySix", "getTotalBet", new { users = b, serviceId = svc })["listTotalBet"].Select(t => t["betWin"] + "|" + t["betLost"])));

            // the winner first; each player with its own interests (luckySix.cs:208 fetched the caller's)
            JObject top = api.post("luckySix", "getTopUsersBet", new { users = b, serviceId = svc, top = "10" });
            Assert.Equal("0", (string)top["status"]);
            // top "10" sets 10 rows per page, giving page 1 of 1 for two players.
            Assert.Equal("10|1|1", top["rowsOnPage"] + "|" + top["seqPage"] + "|" + top["totalPage"]);
            Assert.Equal(new[] { a, b }, top["listProfile"].Select(p => (string)p["users"]));
            Assert.Equal(new[] { "MUSIC" }, top["listProfile"][0]["listInterests"].Select(i => (string)i["code"]));
            Assert.Equal(new[] { "SPORT", "TRAVEL" }, top["listProfile"][1]["listInterests"].Select(i => (string)i["code"]));

            // and with the gifts it received (luckySix.cs:225 fetched the caller's): a rose from a to b, written here, as
            // usersGiftSend needs an MPS service, which this test's service is not
            sql($"INSERT INTO gift_send (user_send, user_receved, gift_id, pay_type) SELECT x.id, y.id, g.id, 'COIN' FROM users x, users y, gift g WHERE x.users = '{a}' AND y.users = '{b}' AND g.code = 'ROSE'", "api_pkg");
            // The answer must be the same whoever asks: a has received nothing and b has the rose.
            foreach (string caller in new[] { a, b })
            {
                top = api.post("luckySix", "getTopUsersBet", new { users = caller, serviceId = svc, top = "10" });
                // JSON null becomes a null object through ToObject<object>.
                Assert.Null(top["listProfile"][0]["listGift"].ToObject<object>());
                Assert.Equal(new[] { "ROSE" }, top["listProfile"][1]["listGift"].Select(g => (string)g["code"]));
            }
        }

        [Fact]
        public void luckySixDrawLookup()
        {
            // A player with no interests; only draw lookups matter here.
            string svc = "L" + tag(), c = player(svc);
            // 43..48 lie outside 1..35, so the first draw loses. The second draw stays open.
            string[] draws = ((string)bet(c, svc, "43,44,45,46,47,48", "5", "2")["listRandomId"]).Split(',');
            draw(draws[0], 1, 35);

            JObject drawn = api.post("luckySix", "getRandomById", new { randomId = draws[0] });
            Assert.Equal(draws[0] + "|1", drawn["id"] + "|" + drawn["status"]);
            // randomStr keeps the order in which the numbers were drawn.
            Assert.Equal(string.Join(",", Enumerable.Range(1, 35)), (string)drawn["randomStr"]);
            JObject open = api.post("luckySix", "getRandomById", new { randomId = draws[1] });
            // An open draw has status "0" and an empty randomStr.
            Assert.Equal("0|", open["status"] + "|" + open["randomStr"]);
            // Each draw spans exactly five minutes from dateStart to dateEnd, both in dd/MM/yyyy
            // HH:mm:ss.
            Assert.Equal(TimeSpan.FromMinutes(5), DateTime.ParseExact((string)open["dateEnd"], "dd/MM/yyyy HH:mm:ss", null) - DateTime.ParseExact((string)open["dateStart"], "dd/MM/yyyy HH:mm:ss", null));
            // An unknown id yields an answer whose id is null.
            Assert.Null((string)api.post("luckySix", "getRandomById", new { randomId = "0" })["id"]);

            JObject one = api.post("luckySix", "getListRandom", new { randomId = draws[1] });
            Assert.Equal("0", (string)one["status"]);
            Assert.Equal(draws[1], (string)Assert.Single((JArray)one["listRandom"])["id"]);
            // Filtering on status "0" lists open draws only: the second draw but not the closed
            // first.
            JArray openOnes = (JArray)api.post("luckySix", "getListRandom", new { status = "0" })["listRandom"];
            Assert.Contains(draws[1], openOnes.Select(r => (string)r["id"]));
            Assert.DoesNotContain(draws[0], openOnes.Select(r => (string)r["id"]));
            // An unknown id answers status "1" here.
            Assert.Equal("1", (string)api.post("luckySix", "getListRandom", new { randomId = "0" })["status"]);
        }

        [Fact]
        public void luckySixDailyReport()
        {
            string svc = "L" + tag(), d = player(svc);
            // Two draws at 7 coins each, 14 in all, neither closed.
            Assert.Equal("0", (string)bet(d, svc, "43,44,45,46,47,48", "7", "2")["status"]);
            // The window runs from yesterday to today and holds only today's bets.
            JObject report = api.post("luckySix", "reportTotalBuyDate", new { users = d, serviceId = svc, fromDate = today(-1), toDate = today() });
            Assert.Equal("0", (string)report["status"]);
            JToken day = Assert.Single((JArray)report["listOfDate"]);
            // One day row: 2 bets, 0 won, 2 not won, 14 coins staked, and the 100 credited by
            // player counted as both money and coins bought.
            Assert.Equal(today() + "|2|0|2|14|0|100|100|0|0", string.Join("|", new[] { "date", "totalBet", "totalBetWin", "totalBetNotWin", "totalCoins", "totalCoinsWin",
                "totalMoneyBuy", "totalCoinsBuy", "totalMoneyChange", "totalCoinsChange" }.Select(f => (string)day[f])));
            Assert.Equal("1", (string)api.post("luckySix", "reportTotalBuyDate", new { users = d, serviceId = svc })["status"]); // 01/01/1990 by default
        }

        [Fact]
        public void mpsSubscriptionNotices()
        {
            // The number without its "856" prefix: 8 digits.
            string n = phone().Substring(3);
            // params "0" registers and "1" cancels, as the checks that follow show.
            Assert.Equal("0|success", mps("subRequest", "DAILY", "0" + n, "0"));                       // written with the prefix
            // Mode CHECK only asks for the state; "5" means the number is registered, even when
            // asked with the prefix.
            Assert.Equal("5|Already registered", mps("subCheckBuy1Time", "DAILY", "856" + n, "0", "CHECK"));
            // After the cancel, the check answers "0|success" and a second cancel gets "6".
            Assert.Equal("0|success", mps("subRequest", "DAILY", "856" + n, "1"));
            Assert.Equal("0|success", mps("subCheckBuy1Time", "DAILY", "856" + n, "0", "CHECK"));
            Assert.Equal("6|Not registered", mps("subRequest", "DAILY", "856" + n, "1"));
            // Wrong credentials are refused with "1" before anything else is done.
            Assert.Equal("1|Invalid username or password", mps("subRequest", "DAILY", "856" + n, "0", password: "wrong"));

            // The USSD variant uses servicename and transactionId tags plus one extra tag, and
            // answers a bare "0". The check that follows shows it registered the number to WEEKLY.
            Assert.Equal("0", soap("subUssdRequest", "username", "mps", "password", "mps@123", "servicename", "WEEKLY", "msisdn", "856" + n, "chargetime", "20240101000000",
                "params", "0", "mode", "REAL", "amount", "3000", "transactionId", tag(), "other_and_more", "ussd"));
            Assert.Equal("5|Already registered", mps("subCheckBuy1Time", "WEEKLY", "856" + n, "0", "CHECK"));
        }

        [Fact]
        public void mpsChargeResultIsQueuedThenRecorded()
        {
            string m = phone();
            // A fresh number, not yet registered to WEEKLY.
            Assert.Equal("0|success", mps("subCheckBuy1Time", "WEEKLY", m, "0", "CHECK"));
            // The charge result answers a bare "0" at once; the registration follows later, hence
            // the polling below.
            Assert.Equal("0", mps("resultRequest", "WEEKLY", m, "0"));
            // chargeProcess hands it to PROCESS_SMS_CHARGE, which registers the charged number to the package
            string check = "";
            // Up to 50 tries, sleeping 100 ms after each, so about five seconds in all before the
            // assert fails.
            for (int i = 0; i < 50 && check != "5|Already registered"; i++, Thread.Sleep(100))
                check = mps("subCheckBuy1Time", "WEEKLY", m, "0", "CHECK");
            Assert.Equal("5|Already registered", check);
        }

        [Fact]
        public void mpsKeywordAndContentPull()
        {
            string t = tag(), m = phone();
            // The tag keeps other runs' keywords from matching. reply goes to non-subscribers and
            // reply_sub to subscribers, as the next calls show.
            sql($"INSERT INTO mps_pkg.ws_keyword (service_id, keyword, reply, reply_sub) VALUES (1, 'K{t}', 'Join {t}', 'Member {t}')");
            sql($"INSERT INTO mps_pkg.ws_content (service_id, params, msg) VALUES (1, 'P{t}', 'Content {t}')");
            // A lower-case keyword followed by another word still matches.
            Assert.Equal("0|Join " + t, mps("proKeyWord", "DAILY", m, "0", command: "k" + t + " now"));
            Assert.Equal("0|success", mps("subRequest", "DAILY", m, "0"));
            // Once the number is subscribed, the same keyword gets reply_sub.
            Assert.Equal("0|Member " + t, mps("proKeyWord", "DAILY", m, "0", command: "K" + t));
            Assert.Equal("7|Invalid keyword", mps("proKeyWord", "DAILY", m, "0", command: "X" + t));

            // contentRequest uses mode GET and a transid tag; params selects the content row.
            string[] pull = { "username", "mps", "password", "mps@123", "serviceid", "DAILY", "msisdn", m, "params", "P" + t, "mode", "GET", "amount", "0", "transid", tag() };
            Assert.Equal("0|Content " + t, soap("contentRequest", pull));
            // Index 3 holds the password value.
            pull[3] = "wrong";
            Assert.Equal("0", soap("contentRequest", pull));   // refused: no content, the code answers a bare 0
        }

        [Fact]
        public void mpsZodiacChange()
        {
            // A random sub-service id, so the stored sign can be read back by msisdn and
            // sub_service_id.
            string m = phone(), sub = "Z" + tag();
            // Sends one sign change with the given credentials; params carries the sign.
            Func<string, string, string, string, string> change = (action, user, pass, sign) =>
                soap(action, "username", user, "password", pass, "subServiceId", sub, "msisdn", m, "params", sign);
            // A sign is accepted by name and by number; after the second call the stored zodiac_id
            // is 6.
            Assert.Equal("0|success", change("changeZodiacNew", "horo", "horo@123", "leo"));
            Assert.Equal("0|success", change("changeZodiacNew", "horo", "horo@123", "6"));
            Assert.Equal("6", sql($"SELECT zodiac_id FROM horo_pkg.sub_zodiac WHERE msisdn = '{m}' AND sub_service_id = '{sub}'"));
            // An unknown name is refused with "3".
            Assert.Equal("3|Invalid zodiac", change("changeZodiacNew", "horo", "horo@123", "dragon"));

            // changeZodiac takes its own credentials and writes to norbebex_pkg, where Pisces is
            // stored as 12.
            Assert.Equal("0|success", change("changeZodiac", "norbebex", "norbebex@123", "Pisces"));
            Assert.Equal("12", sql($"SELECT zodiac_id FROM norbebex_pkg.sub_zodiac WHERE msisdn = '{m}' AND sub_service_id = '{sub}'"));
            // The other action's credentials are refused here with "1".
            Assert.Equal("1|Invalid username or password", change("changeZodiac", "horo", "horo@123", "Pisces"));
        }

        [Fact]
        public void systemChargeThroughTheBccsGateway()
        {
            string m = phone();
            // Not armed, so the charge is refused with "2".
            JObject unpaid = api.post("systemApi", "systemCharge", new { msisdn = m, serviceId = "1", money = "1000", isRenew = "0" });
            Assert.Equal("2|Not enough money", unpaid["status"] + "|" + unpaid["message"]);
            ApiFactory.arm(m);
            // Armed first, so this charge succeeds.
            JObject paid = api.post("systemApi", "systemCharge", new { msisdn = m, serviceId = "1", money = "1000", isRenew = "1" });
            Assert.Equal("0|success", paid["status"] + "|" + paid["message"]);
            // Both attempts are logged in order, with error codes 401 and then 0.
            Assert.Equal("401,0", sql($"SELECT string_agg(err_code, ',' ORDER BY id) FROM api_pkg.sys_log_charge WHERE msisdn = '{m}'"));
            // A service with no gateway answers "-1" with "Err unknow".
            JObject noService = api.post("systemApi", "systemCharge", new { msisdn = m, serviceId = "999999", money = "1000", isRenew = "0" });
            Assert.Equal("-1|Err unknow", noService["status"] + "|" + noService["message"]);
        }

        [Fact]
        public void happyCallSearchCode()
        {
            // Expects rows already present in the database for this number: three codes, listed in
            // descending order.
            JObject all = api.post("happyCall", "searchCode", new { users = "85512345678", serviceId = "1" });
            Assert.Equal("0", (string)all["status"]);
            Assert.Equal(new[] { "HC100003", "HC100002", "HC100001" }, all["listHappCall"].Select(c => (string)c["code"]));
            JToken won = all["listHappCall"][1];
            // The middle row is subscribed, a winner and of type CALL.
            Assert.Equal("85512345678|1|1|CALL", won["msisdn"] + "|" + won["isSub"] + "|" + won["isWin"] + "|" + won["type"]);

            // The first 10 characters of sysdate serve as the from and to dates below; only
            // HC100002 falls on that day.
            string day = ((string)won["sysdate"]).Substring(0, 10);
            // winType "1" keeps only the winning code.
            Assert.Equal("HC100002", (string)Assert.Single((JArray)api.post("happyCall", "searchCode", new { users = "85512345678", serviceId = "1", winType = "1" })["listHappCall"])["code"]);
            Assert.Equal("HC100001", (string)Assert.Single((JArray)api.post("happyCall", "searchCode", new { users = "85512345678", serviceId = "1", code = "HC100001" })["listHappCall"])["code"]);
            Assert.Equal("HC100002", (string)Assert.Single((JArray)api.post("happyCall", "searchCode", new { users = "85512345678", serviceId = "1", fromDate = day, toDate = day })["listHappCall"])["code"]);
            // A number with no rows answers "1" with "No data".
            JObject none = api.post("happyCall", "searchCode", new { users = "85500000000", serviceId = "1" });
            Assert.Equal("1|No data", none["status"] + "|" + none["message"]);
        }
    }
}
