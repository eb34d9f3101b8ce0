/*
 * Integration tests that drive the subscription, coin, mini-game and news actions over HTTP
 * through the shared ApiFactory fixture, then check status codes and fields in the JSON answers.
 * Each test makes its own random numbers, codes and service ids, then sends fields through call(),
 * which adds the caller's token, channel and a default language. Charges run in two calls: a first
 * that returns an OTP step or a request id, then a second that carries it. The tests expect a
 * charge made after ApiFactory.arm(m) to succeed where the same charge before it got -12. Rows
 * that no action writes, and the OTP itself, are read or written straight in PostgreSQL through
 * sql().
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace ApiProcess.Tests
{
    // subApi, newsWeb and newsSms on the seeded MPS service 1 (its gateway is the billing stand-in on 127.0.0.1:5080),
    // each test with its own numbers, codes and service ids.
    [Collection("api")]
    public class SubNewsTests
    {
        /// <summary>
        /// Seeded service id used in the fields of every test except the web, SMS and lottery news
        /// tests; "999999" stands in the negative cases as a service the tests expect to be
        /// unknown.
        /// </summary>
        private const string sv = "1";
        /// <summary>
        /// Fixture shared by the "api" collection and passed in by xUnit; xUnit runs tests in one
        /// collection one after another, so the newest-first lists below see no rows from a
        /// concurrent test.
        /// </summary>
        private readonly ApiFactory api;
        public SubNewsTests(ApiFactory api) { this.api = api; }

        /// <summary>
        /// Random is not thread-safe, so each use of it in this class takes a lock on it.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// The first 8 hex characters of a new GUID make codes, tags and service ids unique per
        /// run; for example, "N" + uid() gives a 9-character tag such as "N3f9a01c2".
        /// </summary>
        private static string uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        /// <summary>
        /// "856" followed by Next(100000000, 999999999), whose upper bound is exclusive, gives a
        /// 12-digit number such as "856123456789".
        /// </summary>
        private static string msisdn() { lock (rnd) return "856" + rnd.Next(100000000, 999999999); }
        /// <summary>
        /// Local date shifted by the given number of days, in the dd/MM/yyyy form the actions take;
        /// the tests use day(-1) to day(1) as a window around today and day(1) or later as a window
        /// with no rows.
        /// </summary>
        private static string day(int days) { return DateTime.Now.AddDays(days).ToString("dd/MM/yyyy"); }

        // an action with the caller's token, its channel and the standard fields
        private JObject call(string controller, string action, string[] tok, object fields)
        {
            // tok[0] is the token and tok[1] the channel. The tests expect status 35 both for a
            // made-up token and for a real token sent on the other channel.
            JObject body = JObject.FromObject(fields);
            body["token"] = tok[0];
            body["channel"] = tok[1];
            // The language is set only when the fields lack one, so newsGetById can still ask for
            // "1".
            if (body["language"] == null) body["language"] = "0";
            return api.post(controller, action, body.ToString());
        }

        /// <summary>
        /// Admin token paired with the WEB channel it was issued for.
        /// </summary>
        private string[] admin() { return new[] { api.adminToken("WEB"), "WEB" }; }

        // registers an end user named after its number and logs it in
        private string[] user(string m)
        {
            // The number serves as both the user name and the msisdn, with the fixed password
            // "p1", on the APP channel with the USER role.
            object acc = new { command = "REGIST", users = m, pass = "p1", msisdn = m, serviceId = sv, channel = "APP", role = "USER", language = "0" };
            // The test fails here if registration does not answer "0", for example when the random
            // number is already registered.
            Assert.Equal("0", (string)api.post("userApi", "usersRegister", acc)["status"]);
            // Logs in with the same credentials; the token it returns is paired with "APP", the
            // channel it was issued on.
            JObject login = api.post("userApi", "usersRegister", new { command = "LOGIN", users = m, pass = "p1", serviceId = sv, channel = "APP", language = "0" });
            Assert.Equal("0", (string)login["status"]);
            return new[] { (string)login["token"], "APP" };
        }

        // rows no action writes (prizes paid, draw results) and the OTP texted to a user are read/written directly
        private static object sql(string text, params object[] args)
        {
            // Opens a new connection on each call, using the ConnectionString from the webConfig
            // settings, and disposes it when the using block ends.
            using (NpgsqlConnection conn = new NpgsqlConnection(ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "ConnectionString")))
            {
                conn.Open();
                using (NpgsqlCommand cmd = new NpgsqlCommand(text, conn))
                {
                    // Each parameter is added without a name, so Npgsql binds the parameters to
                    // $1, $2 and so on in the order given, with the type taken from the CLR value,
                    // such as DateTime for the lottery days.
                    foreach (object a in args) cmd.Parameters.Add(new NpgsqlParameter { Value = a });
                    // Returns the first column of the first row, or null when there is none;
                    // callers ignore the result of the INSERT statements.
                    return cmd.ExecuteScalar();
                }
            }
        }

        // the OTP texted to the number, as the database keeps it
        private static string otpOf(string m) { return (string)sql("SELECT otp FROM loto.otp WHERE users = $1 AND status = '0' ORDER BY id DESC LIMIT 1", m); }

        /// <summary>
        /// Takes one field from each element of a JSON array as strings, in order, so Assert.Equal
        /// can compare whole lists. A missing or JSON-null list gives an empty array. For example,
        /// [{"ID":"7"},{"ID":"5"}] with "ID" gives { "7", "5" }.
        /// </summary>
        private static string[] values(JToken list, string field)
        {
            return list == null || list.Type == JTokenType.Null ? new string[0] : list.Select(x => (string)x[field]).ToArray();
        }

        [Fact]
        public void subscriptionStatusAndListsAfterAnMpsRegistration()
        {
            string[] a = admin();
            string m = msisdn();
            object q = new { msisdn = m, serviceId = sv };
            // Before any registration, the test expects status 1 from the status check and from
            // the sub-service list.
            Assert.Equal("1", (string)call("subApi", "subCheckStatus", a, q)["status"]);
            JObject r = call("subApi", "subGetList", a, q);
            Assert.Equal("-1", (string)r["status"]);   // no rows: the action has no "No data" answer
            Assert.Equal("1", (string)call("subApi", "subGetListsubServiceCode", a, q)["status"]);

            // the OTP kept in the database, then the gateway's answer: unpaid, or paid through the tests' relay
            object step = new { msisdn = m, serviceId = sv, subServiceCode = "DAILY|500" };
            // A first call with no OTP answers 100, the OTP step; otpOf then reads the newest row
            // for the number that has status '0'.
            Assert.Equal("100", (string)call("subApi", "mpsRequest", a, step)["responseCode"]);
            r = call("subApi", "mpsRequest", a, new { msisdn = m, serviceId = sv, subServiceCode = "DAILY|500", otp = otpOf(m) });
            // The right OTP reaches the gateway before arm(m), so the charge gets -12.
            Assert.Equal("-12", (string)r["responseCode"]);
            Assert.Equal("Not enough money", (string)r["message"]);
            // A new OTP is requested before the retry, and otpOf picks it as the row with the
            // highest id.
            Assert.Equal("100", (string)call("subApi", "mpsRequest", a, step)["responseCode"]);
            ApiFactory.arm(m);
            r = call("subApi", "mpsRequest", a, new { msisdn = m, serviceId = sv, subServiceCode = "DAILY|500", otp = otpOf(m) });
            Assert.Equal("0", (string)r["responseCode"]);
            Assert.Equal("Success", (string)r["message"]);
            // An unknown token is turned away with 35 before any OTP step.
            r = call("subApi", "mpsRequest", new[] { "made-up", "WEB" }, step);
            Assert.Equal("35", (string)r["responseCode"]);
            Assert.Equal("Token is invalid or expired", (string)r["message"]);
            // MPS then tells the program of the subscriptions (webservice/subRequest), which registers the number
            foreach (string code in new[] { "DAILY", "WEEKLY" })
            {
                // One subRequest SOAP notice per sub-service code, each with command DK and a
                // fresh transaction id from uid(); it is posted to the webservice endpoint with no
                // token.
                string notice = "<S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\"><S:Body><subRequest><username>mps</username><password>mps@123</password><serviceid>" + code
                    + "</serviceid><msisdn>" + m + "</msisdn><chargetime>20260101000000</chargetime><params>0</params><mode>REAL</mode><amount>500</amount><command>DK</command><transaction>" + uid() + "</transaction></subRequest></S:Body></S:Envelope>";
                // Uses a plain client from the factory, since the notice is raw XML and not the
                // JSON that api.post sends; .Result blocks until the reply arrives, and the test
                // expects "0|success" in its body.
                Assert.Contains("0|success", api.CreateClient().PostAsync("/api/webservice/subRequest/data", new StringContent(notice, Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result);
            }

            // After both notices, the number reads as Subscribed.
            r = call("subApi", "subCheckStatus", a, q);
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("Subscribed", (string)r["message"]);
            r = call("subApi", "subGetList", a, q);
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("success", (string)r["message"]);
            // One row for each of the two notices; the first row reports SMS as its register
            // channel and SUB as its service code.
            Assert.Equal(2, ((JArray)r["list"]).Count);
            JToken first = r["list"][0];
            Assert.Equal(m, (string)first["msisdn"]);
            Assert.Equal("1", (string)first["isactive"]);
            Assert.Equal("SMS", (string)first["registerChannel"]);
            Assert.Equal("SUB", (string)first["serviceCode"]);
            Assert.Equal(sv, (string)first["serviceId"]);
            r = call("subApi", "subGetListsubServiceCode", a, q);
            Assert.Equal("0", (string)r["status"]);
            // The sub-service codes come back in the order the notices were sent.
            Assert.Equal(new[] { "DAILY", "WEEKLY" }, values(r["listSubServiceCode"], "subServiceCode"));
            Assert.Equal("SMS", (string)r["listSubServiceCode"][0]["channelRegister"]);

            // An unknown service gets status 2 from the status check.
            Assert.Equal("2", (string)call("subApi", "subCheckStatus", a, new { msisdn = m, serviceId = "999999" })["status"]);
            // The admin token sent on the APP channel gets 35, so the channel has to match the
            // channel the token was issued for.
            Assert.Equal("35", (string)call("subApi", "subGetList", new[] { a[0], "APP" }, q)["status"]);
        }

        [Fact]
        public void mpsChargeWithTheOtpKeptInTheDatabase()
        {
            string m = msisdn();
            // Both the token and the channel go out as JSON null, since this action is called
            // without logging in.
            string[] none = { null, null };
            object step = new { msisdn = m, serviceId = sv, subServiceCode = "C10" };
            // The OTP step without authentication answers 100 and asks for the OTP and the
            // requestID.
            JObject r = call("subApi", "mpsRequestNotAuthen151080", none, step);
            Assert.Equal("100", (string)r["responseCode"]);
            Assert.Equal("OTP sent, send the request again with the OTP and the requestID", (string)r["message"]);
            string otp = otpOf(m);

            // The wrong OTP is chosen to differ from the real one: "000000", or "111111" when the
            // real OTP happens to be "000000".
            r = call("subApi", "mpsRequestNotAuthen151080", none, new { msisdn = m, serviceId = sv, subServiceCode = "C10", otp = otp == "000000" ? "111111" : "000000" });
            Assert.Equal("4", (string)r["responseCode"]);
            Assert.Equal("Wrong OTP", (string)r["message"]);
            // the right OTP reaches the gateway, which finds no money
            r = call("subApi", "mpsRequestNotAuthen151080", none, new { msisdn = m, serviceId = sv, subServiceCode = "C10", otp });
            // The right OTP reaches the gateway, which is not yet armed, so the charge gets -12.
            Assert.Equal("-12", (string)r["responseCode"]);
            Assert.Equal("Not enough money", (string)r["message"]);
            // The test expects 8001 when the same OTP is sent again after it was used for a
            // charge.
            Assert.Equal("8001", (string)call("subApi", "mpsRequestNotAuthen151080", none, new { msisdn = m, serviceId = sv, subServiceCode = "C10", otp })["responseCode"]);

            // A fresh OTP step, read back from the database, then arm(m) before the charge, which
            // then succeeds.
            Assert.Equal("100", (string)call("subApi", "mpsRequestNotAuthen151080", none, step)["responseCode"]);
            otp = otpOf(m);
            ApiFactory.arm(m);
            r = call("subApi", "mpsRequestNotAuthen151080", none, new { msisdn = m, serviceId = sv, subServiceCode = "C10", otp });
            Assert.Equal("0", (string)r["responseCode"]);
            Assert.Equal("Success", (string)r["message"]);
        }

        [Fact]
        public void buyCoinsAndANewsThroughTheGateway()
        {
            string m = msisdn();
            string[] t = user(m);
            // The first buyCoins call, without an OTP, answers 100 with a requestId that the
            // charge must echo.
            JObject r = call("subApi", "buyCoins", t, new { users = m, serviceId = sv, codeCoins = "C10" });
            Assert.Equal("100", (string)r["status"]);
            string requestId = (string)r["requestId"];
            Assert.False(string.IsNullOrEmpty(requestId));
            // Unlike mpsRequest, this test sends the fixed OTP "1234" and does not read it from
            // the database.
            object charge = new { users = m, serviceId = sv, codeCoins = "C10", otp = "1234", requestId };
            r = call("subApi", "buyCoins", t, charge);
            Assert.Equal("-12", (string)r["status"]);
            // The expected message ends in a space, and the comparison is exact.
            Assert.Equal("Not enough money ", (string)r["message"]);
            // A requestId that was never issued gets -14.
            Assert.Equal("-14", (string)call("subApi", "buyCoins", t, new { users = m, serviceId = sv, codeCoins = "C10", otp = "1234", requestId = "r" + uid() })["status"]);
            // The failed charge leaves no history, so listHisCoins gets status 1.
            Assert.Equal("1", (string)call("subApi", "listHisCoins", t, new { users = m, serviceId = sv })["status"]);
            ApiFactory.arm(m);
            // The same charge, with the same requestId, is sent again after arm(m) and succeeds,
            // so the requestId stays usable after a failed charge.
            r = call("subApi", "buyCoins", t, charge);
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal(requestId, (string)r["requestId"]);
            // Exactly one history row: 10 coins for 1000 money, type 1.
            JToken his = Assert.Single((JArray)call("subApi", "listHisCoins", t, new { users = m, serviceId = sv })["listHisCoin"]);
            Assert.Equal("10", (string)his["coins"]);
            Assert.Equal("1000", (string)his["money"]);
            Assert.Equal("1", (string)his["type"]);

            // The admin inserts a news item with a unique CODE; its newsId is what the user buys.
            string newsId = (string)call("newsWeb", "newsInsert", admin(), new { serviceId = sv, CODE = "B" + uid(), NAME_LOCAL = "Paid news", CONTENT = "text" })["newsId"];
            object buy = new { users = m, serviceId = sv, newsId, codeBuy = "DAILY" };
            // newsBuy follows the same steps as buyCoins: 100 with a requestId, then -12 before
            // arm(m).
            r = call("newsWeb", "newsBuy", t, buy);
            Assert.Equal("100", (string)r["status"]);
            requestId = (string)r["requestId"];
            object pay = new { users = m, serviceId = sv, newsId, codeBuy = "DAILY", otp = "1234", requestId };
            Assert.Equal("-12", (string)call("newsWeb", "newsBuy", t, pay)["status"]);
            // The unpaid buy leaves the user with no news, so newsGetByUsers gets status 1.
            Assert.Equal("1", (string)call("newsWeb", "newsGetByUsers", t, new { serviceId = sv, users = m })["status"]);
            ApiFactory.arm(m);
            r = call("newsWeb", "newsBuy", t, pay);
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal(requestId, (string)r["requestId"]);
            // After the paid buy, the user's list holds just that news item, by ID.
            Assert.Equal(new[] { newsId }, values(call("newsWeb", "newsGetByUsers", t, new { serviceId = sv, users = m })["listNews"], "ID"));
            // The user's APP token sent on the WEB channel gets 35.
            Assert.Equal("35", (string)call("newsWeb", "newsBuy", new[] { t[0], "WEB" }, buy)["status"]);
        }

        [Fact]
        public void coinWalletUpdateChangeAndLists()
        {
            string m = msisdn();
            string[] t = user(m);
            // Type 2 lists the exchange codes EX1000 and EX5000; type 1, two lines further on,
            // lists the purchase codes C10 and C50.
            JObject r = call("subApi", "listChangeCoins", t, new { serviceId = sv, type = "2" });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal(new[] { "EX1000", "EX5000" }, values(r["listChangeCoin"], "codeCoins"));
            Assert.Equal("Airtime 1000", (string)r["listChangeCoin"][0]["name"]);
            Assert.Equal(new[] { "C10", "C50" }, values(call("subApi", "listChangeCoins", t, new { serviceId = sv, type = "1" })["listChangeCoin"], "codeCoins"));
            // An unknown service gets status 1 from the code list.
            Assert.Equal("1", (string)call("subApi", "listChangeCoins", t, new { serviceId = "999999" })["status"]);

            object exchange = new { users = m, serviceId = sv, codeCoins = "EX1000", type = "2" };
            r = call("subApi", "changeCoins", t, exchange);
            // A new user has no coins, so the exchange gets status 3.
            Assert.Equal("3", (string)r["status"]);
            Assert.Equal("Not enough coins", (string)r["message"]);
            // Adds 25 coins as type 1.
            Assert.Equal("0", (string)call("subApi", "updateCoins", t, new { users = m, serviceId = sv, totalCoins = "25", type = "1" })["status"]);
            // The exchange takes 20 coins (the history below shows -20), leaving 25 - 20 = 5, so
            // the second exchange gets status 3 again.
            Assert.Equal("0", (string)call("subApi", "changeCoins", t, exchange)["status"]);
            Assert.Equal("3", (string)call("subApi", "changeCoins", t, exchange)["status"]);
            // An unknown code gets status 2.
            Assert.Equal("2", (string)call("subApi", "changeCoins", t, new { users = m, serviceId = sv, codeCoins = "NONE" })["status"]);
            // With 5 coins left, a type 2 update of 10 gets status 3.
            Assert.Equal("3", (string)call("subApi", "updateCoins", t, new { users = m, serviceId = sv, totalCoins = "10", type = "2" })["status"]);
            // An update with no totalCoins gets status 4.
            Assert.Equal("4", (string)call("subApi", "updateCoins", t, new { users = m, serviceId = sv, type = "1" })["status"]);

            // History comes back newest first: the exchange row (-20 coins, type 2, 1000 money)
            // and then the update row (25 coins, type 1, empty money).
            r = call("subApi", "listHisCoins", t, new { users = m, serviceId = sv, fromDate = day(-1), toDate = day(1) });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal(new[] { "-20", "25" }, values(r["listHisCoin"], "coins"));
            Assert.Equal(new[] { "2", "1" }, values(r["listHisCoin"], "type"));
            Assert.Equal(new[] { "1000", "" }, values(r["listHisCoin"], "money"));
            Assert.Equal(m, (string)r["listHisCoin"][0]["users"]);
            // Filtering on type 1 leaves only the 25-coin update.
            Assert.Equal(new[] { "25" }, values(call("subApi", "listHisCoins", t, new { users = m, serviceId = sv, type = "1" })["listHisCoin"], "coins"));
            // A fromDate of tomorrow matches no rows, so the answer is status 1.
            Assert.Equal("1", (string)call("subApi", "listHisCoins", t, new { users = m, serviceId = sv, fromDate = day(1) })["status"]);
            Assert.Equal("35", (string)call("subApi", "updateCoins", new[] { "made-up", "APP" }, new { users = m, serviceId = sv, totalCoins = "5", type = "1" })["status"]);
        }

        [Fact]
        public void sendMtAndTopup()
        {
            string[] a = admin();
            string m = msisdn(), text = "Hello " + uid();
            // subSendMt queues the text, and the test finds the row in api_pkg.mt_queue with short
            // code 1515.
            JObject r = call("subApi", "subSendMt", a, new { msisdn = m, serviceId = sv, message = text });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("1515", (string)sql("SELECT short_code FROM api_pkg.mt_queue WHERE msisdn = $1 AND message = $2", m, text));
            // An unknown service gets status 2, and a call with no message gets status 1.
            Assert.Equal("2", (string)call("subApi", "subSendMt", a, new { msisdn = m, serviceId = "999999", message = text })["status"]);
            Assert.Equal("1", (string)call("subApi", "subSendMt", a, new { msisdn = m, serviceId = sv })["status"]);

            // subTopup queues a row in api_pkg.topup_queue.
            Assert.Equal("0", (string)call("subApi", "subTopup", a, new { msisdn = m, serviceId = sv, money = "5000", message = text })["status"]);
            // The unboxing cast needs the money column to come back as decimal.
            Assert.Equal(5000m, (decimal)sql("SELECT money FROM api_pkg.topup_queue WHERE msisdn = $1 AND message = $2", m, text));
            // A money value of 0 gets status 3 with "Invalid money".
            r = call("subApi", "subTopup", a, new { msisdn = m, serviceId = sv, money = "0" });
            Assert.Equal("3", (string)r["status"]);
            Assert.Equal("Invalid money", (string)r["message"]);
            // The admin token sent on the APP channel gets 35.
            Assert.Equal("35", (string)call("subApi", "subTopup", new[] { a[0], "APP" }, new { msisdn = m, serviceId = sv, money = "5000" })["status"]);
        }

        [Fact]
        public void wordMiniGamePlayTopAndWins()
        {
            // Two players, so the ranking below can be checked between them.
            string ma = msisdn(), mb = msisdn();
            string[] ta = user(ma), tb = user(mb);
            // Each check starts a play and returns a word, a description, a playId and a playKey;
            // an update must carry the matching playId and playKey.
            JObject play = call("subApi", "playGameCheck", ta, new { users = ma, serviceId = sv });
            Assert.Equal("0", (string)play["status"]);
            Assert.False(string.IsNullOrEmpty((string)play["word"]));
            Assert.False(string.IsNullOrEmpty((string)play["description"]));
            string playId = (string)play["playId"], playKey = (string)play["playKey"];
            // A wrong key gets status 2, and the right key records a score of 30.
            Assert.Equal("2", (string)call("subApi", "playGameUpdate", ta, new { playId, playKey = "wrong", score = "30" })["status"]);
            Assert.Equal("0", (string)call("subApi", "playGameUpdate", ta, new { playId, playKey, score = "30" })["status"]);
            // Sending the same play a second time gets status 3.
            JObject r = call("subApi", "playGameUpdate", ta, new { playId, playKey, score = "30" });
            Assert.Equal("3", (string)r["status"]);
            Assert.Equal("Play already finished", (string)r["message"]);
            // An update without a playId gets status 1.
            Assert.Equal("1", (string)call("subApi", "playGameUpdate", ta, new { playKey, score = "30" })["status"]);
            // a play sent without a score counts 0
            play = call("subApi", "playGameCheck", ta, new { users = ma, serviceId = sv });
            // A play with no score leaves ma's total at 30 + 0 = 30.
            Assert.Equal("0", (string)call("subApi", "playGameUpdate", ta, new { playId = (string)play["playId"], playKey = (string)play["playKey"] })["status"]);
            play = call("subApi", "playGameCheck", tb, new { users = mb, serviceId = sv });
            // mb scores 10.
            Assert.Equal("0", (string)call("subApi", "playGameUpdate", tb, new { playId = (string)play["playId"], playKey = (string)play["playKey"], score = "10" })["status"]);
            // An unknown service gets status 2 from playGameCheck.
            Assert.Equal("2", (string)call("subApi", "playGameCheck", tb, new { users = mb, serviceId = "999999" })["status"]);

            // top is set high so that both numbers make the list, whatever other scores fall in
            // the window.
            r = call("subApi", "playTop", ta, new { fromdate = day(-1), todate = day(1), serviceId = sv, top = "1000000" });
            Assert.Equal("0", (string)r["status"]);
            string[] top = values(r["listTop"], "msisdn");
            // ma, with 30, must appear and rank above mb, with 10.
            Assert.True(Array.IndexOf(top, ma) >= 0 && Array.IndexOf(top, ma) < Array.IndexOf(top, mb));
            Assert.Equal("30", (string)r["listTop"][Array.IndexOf(top, ma)]["totalScore"]);
            Assert.Equal("10", (string)r["listTop"][Array.IndexOf(top, mb)]["totalScore"]);
            // A window that starts in two days has no plays, so the answer is status 1.
            Assert.Equal("1", (string)call("subApi", "playTop", ta, new { fromdate = day(2), todate = day(3), serviceId = sv })["status"]);

            // prizes are paid by a job outside this repository: the test writes two
            sql("INSERT INTO mini_game_pkg.wins (msisdn, service_id, vsysdate, status, err_code, money, transcode, transamount, transfee) VALUES ($1, '1', now() - interval '1 hour', '1', '0', 5000, 'T1', 5000, 0), ($1, '1', now(), '1', '0', 2000, 'T2', 2000, 0)", ma);
            // Both inserted wins fall inside the window; the list comes back newest first, T2 and
            // then T1.
            r = call("subApi", "getWin", ta, new { fromdate = day(-1), todate = day(1), serviceId = sv, msisdn = ma });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal(new[] { "T2", "T1" }, values(r["list"], "transCode"));
            Assert.Equal(new[] { "2000", "5000" }, values(r["list"], "money"));
            // top 1 keeps only the newest win, T2.
            Assert.Equal(new[] { "T2" }, values(call("subApi", "getWin", ta, new { serviceId = sv, msisdn = ma, top = "1" })["list"], "transCode"));
            // mb has no wins, so the answer is status 1.
            Assert.Equal("1", (string)call("subApi", "getWin", ta, new { serviceId = sv, msisdn = mb })["status"]);
            // A made-up token gets 35.
            Assert.Equal("35", (string)call("subApi", "getWin", new[] { "made-up", "APP" }, new { msisdn = ma })["status"]);
        }

        [Fact]
        public void serviceNewsTreeReadFlagsSearchAndSms()
        {
            string[] a = admin();
            // The unique tag is used as CODE and in every name, so the name search finds only
            // these rows; the unique creator and province do the same for the lists by user and by
            // province.
            string m = msisdn(), tag = "N" + uid(), creator = "c" + uid(), province = "P" + uid();
            string[] t = user(m);
            // Top-level news item with no PARENT_ID; the next two inserts make it their parent.
            JObject r = call("newsWeb", "newsInsert", a, new { users = creator, serviceId = sv, CODE = tag, NAME_LOCAL = tag + " top", NAME_GLOBAL = "Top", CONTENT = "top text" });
            Assert.Equal("0", (string)r["status"]);
            string p = (string)r["newsId"];
            string c1 = (string)call("newsWeb", "newsInsert", a, new
            {
                users = creator, serviceId = sv, PARENT_ID = p, CODE = tag, NAME_LOCAL = tag + " one", NAME_GLOBAL = "One", PROVINCE_ID = province,
                INTRODUCTION_GLOBAL2 = "intro2", CONTENT_GLOBAL = "content", CONTENT_GLOBAL1 = "content1", CONTENT_GLOBAL2 = "content2", CONTENT = "one text"
            })["newsId"];
            string c2 = (string)call("newsWeb", "newsInsert", a, new { users = creator, serviceId = sv, PARENT_ID = p, CODE = tag, NAME_LOCAL = tag + " two", CONTENT = "two text" })["newsId"];
            // An unknown parent gets status 2.
            Assert.Equal("2", (string)call("newsWeb", "newsInsert", a, new { serviceId = sv, PARENT_ID = "999999999", CODE = tag })["status"]);

            // Language "1" makes NAME come from NAME_GLOBAL ("One"); with the default "0" it comes
            // from NAME_LOCAL, as the read after the update shows.
            r = call("newsWeb", "newsGetById", t, new { ID = c1, serviceId = sv, users = m, language = "1" });
            JToken n = Assert.Single((JArray)r["listNews"]);
            Assert.Equal("One", (string)n["NAME"]);
            Assert.Equal(p, (string)n["PARENT_ID"]);
            // LEVEL is 2 because c1 sits under the top-level news item.
            Assert.Equal("2", (string)n["LEVEL"]);
            Assert.Equal("intro2", (string)n["INTRODUCTION_GLOBAL2"]);
            Assert.Equal("content1", (string)n["CONTENT_GLOBAL1"]);
            Assert.Equal("content2", (string)n["CONTENT_GLOBAL2"]);
            // An unknown ID gets status 1.
            Assert.Equal("1", (string)call("newsWeb", "newsGetById", t, new { ID = "999999999", serviceId = sv })["status"]);

            // CONTENT_GLOBAL is not sent here, and the read below expects it to keep "content".
            r = call("newsWeb", "newsUpdate", a, new { serviceId = sv, ID = c1, NAME_LOCAL = tag + " one!", INTRODUCTION_GLOBAL2 = "intro2b", CONTENT_GLOBAL1 = "content1b", CONTENT_GLOBAL2 = "content2b" });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal(c1, (string)r["newsId"]);
            n = call("newsWeb", "newsGetById", t, new { ID = c1, serviceId = sv, users = m })["listNews"][0];
            Assert.Equal(tag + " one!", (string)n["NAME"]);
            Assert.Equal("intro2b", (string)n["INTRODUCTION_GLOBAL2"]);
            Assert.Equal("content1b", (string)n["CONTENT_GLOBAL1"]);
            Assert.Equal("content2b", (string)n["CONTENT_GLOBAL2"]);
            Assert.Equal("content", (string)n["CONTENT_GLOBAL"]);
            // Updating an unknown ID gets status 1.
            Assert.Equal("1", (string)call("newsWeb", "newsUpdate", a, new { serviceId = sv, ID = "999999999", NAME_LOCAL = "x" })["status"]);

            // children of the top news, paged, with the user's read flags
            r = call("newsWeb", "newsGetByParentId", t, new { ID = p, serviceId = sv, users = m, rowsOnPage = "1", seqPage = "1" });
            Assert.Equal("0", (string)r["status"]);
            // With 1 row per page, 2 children make 2 pages; neither child has been read yet, so
            // totalNotRead is 2.
            Assert.Equal(new[] { "1", "1", "2", "2", "2" }, new[] { (string)r["rowsOnPage"], (string)r["seqPage"], (string)r["totalPage"], (string)r["totalSub"], (string)r["totalNotRead"] });
            // Page 1 holds the newer child, c2.
            Assert.Equal(new[] { c2 }, values(r["listNews"], "ID"));
            // Marks c2 as read for this user; an unknown NEWS_ID gets status 2.
            Assert.Equal("0", (string)call("newsWeb", "newsUpdateRead", t, new { users = m, serviceId = sv, NEWS_ID = c2 })["status"]);
            Assert.Equal("2", (string)call("newsWeb", "newsUpdateRead", t, new { users = m, serviceId = sv, NEWS_ID = "999999999" })["status"]);
            r = call("newsWeb", "newsGetByParentId", t, new { ID = p, serviceId = sv, users = m });
            // Without paging, both children come back, and only c1 is still unread.
            Assert.Equal("1", (string)r["totalNotRead"]);
            Assert.Equal(new[] { c2, c1 }, values(r["listNews"], "ID"));
            Assert.Equal(new[] { "1", "0" }, values(r["listNews"], "IS_READ"));
            // c2 has no children, so the answer is status 1.
            Assert.Equal("1", (string)call("newsWeb", "newsGetByParentId", t, new { ID = c2, serviceId = sv, users = m })["status"]);

            r = call("newsWeb", "newsGetByUsers", t, new { serviceId = sv, users = creator, rowsOnPage = "2", seqPage = "2" });
            // The creator wrote 3 items; with 2 per page there are 2 pages, and page 2 holds only
            // the oldest, p.
            Assert.Equal(new[] { "2", "2", "2", "3" }, new[] { (string)r["rowsOnPage"], (string)r["seqPage"], (string)r["totalPage"], (string)r["totalSub"] });
            Assert.Equal(new[] { p }, values(r["listNews"], "ID"));

            r = call("newsWeb", "newsSearchProTopDate", t, new { serviceId = sv, users = m, name = tag, rowsOnPage = "2", fromDate = day(-1), toDate = day(1) });
            Assert.Equal("0", (string)r["status"]);
            // p, c1 and c2 all contain the tag in their names, so 3 matches at 2 per page make 2
            // pages; with no seqPage, the first page comes back with c2 and c1.
            Assert.Equal("2", (string)r["totalPage"]);
            Assert.Equal(new[] { c2, c1 }, values(r["listNews"], "ID"));
            // Filtering by the province given to c1 returns only c1.
            Assert.Equal(new[] { c1 }, values(call("newsWeb", "newsSearchProTopDate", t, new { serviceId = sv, proviceId = province })["listNews"], "ID"));
            // A fromDate of tomorrow matches nothing, so the answer is status 1.
            Assert.Equal("1", (string)call("newsWeb", "newsSearchProTopDate", t, new { serviceId = sv, name = tag, fromDate = day(1) })["status"]);

            r = call("newsWeb", "newsGetTop", t, new { serviceId = sv, users = m, top = "3" });
            // The three newest items in the service are this test's own, newest first; totalPage
            // is -1 when no paging is asked for.
            Assert.Equal(new[] { c2, c1, p }, values(r["listNews"], "ID"));
            Assert.Equal("-1", (string)r["totalPage"]);
            // level 2 drops the top-level item and leaves the two children.
            Assert.Equal(new[] { c2, c1 }, values(call("newsWeb", "newsGetTop", t, new { serviceId = sv, top = "2", level = "2" })["listNews"], "ID"));

            // newsSendMt queues the news item's CONTENT as a message to the user's number; the
            // newest mt_queue row for that number is then expected to hold "one text".
            Assert.Equal("0", (string)call("newsWeb", "newsSendMt", t, new { users = m, serviceId = sv, NEWS_ID = c1 })["status"]);
            Assert.Equal("one text", (string)sql("SELECT message FROM api_pkg.mt_queue WHERE msisdn = $1 ORDER BY id DESC LIMIT 1", m));
            // An unknown NEWS_ID gets status 2, and a made-up token gets 35.
            Assert.Equal("2", (string)call("newsWeb", "newsSendMt", t, new { users = m, serviceId = sv, NEWS_ID = "999999999" })["status"]);
            Assert.Equal("35", (string)call("newsWeb", "newsGetById", new[] { "made-up", "APP" }, new { ID = c1, serviceId = sv })["status"]);
        }

        [Fact]
        public void webNewsInsertUpdateAndList()
        {
            string[] a = admin();
            // A fresh serviceId, so the list holds only this test's rows.
            string service = "W" + uid();
            JObject r = call("newsWeb", "Insert", a, new { title = "First", serviceId = service, content = "first text", description = "d1", urlPicture = "http://x/1.png" });
            Assert.Equal("0", (string)r["status"]);
            string id1 = (string)r["newsId"];
            string id2 = (string)call("newsWeb", "Insert", a, new { title = "Second", serviceId = service, content = "second text" })["newsId"];
            // An insert with no title gets status 1.
            Assert.Equal("1", (string)call("newsWeb", "Insert", a, new { serviceId = service, content = "no title" })["status"]);

            r = call("newsWeb", "GetList", a, new { serviceId = service });
            Assert.Equal("0", (string)r["status"]);
            // Newest first, so index 1 below is the first insert, which comes back with status
            // "1".
            Assert.Equal(new[] { id2, id1 }, values(r["listNewsWeb"], "id"));
            JToken first = r["listNewsWeb"][1];
            Assert.Equal(new[] { "First", "first text", "d1", "http://x/1.png", service, "1" },
                new[] { (string)first["title"], (string)first["content"], (string)first["description"], (string)first["urlPicture"], (string)first["serviceId"], (string)first["status"] });
            // top 1 keeps only the newest row.
            Assert.Equal(new[] { id2 }, values(call("newsWeb", "GetList", a, new { serviceId = service, top = "1" })["listNewsWeb"], "id"));
            // Reading by id with isGetContent "0" returns an empty content.
            Assert.Equal("", (string)call("newsWeb", "GetList", a, new { id = id1, isGetContent = "0" })["listNewsWeb"][0]["content"]);

            // A type 0 update changes the title.
            Assert.Equal("0", (string)call("newsWeb", "Update", a, new { id = id1, title = "First again", type = "0" })["status"]);
            Assert.Equal("First again", (string)call("newsWeb", "GetList", a, new { id = id1 })["listNewsWeb"][0]["title"]);
            // A type 1 update takes id2 out of the service list, and a later update of id2 gets
            // status 1.
            Assert.Equal("0", (string)call("newsWeb", "Update", a, new { id = id2, type = "1" })["status"]);
            Assert.Equal(new[] { id1 }, values(call("newsWeb", "GetList", a, new { serviceId = service })["listNewsWeb"], "id"));
            Assert.Equal("1", (string)call("newsWeb", "Update", a, new { id = id2, title = "gone" })["status"]);
            // A service with no rows gets status 1, and the admin token on the APP channel gets
            // 35.
            Assert.Equal("1", (string)call("newsWeb", "GetList", a, new { serviceId = "W" + uid() })["status"]);
            Assert.Equal("35", (string)call("newsWeb", "GetList", new[] { a[0], "APP" }, new { serviceId = service })["status"]);
        }

        [Fact]
        public void lotteryResultsList()
        {
            string[] a = admin();
            // draw results are written by the draw, outside this repository: the test writes two days, far in the past
            DateTime d;
            // A random day between 1991-01-01 and 9999 days later keeps each run's rows apart,
            // though other rows may share the window; this is why the results are filtered by n1
            // and n2 below.
            lock (rnd) d = new DateTime(1991, 1, 1).AddDays(rnd.Next(0, 10000));
            string n1 = uid(), n2 = uid();
            // Two consecutive days, each with a unique number_morning, which is how this test
            // finds its own rows.
            sql("INSERT INTO news_pkg.lottery_result (vsysdate, number_morning, number_evening, win4_morning, win4_evening) VALUES ($1, $2, '11', '1111', '2222'), ($3, $4, '22', '3333', '4444')", d, n1, d.AddDays(1), n2);
            JObject r = call("newsWeb", "GetLotteryList", a, new { fromDate = d.ToString("dd/MM/yyyy"), toDate = d.AddDays(1).ToString("dd/MM/yyyy") });
            Assert.Equal("0", (string)r["status"]);
            string[] mine = values(r["listLottery"], "numberMorning").Where(x => x == n1 || x == n2).ToArray();
            // The results come back newest day first: n2 (day d+1) and then n1.
            Assert.Equal(new[] { n2, n1 }, mine);
            JToken row = ((JArray)r["listLottery"]).First(x => (string)x["numberMorning"] == n2);
            // sysdate comes back formatted as dd/MM/yyyy.
            Assert.Equal(new[] { d.AddDays(1).ToString("dd/MM/yyyy"), "22", "3333", "4444" },
                new[] { (string)row["sysdate"], (string)row["numberEvening"], (string)row["win4Morning"], (string)row["win4Evening"] });
            // A fromDate later than the toDate matches nothing, so the answer is status 1.
            Assert.Equal("1", (string)call("newsWeb", "GetLotteryList", a, new { fromDate = "02/01/1991", toDate = "01/01/1991" })["status"]);
            // A made-up token gets 35 even with no other fields.
            Assert.Equal("35", (string)call("newsWeb", "GetLotteryList", new[] { "made-up", "WEB" }, new { })["status"]);
        }

        [Fact]
        public void smsNewsInsertUpdateAndList()
        {
            string[] a = admin();
            string service = "S" + uid();
            // Both messages are due tomorrow, in the morning and in the evening.
            JObject r = call("newsSms", "Insert", a, new { title = "Morning", serviceId = service, content = "first", dateSend = day(1) + " 08:00:00" });
            Assert.Equal("0", (string)r["status"]);
            string id1 = (string)r["newsId"];
            string id2 = (string)call("newsSms", "Insert", a, new { title = "Evening", serviceId = service, content = "second", dateSend = day(1) + " 18:00:00" })["newsId"];
            // An insert with no content gets status 1.
            Assert.Equal("1", (string)call("newsSms", "Insert", a, new { title = "Empty", serviceId = service })["status"]);

            r = call("newsSms", "GetList", a, new { serviceId = service });
            Assert.Equal("0", (string)r["status"]);
            // Oldest first here, unlike the web news list; a new row has status "0".
            Assert.Equal(new[] { id1, id2 }, values(r["listNewsSms"], "id"));
            JToken first = r["listNewsSms"][0];
            Assert.Equal(new[] { "Morning", "first", day(1) + " 08:00:00", "0", service },
                new[] { (string)first["title"], (string)first["content"], (string)first["dateSend"], (string)first["status"], (string)first["serviceId"] });
            // Both rows are due tomorrow, so asking for today's date gets status 1.
            Assert.Equal("1", (string)call("newsSms", "GetList", a, new { serviceId = service, date = day(0) })["status"]);

            // A type 1 update appends the new text after a newline: "first" + "\n" + "more".
            Assert.Equal("0", (string)call("newsSms", "Update", a, new { id = id1, content = "more", type = "1" })["status"]);
            Assert.Equal("first\nmore", (string)call("newsSms", "GetList", a, new { id = id1 })["listNewsSms"][0]["content"]);
            // A type 2 update sets the status to 2, which the status filter then finds.
            Assert.Equal("0", (string)call("newsSms", "Update", a, new { id = id2, type = "2" })["status"]);
            Assert.Equal(new[] { id2 }, values(call("newsSms", "GetList", a, new { serviceId = service, status = "2" })["listNewsSms"], "id"));
            // A type 0 update replaces the content and brings the status back to "0".
            Assert.Equal("0", (string)call("newsSms", "Update", a, new { id = id2, content = "replaced", type = "0" })["status"]);
            r = call("newsSms", "GetList", a, new { id = id2 });
            Assert.Equal("replaced", (string)r["listNewsSms"][0]["content"]);
            Assert.Equal("0", (string)r["listNewsSms"][0]["status"]);
            // An unknown id gets status 1, and the admin token on the APP channel gets 35.
            Assert.Equal("1", (string)call("newsSms", "Update", a, new { id = "999999999", content = "x" })["status"]);
            Assert.Equal("35", (string)call("newsSms", "GetList", new[] { a[0], "APP" }, new { serviceId = service })["status"]);
        }
    }
}
