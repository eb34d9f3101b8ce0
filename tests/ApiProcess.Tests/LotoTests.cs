/*
 * Tests the loto and luckyGame actions end to end: each call posts JSON through ApiFactory and
 * asserts response codes and fields. call fills in the token, channel and language that every
 * action reads. user registers a fresh number and logs it in. bought chains buyTicket,
 * ApiFactory.arm and confirmTicket, so the relay pays exactly that purchase. Tests that need
 * results share one Drawn built lazily under a lock, so the expected winnings, report totals and
 * SMS counts all come from a's four tickets and b's one; some tests seed Redis or the database
 * directly to reach cases no action creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using CommonObj.common;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using Xunit;

namespace ApiProcess.Tests
{
    // loto and luckyGame: end users (userApi tokens on APP) buy Loto tickets through the billing stand-in, paid (by the
    // tests' relay) only for numbers the test arms; the CMS side uses the admin token on WEB. The draws are shared: a
    // test draws the open Loto term by hand once a run (see drawn()).
    [Collection("api")]
    public class LotoTests
    {
        private const string Result = "4512-0737-0099"; // lot 1, lot 2, lot 3 of the draw by hand
        /// <summary>
        /// Guards shared so that concurrent tests build the draw only once; every later caller gets
        /// the same Drawn.
        /// </summary>
        private static readonly object gate = new object();
        private static Drawn shared;
        private readonly ApiFactory api;
        private readonly string admin;
        /// <summary>
        /// The encrypted key that luckyGame actions check; tests pass "bad" instead to get -3.
        /// </summary>
        private readonly string key = CustomEncryption.Encrypt("backend-cms-key");
        /// <summary>
        /// Local date in dd/MM/yyyy, the form the reports return in their date field and accept as
        /// fromDate and toDate.
        /// </summary>
        private readonly string today = DateTime.Now.ToString("dd/MM/yyyy");
        public LotoTests(ApiFactory api) { this.api = api; admin = api.adminToken(); }

        /// <summary>
        /// a and b are the two players' numbers and ta and tb their tokens; term is the drawn term,
        /// orderA is a's order, and draw is the CMS answer to the draw.
        /// </summary>
        private class Drawn { public string a, ta, b, tb, term, orderA; public JObject draw; }

        /// <summary>
        /// Eight hex characters of a GUID, which keep request ids and codes distinct across runs.
        /// </summary>
        private static string uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        /// <summary>
        /// 855 followed by nine digits, from 100000000 to 999999998, since Next excludes its upper
        /// bound.
        /// </summary>
        private static string newMsisdn() { return "855" + Random.Shared.Next(100000000, 999999999); }

        // an action with the caller's token and the standard fields (users on APP, the admin on WEB)
        private JObject call(string controller, string action, string token, object fields, string channel = "APP")
        {
            // The token is always overwritten, but channel and language are set only when absent,
            // so fields may supply their own. Example: call("loto", "buyTicket", t, new { msisdn
            // }) posts msisdn, token t, channel APP and language 0.
            JObject body = JObject.FromObject(fields);
            body["token"] = token;
            if (body["channel"] == null) body["channel"] = channel;
            if (body["language"] == null) body["language"] = "0";
            return api.post(controller, action, body.ToString());
        }
        /// <summary>
        /// CMS actions use the admin token on the WEB channel.
        /// </summary>
        private JObject cms(string action, object fields) { return call("loto", action, admin, fields, "WEB"); }
        private static string code(JObject r) { return (string)r["responseCode"]; }
        /// <summary>
        /// A missing or non-array field gives an empty list, so Assert.Empty and Assert.Single work
        /// without null checks.
        /// </summary>
        private static List<JToken> rows(JObject r, string field) { return r[field] is JArray a ? a.ToList() : new List<JToken>(); }
        private static string[] col(IEnumerable<JToken> list, string field) { return list.Select(x => (string)x[field]).ToArray(); }

        // a subscriber registered and logged in on userApi (users = msisdn): the user token
        private string user(string msisdn)
        {
            // The same body is sent twice with only command changed. REGIST must return status 0,
            // so the number has to be new; LOGIN then returns the token.
            object body(string command) => new { command, users = msisdn, pass = "p1", msisdn, serviceId = "1", channel = "APP", role = "USER", language = "0" };
            Assert.Equal("0", (string)api.post("userApi", "usersRegister", body("REGIST"))["status"]);
            JObject login = api.post("userApi", "usersRegister", body("LOGIN"));
            Assert.Equal("0", (string)login["status"]);
            return (string)login["token"];
        }

        private static redisConnection redis()
        {
            // Connects with the webConfig settings; the assert fails the test if connet() reports
            // no connection.
            redisConnection r = new redisConnection(Common.GetValuesAppSetting("webConfig", "RedisIp"), Common.GetValuesAppSetting("webConfig", "RedisPort"), Common.GetValuesAppSetting("webConfig", "RedisPass"));
            Assert.True(r.connet());
            return r;
        }

        private JObject buy(string msisdn, string token, string game, params string[] codeMoney)
        {
            // Each argument has the form code/money, so "12/10" becomes code 12 with money 10;
            // every purchase carries a fresh requestId.
            var ticket = codeMoney.Select(x => new { code = x.Split('/')[0], money = x.Split('/')[1] }).ToArray();
            return call("loto", "buyTicket", token, new { msisdn, gameId = game, requestId = "R" + uid(), ticket });
        }
        private JObject confirm(string token, string transId) { return call("loto", "confirmTicket", token, new { requestId = "C" + uid(), transIdByTicket = transId }); }

        // tickets bought and paid: buyTicket, the gateway armed, confirmTicket
        private JObject bought(string msisdn, string token, string game, params string[] codeMoney)
        {
            JObject b = buy(msisdn, token, game, codeMoney);
            Assert.Equal("0", code(b));
            // Arming between buy and confirm gives the relay exactly one paid charge for this
            // number, and the confirm below spends it.
            ApiFactory.arm(msisdn);
            JObject c = confirm(token, (string)b["transId"]);
            Assert.Equal("0", code(c));
            // confirmTicket's answer lacks the term, so the id from buyTicket's termObj is copied
            // onto it for callers.
            c["termId"] = b["termObj"]["id"];
            return c;
        }

        // Once a run: a bought 12, 512, 37 and 55, b bought 99 in the open Loto term, drawn by hand with Result.
        // lot 1 4512 pays 12 (50x) and 512 (Lotto 3, 500x), lot 2 0737 pays 37 (20x), lot 3 0099 pays 99 (10x).
        private Drawn drawn()
        {
            lock (gate)
            {
                // Later callers get the first caller's draw; everything below runs once a run.
                if (shared != null) return shared;
                Drawn d = new Drawn { a = newMsisdn(), b = newMsisdn() };
                d.ta = user(d.a); d.tb = user(d.b);
                // a's four tickets cost 10 + 25 + 10 + 10 = 55, the money rpTotalByDay expects.
                JObject ca = bought(d.a, d.ta, "1", "12/10", "512/25", "37/10", "55/10");
                d.orderA = (string)ca["orderId"]; d.term = (string)ca["termId"];
                // b's ticket must land in the same open term as a's, so that one draw settles
                // both.
                Assert.Equal(d.term, (string)bought(d.b, d.tb, "1", "99/10")["termId"]);
                d.draw = cms("updateResultManua", new { termId = d.term, result = Result, users = "admin" });
                // the draw opens the next term; buyTicket reads the open term through a ten-second Redis cache
                redis().delByKey(0, "TERM_1");
                return shared = d;
            }
        }

        [Fact]
        public void buyTicketParksTheOrderAndConfirmChargesItThroughTheGateway()
        {
            // buyTicket prices and parks the order; confirmTicket consumes it, and the charge is
            // paid only when the number is armed.
            string m = newMsisdn(), t = user(m);
            JObject cur = call("luckyGame", "getCurentAndPreviousTerm", t, new { serviceId = "1", gameId = "1", key });
            JObject b = buy(m, t, "1", "01/10", "002/25");
            Assert.Equal("0", code(b));
            Assert.Equal("Success", (string)b["responseMessage"]);
            Assert.Equal((string)cur["curentTerm"]["termId"], (string)b["termObj"]["id"]);
            // Two tickets at 10 and 25 give 35, both as total and as the amount to pay, with no
            // promotion (-1 and 0).
            Assert.Equal(new[] { "35", "0", "35", "-1", "0" }, new[] { "totalMoney", "totalMoneyPromotion", "totalMoneyPayment", "promotionId", "isPromotion" }.Select(f => (string)b[f]));
            Assert.False(string.IsNullOrEmpty((string)b["transId"]));

            // billing answers unpaid; the order is read once and is gone
            JObject c = confirm(t, (string)b["transId"]);
            // Without a mark, the relay leaves the billing refusal as 401.
            Assert.Equal("401", code(c));
            Assert.Null((string)c["orderId"]);
            // 41 answers both a consumed and an unknown transId; an unknown token gives 35.
            Assert.Equal("41", code(confirm(t, (string)b["transId"])));
            Assert.Equal("41", code(confirm(t, "unknown" + uid())));
            Assert.Equal("35", code(call("loto", "confirmTicket", "made-up", new { transIdByTicket = (string)b["transId"] })));

            // armed, the charge goes through and INSERT_BET records both tickets
            b = buy(m, t, "1", "01/10", "002/25");
            ApiFactory.arm(m);
            c = confirm(t, (string)b["transId"]);
            Assert.Equal("0", code(c));
            Assert.StartsWith("B", (string)c["orderId"]);
            List<JToken> mine = rows(call("luckyGame", "getTicketByUser", t, new { msisdn = m, gameId = "1" }), "listTicket");
            Assert.Equal(new[] { "01", "002" }, col(mine, "code"));
            // listTiketId is a comma-separated list in the same order as the tickets listed.
            Assert.Equal(((string)c["listTiketId"]).Split(','), col(mine, "id"));
            // Each ticket carries the order id as billCode and the transId as paymentCode.
            Assert.All(mine, x => Assert.Equal(new[] { (string)c["orderId"], (string)c["transId"], "1", "0" }, new[] { "billCode", "paymentCode", "channelPayment", "status" }.Select(f => (string)x[f])));
        }

        [Fact]
        public void buyTicketRefusesOtherNumbersBlacklistPostPaidBadTicketsAndUnknownPromotions()
        {
            // Refusals expected here: 35 for another number's purchase or an unknown token, 3 for
            // a non-digit code or zero money, and 39 for an unknown promotion.
            string m = newMsisdn(), t = user(m);
            Assert.Equal("35", code(buy(newMsisdn(), t, "1", "12/10")));
            Assert.Equal("35", code(buy(m, "made-up", "1", "12/10")));
            Assert.Equal("3", code(buy(m, t, "1", "1a/10")));
            Assert.Equal("3", code(buy(m, t, "1", "12/0")));
            JObject p = call("loto", "buyTicket", t, new { msisdn = m, gameId = "1", promotionCode = "NOPE" + uid(), ticket = new[] { new { code = "12", money = "10" } } });
            Assert.Equal("39", code(p));

            // the gateway gives every number customer type 1: a list of post-paid types that starts with it refuses it
            string cached = "PARAM_SYSTEM_THUEBAO_TRASAU_THUEBAO_TRASAU";
            redisConnection r = redis();
            r.setByKey(0, cached, "{\"values\":\",1,2,3,\"}", TimeSpan.FromSeconds(30));
            try { Assert.Equal("23", code(buy(m, t, "1", "12/10"))); }
            finally { r.delByKey(0, cached); }
            Assert.Equal("0", code(buy(m, t, "1", "12/10")));

            string black = newMsisdn(), tb = user(black);
            // Blacklists the new number through the balance controller with the admin token;
            // buyTicket must then answer 26.
            Assert.Equal("0", (string)api.post("balance", "blacklistInsertData", JObject.FromObject(new { token = admin, channel = "WEB", language = "0", type = "2", campaignId = "-1", users = "admin",
                data = new[] { new { msisdn = black, action = "1" } } }).ToString())["responseCode"]);
            JObject bl = buy(black, tb, "1", "12/10");
            Assert.Equal("26", code(bl));
            Assert.Equal("The number is blacklisted", (string)bl["responseMessage"]);
        }

        [Fact]
        public void currentDrawAndItsPrizes()
        {
            string t = user(newMsisdn());
            JObject cur = call("luckyGame", "getCurentAndPreviousTerm", t, new { serviceId = "1", gameId = "1", key });
            Assert.Equal("0", code(cur));
            JObject prize = call("luckyGame", "getPrizeOfCurrentTerm", t, new { gameId = "1" });
            Assert.Equal("0", code(prize));
            // getCurentAndPreviousTerm and getPrizeOfCurrentTerm must describe the same term under
            // different names, compared pair by pair: termId with id, dateStart with startDate,
            // and so on.
            Assert.Equal(new[] { "termId", "dateStart", "dateEnd", "dateRandom", "money" }.Select(f => (string)cur["curentTerm"][f]),
                new[] { "id", "startDate", "endDate", "randomDate", "money" }.Select(f => (string)prize[f]));
            Assert.Equal("5000", (string)prize["money"]);
            Assert.Equal("1", (string)prize["status"]);
            // A bad key gives -3 even without serviceId; an unknown token with a good key gives
            // 35.
            Assert.Equal("-3", code(call("luckyGame", "getCurentAndPreviousTerm", t, new { gameId = "1", key = "bad" })));
            Assert.Equal("35", code(call("luckyGame", "getCurentAndPreviousTerm", "made-up", new { gameId = "1", key })));

            List<JToken> list = rows(call("luckyGame", "getPrizeList", t, new { gameId = "1" }), "list");
            // Game 1 lists its four prizes in this order with their multipliers; game 2 lists G1
            // to G7.
            Assert.Equal(new[] { "LOT1", "LOTTO3", "LOT2", "LOT3" }, col(list, "code"));
            Assert.Equal(new[] { "50x", "500x", "20x", "10x" }, col(list, "money"));
            Assert.Equal(new[] { "G1", "G2", "G3", "G4", "G5", "G6", "G7" }, col(rows(call("luckyGame", "getPrizeList", t, new { gameId = "2" }), "list"), "code"));
            // A user token on the WEB channel is refused with 35.
            Assert.Equal("35", code(call("luckyGame", "getPrizeList", t, new { gameId = "1" }, "WEB")));
        }

        [Fact]
        public void betAmountsAndGameParams()
        {
            // A fresh game id, so the only amounts for this game are the two inserted here.
            string game = "G" + uid(), t = user(newMsisdn());
            Assert.Equal("0", code(cms("paramInsert", new { code = "M30", values = "30", status = "1", codeGroup = "MONEY", display0 = "thirty", display1 = "trente", gameId = game, users = "admin" })));
            Assert.Equal("0", code(cms("paramInsert", new { code = "M15", values = "15", status = "1", codeGroup = "MONEY", display0 = "fifteen", display1 = "quinze", gameId = game, users = "admin" })));

            JObject money = call("luckyGame", "getMoney", t, new { serviceId = "1", gameId = game, key });
            Assert.Equal("0", code(money));
            // getMoney lists M15 before M30 although M30 was inserted first; getParam below keeps
            // insertion order.
            Assert.Equal(new[] { "M15", "M30" }, col(rows(money, "listMoney"), "code"));
            Assert.Equal(new[] { "15", "30" }, col(rows(money, "listMoney"), "money"));
            // An unknown game gives 1.
            Assert.Equal("1", code(call("luckyGame", "getMoney", t, new { serviceId = "1", gameId = "none" + game, key })));
            Assert.Equal("-3", code(call("luckyGame", "getMoney", t, new { serviceId = "1", gameId = game, key = "bad" })));
            Assert.Equal("35", code(call("luckyGame", "getMoney", "made-up", new { serviceId = "1", gameId = game, key })));

            // no token: the key alone; display is the label in the language asked
            JObject ps = api.post("luckyGame", "getParam", new { serviceId = "1", gameId = game, groupCode = "MONEY", language = "1", key });
            Assert.Equal("0", code(ps));
            Assert.Equal(new[] { "trente", "quinze" }, col(rows(ps, "paramList"), "display"));
            Assert.Equal(new[] { "30", "15" }, col(rows(ps, "paramList"), "values"));
            // Filtering by code with no language gives display0.
            JToken one = Assert.Single(rows(api.post("luckyGame", "getParam", new { serviceId = "1", gameId = game, code = "M15", key }), "paramList"));
            Assert.Equal(new[] { "M15", "MONEY", "fifteen" }, new[] { "code", "codeGroup", "display" }.Select(f => (string)one[f]));
            // An unknown group gives 1.
            Assert.Equal("1", code(api.post("luckyGame", "getParam", new { gameId = game, groupCode = "NONE", key })));
            Assert.Equal("-3", code(api.post("luckyGame", "getParam", new { gameId = game, key = "bad" })));
        }

        [Fact]
        public void drawByHandThenResultsAndWinnersPerPrize()
        {
            // The shared draw must have succeeded. A second draw of that term then gives 2, an
            // unknown term 1, a malformed result on the open term 4, and an unknown token 35.
            Drawn d = drawn();
            Assert.Equal("0", code(d.draw));
            Assert.StartsWith("Success: result " + Result + ", ", (string)d.draw["responseMessage"]);
            Assert.Equal("2", code(cms("updateResultManua", new { termId = d.term, result = "11-22-33", users = "admin" })));
            Assert.Equal("1", code(cms("updateResultManua", new { termId = "999999999", result = "11", users = "admin" })));
            // The draw opened a new term, which getPrizeOfCurrentTerm now returns.
            string open = (string)call("luckyGame", "getPrizeOfCurrentTerm", d.ta, new { gameId = "1" })["id"];
            Assert.NotEqual(d.term, open);
            Assert.Equal("4", code(cms("updateResultManua", new { termId = open, result = "12-ab", users = "admin" })));
            Assert.Equal("35", code(call("loto", "updateResultManua", "made-up", new { termId = open, result = "11", users = "admin" }, "WEB")));

            JObject res = call("luckyGame", "getResultOfTerm", d.ta, new { gameId = "1", id = d.term });
            Assert.Equal("0", code(res));
            Assert.Equal("1", (string)res["totalRow"]);
            JToken term = Assert.Single(rows(res, "listTerm"));
            // Derived from Result: numberGame is lot 1 and lotto3 its last three digits, 512.
            // bolet is the last two digits of each lot, 12-37-99, and mariaj is each pair of
            // those. win4Game joins the last two digits of lots 2 and 3, 37 and 99.
            Assert.Equal(new[] { d.term, "3", "1", Result, "4512", "512", "12-37-99", "12x37, 12x99, 37x99", "3799", "5000" },
                new[] { "id", "status", "gameId", "result", "numberGame", "lotto3", "bolet", "mariaj", "win4Game", "money_winner" }.Select(f => (string)term[f]));
            // the drawn Loto terms, newest first, one a page
            JObject page = call("luckyGame", "getResultOfTerm", d.ta, new { gameId = "1", type = "3", order = "DESC", rowsOnPage = "1", seqPage = "1" });
            Assert.Equal(new[] { "1", "1", (string)page["totalRow"] }, new[] { "rowsOnPage", "seqPage", "totalPage" }.Select(f => (string)page[f]));
            Assert.Equal(d.term, (string)Assert.Single(rows(page, "listTerm"))["id"]);
            Assert.Equal("35", code(call("luckyGame", "getResultOfTerm", "made-up", new { gameId = "1", id = d.term })));
            // the request names no service: a drawn term of another service's game (no route makes one) is listed too
            string other = "S" + uid();
            // Inserts a game of service 2 and a term with status 3, the drawn status seen above,
            // straight into the database.
            ApiFactory.sql($"INSERT INTO loto.game (id, service_id, code, name) VALUES ('{other}', '2', '{other}', 'Other service')");
            string otherTerm = ApiFactory.sql($"INSERT INTO loto.term (game_id, status) VALUES ('{other}', '3') RETURNING id");
            Assert.Equal(otherTerm, (string)Assert.Single(rows(call("luckyGame", "getResultOfTerm", d.ta, new { gameId = other }), "listTerm"))["id"]);

            // per prize of the term: the number drawn for it and how many of the player's tickets won it
            JObject wa = call("luckyGame", "getTotalWinnerByBet", d.ta, new { serviceId = "1", gameId = "1", betId = d.term, users = d.a, key });
            Assert.Equal("0", code(wa));
            List<JToken> prizes = rows(wa, "listPrize");
            Assert.Equal(new[] { "Bolet lot 1", "Lotto 3", "Bolet lot 2", "Bolet lot 3" }, col(prizes, "prizeName"));
            Assert.Equal(new[] { "4512", "4512", "0737", "0099" }, col(prizes, "result"));
            Assert.Equal(new[] { "Lot 1", "Lotto 3", "Lot 2", "Lot 3" }, col(prizes, "prizeDisplay"));
            Assert.Equal(new[] { "50x", "500x", "20x", "10x" }, col(prizes, "prizeMoney"));
            Assert.Equal(new[] { "1", "1", "1", "0" }, col(prizes, "prizeTotal"));
            Assert.Equal(new[] { "0", "0", "0", "1" }, col(rows(call("luckyGame", "getTotalWinnerByBet", d.tb, new { serviceId = "1", gameId = "1", betId = d.term, users = d.b, key }), "listPrize"), "prizeTotal"));
            // Expected codes: 1 for an unknown term, -3 for a bad key, 35 for an unknown token.
            Assert.Equal("1", code(call("luckyGame", "getTotalWinnerByBet", d.ta, new { betId = "999999999", key })));
            Assert.Equal("-3", code(call("luckyGame", "getTotalWinnerByBet", d.ta, new { betId = d.term, key = "bad" })));
            Assert.Equal("35", code(call("luckyGame", "getTotalWinnerByBet", "made-up", new { betId = d.term, key })));
        }

        [Fact]
        public void myTicketsAndMyWins()
        {
            Drawn d = drawn();
            // a has four tickets at two a page, so page two holds 37 and 55 and totalPage is 2.
            JObject page = call("luckyGame", "getTicketByUser", d.ta, new { msisdn = d.a, gameId = "1", rowsOnPage = "2", seqPage = "2" });
            Assert.Equal("0", code(page));
            Assert.Equal(new[] { "2", "2", "2" }, new[] { "rowsOnPage", "seqPage", "totalPage" }.Select(f => (string)page[f]));
            List<JToken> t = rows(page, "listTicket");
            Assert.Equal(new[] { "37", "55" }, col(t, "code"));
            // Status 1 marks the winning 37 and 2 the losing 55; 37 won 10 × 20 = 200.
            Assert.Equal(new[] { "1", "2" }, col(t, "status"));
            Assert.Equal(new[] { "200", "0" }, col(t, "moneyWin"));
            Assert.All(t, x => Assert.Equal(new[] { d.term, d.orderA, Result, "1" }, new[] { "termId", "billCode", "termResult", "gameId" }.Select(f => (string)x[f])));
            // type 1 keeps only the winning tickets.
            Assert.Equal(new[] { "12", "512", "37" }, col(rows(call("luckyGame", "getTicketByUser", d.ta, new { msisdn = d.a, type = "1" }), "listTicket"), "code"));
            Assert.Equal("35", code(call("luckyGame", "getTicketByUser", "made-up", new { msisdn = d.a })));
            // a's token cannot read b's tickets.
            Assert.Equal("35", code(call("luckyGame", "getTicketByUser", d.ta, new { msisdn = d.b })));

            JObject wins = call("luckyGame", "getTicketWinByUser", d.ta, new { msisdn = d.a, gameId = "1" });
            Assert.Equal("0", code(wins));
            Assert.Equal("3", (string)wins["totalRow"]);
            // Sorted by winnerCode so that the checks below do not depend on the order the action
            // returns.
            List<JToken> w = rows(wins, "list").OrderBy(x => (string)x["winnerCode"]).ToList();
            Assert.Equal(new[] { "LOT1", "LOT2", "LOTTO3" }, col(w, "winnerCode"));
            Assert.Equal(new[] { "12", "37", "512" }, col(w, "tiket"));
            // emoney is stake times multiplier: 10 × 50 = 500, 10 × 20 = 200, 25 × 500 = 12500.
            Assert.Equal(new[] { "500", "200", "12500" }, col(w, "emoney"));
            Assert.All(w, x => Assert.Equal(new[] { d.a, d.term }, new[] { "msisdn", "randomId" }.Select(f => (string)x[f])));
            JToken lot2 = Assert.Single(rows(call("luckyGame", "getTicketWinByUser", d.ta, new { msisdn = d.a, prizeCode = "LOT2" }), "list"));
            Assert.Equal(new[] { "37", "10", "Bolet lot 2" }, new[] { "tiket", "ticketMoney", "winnerDetail" }.Select(f => (string)lot2[f]));
            Assert.Equal("35", code(call("luckyGame", "getTicketWinByUser", "made-up", new { msisdn = d.a })));
        }

        [Fact]
        public void smsCommandsAndResultsPushedBySms()
        {
            Drawn d = drawn();
            // Local helper that returns only the responseMessage of an actionViaSms call made as
            // b.
            string sms(string type, string param = null) => (string)call("luckyGame", "actionViaSms", d.tb, new { serviceId = "1", gameId = "1", users = d.b, type, param, key })["responseMessage"];
            Assert.Equal("Your Loto tickets in draw #" + d.term + ": 99.", sms("VE", d.term));
            // 99 won lot 3, paying 10 × 10 = 100.
            Assert.Equal("Your prizes: ticket 99 won Bolet lot 3 (100) in draw #" + d.term + ".", sms("TRUNG"));
            string kq = sms("KQ", d.term);
            Assert.StartsWith("Loto draw #" + d.term + " of ", kq);
            Assert.EndsWith(": " + Result + ".", kq);
            Assert.StartsWith("Send KQ", sms("HELLO"));
            // VE without a term gives 1.
            JObject none = call("luckyGame", "actionViaSms", d.tb, new { serviceId = "1", gameId = "1", users = d.b, type = "VE", key });
            Assert.Equal("1", code(none));
            Assert.Equal("-3", code(call("luckyGame", "actionViaSms", d.tb, new { users = d.b, type = "KQ", key = "bad" })));
            Assert.Equal("35", code(call("luckyGame", "actionViaSms", "made-up", new { users = d.b, type = "KQ", key })));

            Assert.Equal("0", code(call("luckyGame", "getExecuteSendSms", d.tb, new { gameId = "1", msisdn = d.b, type = "TRUNG" })));
            Assert.Equal("0", code(call("luckyGame", "getTopResultOfTermSendSms", d.tb, new { gameId = "1", msisdn = d.b, totalRows = "2" })));
            Assert.Equal("35", code(call("luckyGame", "getExecuteSendSms", "made-up", new { gameId = "1", msisdn = d.b })));
            Assert.Equal("35", code(call("luckyGame", "getTopResultOfTermSendSms", "made-up", new { gameId = "1", msisdn = d.b })));
            // every answer was sent to b by SMS, after the purchase and the prize
            string[] mt = col(rows(cms("rpSearchDetailMtBuyMsisdn", new { msisdn = d.b }), "list"), "message");
            string[] starts = { "You bought 1 Loto ticket(s) for draw #" + d.term, "Congratulations! Your ticket 99 won the Bolet lot 3", "Your Loto tickets", "Your prizes",
                "Loto draw #" + d.term, "Send KQ", "You have no ticket", "Your prizes", "Results: Loto #" + d.term + " (" };
            Assert.Equal(starts.Length, mt.Length);
            Assert.All(starts.Zip(mt), x => Assert.StartsWith(x.First, x.Second));
            // The ninth message, from getTopResultOfTermSendSms, contains the drawn result.
            Assert.Contains(Result, mt[8]);
        }

        [Fact]
        public void otpSendAndConfirm()
        {
            string m = newMsisdn(), t = user(m);
            // Before any OTP is sent, confirmation gives 8001.
            JObject none = call("loto", "confirmOtp", t, new { msisdn = m, otp = "000000" });
            Assert.Equal("8001", code(none));
            Assert.Equal("Wrong or expired OTP code", (string)none["responseMessage"]);
            Assert.Equal("0", code(call("loto", "sendOtp", t, new { msisdn = m })));
            // The number is fresh, so the OTP message is its only one; the six digits follow the
            // fixed prefix.
            string msg = (string)Assert.Single(rows(cms("rpSearchDetailMtBuyMsisdn", new { msisdn = m }), "list"))["message"];
            Assert.Matches("^Your OTP code is \\d{6}, valid for 5 minutes\\.$", msg);
            string otp = msg.Substring("Your OTP code is ".Length, 6);
            // A code chosen to differ from the real one gives 4.
            Assert.Equal("4", code(call("loto", "confirmOtp", t, new { msisdn = m, otp = otp == "000000" ? "111111" : "000000" })));
            JObject ok = call("loto", "confirmOtp", t, new { msisdn = m, otp });
            Assert.Equal("0", code(ok));
            Assert.Equal("Success", (string)ok["responseMessage"]);
            // A used OTP gives 8001 again, the same as when none had been sent.
            Assert.Equal("8001", code(call("loto", "confirmOtp", t, new { msisdn = m, otp })));
            // a user token serves only its own number
            Assert.Equal("35", code(call("loto", "sendOtp", t, new { msisdn = newMsisdn() })));
            Assert.Equal("35", code(call("loto", "confirmOtp", t, new { msisdn = newMsisdn(), otp })));
            Assert.Equal("35", code(call("loto", "sendOtp", "made-up", new { msisdn = m })));
        }

        [Fact]
        public void coinsConvertedToTopUpOrWalletAndListed()
        {
            Drawn d = drawn();
            JToken day(JObject r) => rows(r, "list").SingleOrDefault(x => (string)x["date"] == today);
            string[] figures = { "total", "money", "totalPending", "moneyPending" };
            // Today's figures before converting, or zeros if there is no row yet, so the final
            // check compares differences.
            long[] before = figures.Select(f => long.Parse((string)day(cms("rpTotalByDayConvertMoney", new { fromDate = today, toDate = today }))?[f] ?? "0")).ToArray();

            // Local helper that converts a's coins, or another sender's when msisdn is given.
            JObject conv(string msisdnReceive, string channelPayment, string money, string msisdn = null) => call("loto", "convertMoneyByUser", d.ta, new { msisdn = msisdn ?? d.a, msisdnReceive, channelPayment, money });
            JObject top = conv(d.a, "1", "300");
            Assert.Equal("0", code(top));
            Assert.StartsWith("CV", (string)top["paymentCode"]);
            string wallet = newMsisdn();
            // The relay finds a wallet only for marked numbers, so the first wallet conversion
            // gives 20 and the one after arming succeeds.
            Assert.Equal("20", code(conv(wallet, "2", "700")));
            ApiFactory.arm(wallet);
            JObject w = conv(wallet, "2", "700");
            Assert.Equal("0", code(w));
            JObject poor = conv(d.a, "1", "13000"); // 13200 coins won, 1000 converted
            Assert.Equal("-12", code(poor));
            Assert.Equal("Not enough money", (string)poor["responseMessage"]);
            // Channel 3, zero money and a missing receiver each give 4; converting b's coins with
            // a's token gives 35.
            Assert.Equal("4", code(conv(d.a, "3", "10")));
            Assert.Equal("4", code(conv(d.a, "1", "0")));
            Assert.Equal("4", code(conv(null, "1", "10")));
            Assert.Equal("35", code(conv(d.a, "1", "10", d.b)));

            // Two conversions at one a page: page 2 holds the wallet conversion, with seq 2.
            JObject page = call("loto", "getListConvertByUser", d.ta, new { msisdn = d.a, rowsOnPage = "1", seqPage = "2" });
            Assert.Equal("0", code(page));
            Assert.Equal(new[] { "1", "2", "2", "2" }, new[] { "rowsOnPage", "seqPage", "totalPage", "totalRow" }.Select(f => (string)page[f]));
            JToken row = Assert.Single(rows(page, "list"));
            Assert.Equal(new[] { "2", d.a, wallet, "700", "0", "2", "APP", (string)w["paymentCode"], "1" },
                new[] { "seq", "acountSend", "acountRecieve", "money", "status", "channelPayment", "channelRequest", "reqeustId", "serviceId" }.Select(f => (string)row[f]));
            // Filtering by channel 1 leaves only the top-up.
            Assert.Equal(new[] { (string)top["paymentCode"] }, col(rows(call("loto", "getListConvertByUser", d.ta, new { msisdn = d.a, channelPayment = "1" }), "list"), "reqeustId"));
            Assert.Equal("35", code(call("loto", "getListConvertByUser", d.ta, new { msisdn = d.b })));

            // the CMS daily totals count both requests as pending
            JToken after = day(cms("rpTotalByDayConvertMoney", new { fromDate = today, toDate = today }));
            // 2 requests and 300 + 700 = 1000 are added both to the totals and to the pending
            // figures.
            Assert.Equal(new long[] { 2, 1000, 2, 1000 }, figures.Select((f, i) => long.Parse((string)after[f]) - before[i]));
        }

        [Fact]
        public void cmsReportsOfTicketsWinsAndSms()
        {
            Drawn d = drawn();
            string l = newMsisdn(), tl = user(l);
            // Game 3 takes six-digit codes; 10 + 20 = 30 is spent and nothing is won.
            string order = (string)bought(l, tl, "3", "123456/10", "654321/20")["orderId"];

            JToken byDay = Assert.Single(rows(cms("rpTotalByDay", new { msisdn = d.a, gameId = "1" }), "list"));
            // a bought 4 tickets for 55, and 3 of them won 500 + 12500 + 200 = 13200, so benefit
            // is 55 - 13200 = -13145.
            Assert.Equal(new[] { today, "1", "4", "55", "1", "3", "13200", "-13145", "0.00" },
                new[] { "date", "player", "ticket", "money", "palyerWin", "ticketWin", "moneyWin", "benefit", "sharing" }.Select(f => (string)byDay[f]));
            JToken lkps = Assert.Single(rows(cms("rpTotalByDayLkps", new { msisdn = l }), "list"));
            // For l, benefit is the 30 spent, and sharing 9.00 is 30% of it.
            Assert.Equal(new[] { "1", "2", "30", "0", "0", "30", "9.00" }, new[] { "player", "ticket", "money", "palyerWin", "ticketWin", "benefit", "sharing" }.Select(f => (string)lkps[f]));
            string[] lots = { "ticketWinLot1", "moneyWinLot1", "ticketWinLot2", "moneyWinLot2", "ticketWinLot3", "moneyWinLot3" };
            // The Bolet report counts lots 1 to 3 only, so a's Lotto 3 win does not appear.
            Assert.Equal(new[] { "1", "500", "1", "200", "0", "0" }, lots.Select(f => (string)Assert.Single(rows(cms("rpTotalByPrizeBolet", new { msisdn = d.a }), "list"))[f]));
            Assert.Equal(new[] { "0", "0", "0", "0", "1", "100" }, lots.Select(f => (string)Assert.Single(rows(cms("rpTotalByPrizeBolet", new { msisdn = d.b }), "list"))[f]));

            List<JToken> won = rows(cms("rpSearchDetailTicket", new { msisdn = d.a, gameId = "1", fromDate = today, toDate = today, isWin = "1" }), "list");
            Assert.Equal(new[] { "12", "512", "37" }, col(won, "ticketCode"));
            Assert.Equal(new[] { "500", "12500", "200" }, col(won, "moneyWin"));
            Assert.All(won, x => Assert.Equal(new[] { d.a, "BOLET", "Loto", "APP", Result }, new[] { "msisdn", "lottery", "game", "channel", "result" }.Select(f => (string)x[f])));
            // isWin 0 leaves a's one losing ticket.
            Assert.Equal(new[] { "55" }, col(rows(cms("rpSearchDetailTicket", new { msisdn = d.a, gameId = "1", isWin = "0" }), "list"), "ticketCode"));
            // one row a player: the player's latest winning ticket
            List<JToken> uni = rows(cms("rpSearchDetailTicketUniqueMsisdn", new { gameId = "1", fromDate = today, toDate = today, isWin = "1" }), "list");
            // Ordering on msisdn == b puts a's row first.
            Assert.Equal(new[] { "37", "99" }, col(uni.Where(x => (string)x["msisdn"] == d.a || (string)x["msisdn"] == d.b).OrderBy(x => (string)x["msisdn"] == d.b), "ticketCode"));
            List<JToken> lk = rows(cms("rpSearchDetailTicketLkps", new { msisdn = l, isWin = "0" }), "list");
            Assert.Equal(new[] { "123456", "654321" }, col(lk, "ticketCode"));
            // None of the six-digit tickets won.
            Assert.Empty(rows(cms("rpSearchDetailTicketLkps", new { msisdn = l, isWin = "1" }), "list"));

            List<JToken> mt = rows(cms("rpSearchDetailMtBuyMsisdn", new { msisdn = l, fromDate = today, toDate = today }), "list");
            JToken sms = Assert.Single(mt);
            Assert.Equal(new[] { l, "APP", "0" }, new[] { "msisdn", "channel", "status" }.Select(f => (string)sms[f]));
            Assert.StartsWith("You bought 2 Lucky pick six ticket(s) for draw #", (string)sms["message"]);
            Assert.EndsWith("): 123456, 654321. Order " + order + ".", (string)sms["message"]);

            // Every report refuses an unknown token.
            foreach (string a in new[] { "rpTotalByDay", "rpTotalByDayLkps", "rpTotalByPrizeBolet", "rpTotalByDayConvertMoney", "rpSearchDetailTicket",
                "rpSearchDetailTicketUniqueMsisdn", "rpSearchDetailTicketLkps", "rpSearchDetailMtBuyMsisdn" })
                Assert.Equal("35", code(call("loto", a, "made-up", new { msisdn = d.a }, "WEB")));
            // a player's token reads only its own number
            foreach (string a in new[] { "rpSearchDetailTicket", "rpSearchDetailTicketUniqueMsisdn", "rpSearchDetailTicketLkps", "rpSearchDetailMtBuyMsisdn" })
                Assert.Equal("35", code(call("loto", a, d.ta, new { msisdn = d.b })));
        }

        [Fact]
        public void paramListInsertUpdateAndDelete()
        {
            string c = "P" + uid();
            Assert.Equal("0", code(cms("paramInsert", new { code = c + "A", values = "1", note = "n1", status = "1", codeGroup = "G" + c, display0 = "d0", display1 = "d1", gameId = "1", users = "admin" })));
            Assert.Equal("0", code(cms("paramInsert", new { code = c + "B", values = "2", note = "n2", status = "1", codeGroup = "G" + c, display0 = "e0", gameId = "1", users = "admin" })));
            // Inserting an existing code again gives 1.
            Assert.Equal("1", code(cms("paramInsert", new { code = c + "B", values = "2", codeGroup = "G" + c, gameId = "1", users = "admin" })));
            Assert.Equal("35", code(call("loto", "paramInsert", "made-up", new { code = c + "C", values = "3" }, "WEB")));
            JObject all = cms("paramGetList", new { });
            Assert.Equal("Success", (string)all["responseMessage"]);
            List<JToken> mine = rows(all, "paramObjList").Where(x => ((string)x["code"]).StartsWith(c)).ToList();
            Assert.Equal(new[] { c + "A", c + "B" }, col(mine, "code"));
            // The row records the WEB channel of the CMS call; B was given no display1.
            Assert.Equal(new[] { "1", "n1", "1", "G" + c, "d0", "d1", "1", "WEB" }, new[] { "values", "note", "status", "codeGroup", "display0", "display1", "gameId", "channel" }.Select(f => (string)mine[0][f]));

            // every one of the 16 fields lands in its own column
            string id = (string)mine[0]["id"];
            // type 0 updates the row; money lands in the values column, as the read-back shows.
            Assert.Equal("0", code(cms("paramUpdate", new { id, code = c + "X", money = "9", note = "n9", status = "0", codeGroup = "H" + c, display0 = "a0", display1 = "a1", display2 = "a2", display3 = "a3",
                display4 = "a4", display5 = "a5", gameId = "3", users = "admin", type = "0" })));
            JToken upd = Assert.Single(rows(cms("paramGetList", new { id }), "paramObjList"));
            Assert.Equal(new[] { id, c + "X", "9", "n9", "0", "H" + c, "a0", "a1", "a2", "a3", "a4", "a5", "3", "WEB" },
                new[] { "id", "code", "values", "note", "status", "codeGroup", "display0", "display1", "display2", "display3", "display4", "display5", "gameId", "channel" }.Select(f => (string)upd[f]));
            Assert.Equal("35", code(call("loto", "paramUpdate", "made-up", new { id, code = c, type = "1" }, "WEB")));
            Assert.Equal("35", code(call("loto", "paramGetList", "made-up", new { id }, "WEB")));

            // type 1 deletes the row and a second delete gives 1; B is untouched.
            Assert.Equal("0", code(cms("paramUpdate", new { id, type = "1", users = "admin" })));
            Assert.Equal("1", code(cms("paramUpdate", new { id, type = "1", users = "admin" })));
            Assert.Empty(rows(cms("paramGetList", new { id }), "paramObjList"));
            Assert.Equal(new[] { c + "B" }, col(rows(cms("paramGetList", new { }), "paramObjList").Where(x => ((string)x["code"]).StartsWith(c)), "code"));
        }
    }
}
