/*
 * Runs the luckyGameCms controller's CMS jobs over HTTP against a shared database that is never
 * reset. Each fact that needs sold tickets calls drawn(), which builds one Draw per test process
 * under a lock: two newly registered numbers buy and confirm tickets in the open LKPW term, the
 * term is drawn by hand with result 12-34, and the cached term key is removed from Redis. POST
 * jobs go through cms(), which adds the token, channel, language and app key; the operator routes
 * go through get() with a query string. Data from earlier runs stays in the database, so
 * assertions filter by this run's numbers, term or unique user names, and totals are checked only
 * against lower bounds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using Xunit;

namespace ApiProcess.Tests
{
    // The jobs of the luckyGameCms controller through their real routes. The reports read one term of the LKPW game
    // (seeded by stubs/db/loto_cms_pkg.sql) that two new players buy tickets in (loto/buyTicket + confirmTicket, the
    // gateway armed for each charge) and that lkpwResultUpdate then draws, once per run: the database is shared and
    // not reset, so lists are read for this run's numbers, term and CMS users.
    [Collection("api")]
    public class LuckyGameCmsTests
    {
        /// <summary>
        /// The game id goes into every gameId field and into the Redis key TERM_9, and is matched
        /// against Game_Id in the operator category list.
        /// </summary>
        private const string game = "9";
        /// <summary>
        /// The app key is sent encrypted; the wrong-key fact encrypts a different string the same
        /// way to get -3.
        /// </summary>
        private static readonly string key = CustomEncryption.Encrypt("backend-cms-key");
        /// <summary>
        /// Fixed once when the type is initialised, so every fact filters the reports by the same
        /// dd/MM/yyyy string. The CMS ranges take this format and echo it back, as the batch
        /// fromDate and the day row's date show.
        /// </summary>
        private static readonly string today = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        /// <summary>
        /// Static, like draw, because xUnit builds a new instance for each fact while all facts
        /// must share one draw.
        /// </summary>
        private static readonly object once = new object();
        private static Draw draw;

        private readonly ApiFactory api;
        private readonly string token;
        /// <summary>
        /// The fixture comes from the "api" collection; the token is fetched per instance and is
        /// the default token that cms() sends.
        /// </summary>
        public LuckyGameCmsTests(ApiFactory api) { this.api = api; token = api.adminToken(); }

        // a: tickets 12 (10) and 34 (20), b: tickets 12 (5) and 56 (30); result 12-34: prize 1 pays 70x, prize 2 10x
        private class Draw { public string term, a, b, billA, cms; }

        /// <summary>
        /// Eight hex characters of a new GUID keep CMS user names, request ids, batch names and
        /// parameter groups unique across runs on the shared database.
        /// </summary>
        private static string uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Builds a 12-character number: "8559" followed by the GUID hash modulo 100000000, padded
        /// by D8, so a hash of 1234 gives 855900001234. A fresh number also serves as the unknown
        /// subscriber in the negative checks.
        /// </summary>
        private static string msisdn() { return "8559" + (Math.Abs(Guid.NewGuid().GetHashCode()) % 100000000).ToString("D8"); }

        /// <summary>
        /// Parses with the invariant culture, so "9.09" reads the same under any locale; used for
        /// lower bounds and sum identities.
        /// </summary>
        private static decimal num(JToken t) { return decimal.Parse((string)t, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Answers an empty array when the field is missing or not an array, so a failed response
        /// fails a count or Single assertion instead of throwing on null.
        /// </summary>
        private static JArray list(JObject r, string field) { return r[field] as JArray ?? new JArray(); }

        // api/luckyGameCms/<action>/data with the admin token, the app key and the standard fields
        private JObject cms(string action, object body = null, string appKey = null)
        {
            // A JObject body is used as it is, an anonymous object is converted, and null gives an
            // empty body that carries only the standard fields.
            JObject o = body as JObject ?? (body == null ? new JObject() : JObject.FromObject(body));
            // The token is filled in only when the body has none, so the wrong-token fact can send
            // its own; channel, language and key are always overwritten, with appKey replacing the
            // default key.
            o["token"] = o["token"] ?? token; o["channel"] = "WEB"; o["language"] = "0"; o["key"] = appKey ?? key;
            return api.post("luckyGameCms", action, o.ToString());
        }

        private JObject get(string action, string query)
        {
            // Uses a fresh client from the factory and blocks on .Result; the query follows /data?
            // as given, so an empty query still ends with "?".
            HttpResponseMessage resp = api.CreateClient().GetAsync("/api/luckyGameCms/" + action + "/data?" + query).Result;
            string text = resp.Content.ReadAsStringAsync().Result;
            // A non-200 status fails with the status and the body text. A 200 alone proves little,
            // because these routes report failure in their own success flag.
            Assert.True(resp.StatusCode == System.Net.HttpStatusCode.OK, resp.StatusCode + " " + text);
            return JObject.Parse(text);
        }

        private Draw drawn()
        {
            // Runs makeDraw at most once per process. If it throws, draw stays null and the next
            // fact tries again.
            lock (once)
                return draw ?? (draw = makeDraw());
        }

        private Draw makeDraw()
        {
            // Two new numbers give a clean ticket history for the exact per-player checks, and the
            // unique CMS name identifies this run's row in the draw history.
            Draw d = new Draw { a = msisdn(), b = msisdn(), cms = "cms" + uid() };
            // Takes the first term listed with status 1; the purchases below then assert that they
            // landed in that term.
            d.term = (string)list(cms("getTermList", new { gameId = game, status = "1" }), "listTerm")[0]["id"];
            // Only a's bill code is kept, because the reports check billCode only for a's rows.
            d.billA = buy(d.a, d.term, new[] { ("12", "10"), ("34", "20") });
            buy(d.b, d.term, new[] { ("12", "5"), ("56", "30") });
            // With result 12-34, a's ticket 12 pays 10 x 70 = 700 (prize 1) and ticket 34 pays 20
            // x 10 = 200 (prize 2). b's ticket 12 pays 5 x 70 = 350 and 56 loses. That makes 65
            // sold, 1250 paid and three winning tickets, the figures the reports assert.
            JObject r = cms("lkpwResultUpdate", new { usersName = d.cms, randomId = d.term, result = "12-34", action = "1", note = "drawn by hand" });
            Assert.Equal("0", (string)r["responseCode"]);
            // the program keeps the open term in Redis for ten seconds: drop the drawn one for the runs after
            CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection("127.0.0.1", "6379", "");
            redis.connet();
            // The key is TERM_ plus the game id in the token database index; the connection must
            // be opened before the delete.
            redis.delByKey(redis.DB_INDEX_TOKEN, "TERM_" + game);
            return d;
        }

        // one paid purchase of the open term by a new player; answers the order (bill) code
        private string buy(string m, string term, (string code, string money)[] tickets)
        {
            // Registers the number as both user name and msisdn; the token it returns is the
            // player's token for buying.
            JObject reg = api.post("userApi", "usersRegister", new { command = "REGIST", users = m, pass = "p1", msisdn = m, channel = "APP", role = "USER", language = "0" });
            string tk = (string)reg["token"];
            // The value tuples are turned into anonymous objects so that the JSON carries code and
            // money properties rather than tuple item names.
            var ticket = tickets.Select(t => new { t.code, t.money }).ToArray();
            JObject b = api.post("loto", "buyTicket", new { msisdn = m, token = tk, channel = "APP", language = "0", gameId = game, requestId = uid(), ticket });
            Assert.Equal("0", (string)b["responseCode"]);
            // If the open term changed between reading the list and buying, the draw below would
            // miss these tickets, so the fact stops here.
            Assert.Equal(term, (string)b["termObj"]["id"]);
            // Armed once per purchase and just before confirmTicket, the call that charges.
            ApiFactory.arm(m);
            JObject ok = api.post("loto", "confirmTicket", new { requestId = uid(), transIdByTicket = (string)b["transId"], token = tk, channel = "APP" });
            Assert.Equal("0", (string)ok["responseCode"]);
            // The orderId from confirmation is the value the reports later show as billCode.
            return (string)ok["orderId"];
        }

        [Fact]
        public void termsAndResultsSetByHand()
        {
            Draw d = drawn();
            JObject r = cms("getTermList", new { gameId = game, id = d.term });
            Assert.Equal(game, (string)r["gameId"]);
            JToken t = Assert.Single(list(r, "listTerm"));
            // The drawn term reports status 3 and a countdown of 0, while the next open term
            // reports status 1 with an empty result.
            Assert.Equal(("3", "12-34", "3", "0"), ((string)t["status"], (string)t["result"], (string)t["split"], (string)t["countDownSeconds"]));

            // the draw opened the next term, listed first
            r = cms("getTermList", new { gameId = game, rowsOnPage = "2", seqPage = "1" });
            JArray terms = list(r, "listTerm");
            Assert.Equal(("2", "1", "1", ""), ((string)r["rowsOnPage"], (string)r["seqPage"], (string)terms[0]["status"], (string)terms[0]["result"]));
            // Terms are listed newest first, so the drawn term sits directly after the one the
            // draw opened.
            Assert.Equal(d.term, (string)terms[1]["id"]);
            string open = (string)terms[0]["id"];

            // the log needs no token, only the app key
            r = api.post("luckyGameCms", "lkpwResultGetHis", new { randomId = d.term, key, language = "0" });
            // Single works because each run draws a different term, so the term's history holds
            // only this run's update.
            JToken h = Assert.Single(list(r, "listHis"));
            Assert.Equal(("12-34", d.cms, "3", "1", "drawn by hand"), ((string)h["result"], (string)h["usersName"], (string)h["status"], (string)h["action"], (string)h["note"]));

            // Drawing an already drawn term answers 2.
            Assert.Equal("2", (string)cms("lkpwResultUpdate", new { usersName = d.cms, randomId = d.term, result = "55-66", action = "1" })["responseCode"]);
            // A malformed result on the open term answers 4, so the test never draws the term
            // later runs will use.
            Assert.Equal("4", (string)cms("lkpwResultUpdate", new { usersName = d.cms, randomId = open, result = "1x-2", action = "1" })["responseCode"]);
            // An unknown term answers 1, as does the history of a term not yet drawn.
            Assert.Equal("1", (string)cms("lkpwResultUpdate", new { usersName = d.cms, randomId = "999999999", result = "12", action = "1" })["responseCode"]);
            Assert.Equal("1", (string)api.post("luckyGameCms", "lkpwResultGetHis", new { randomId = open, key })["responseCode"]);
        }

        [Fact]
        public void revenueAndPayoutReports()
        {
            Draw d = drawn();
            object range = new { gameId = game, fromDate = today, toDate = today };
            // Filtering by this run's two numbers leaves exactly the four ticket rows.
            JToken[] sold = list(cms("cmsRevenueDetail", range), "list").Where(x => (string)x["msisdn"] == d.a || (string)x["msisdn"] == d.b).ToArray();
            Assert.Equal(4, sold.Length);
            JToken t = sold.Single(x => (string)x["msisdn"] == d.a && (string)x["price"] == "10");
            // Revenue holds the 10% tax inside the price: 10 / 1.10 = 9.09 before tax, and 10 -
            // 9.09 = 0.91 tax.
            Assert.Equal(("Lucky power", d.billA, "1", "10", "9.09", "10", "0.91"), ((string)t["gameName"], (string)t["billCode"], (string)t["quantity"],
                (string)t["moneyAfterTax"], (string)t["moneyBeforeTax"], (string)t["tax"], (string)t["moneyTax"]));

            JToken total = Assert.Single(list(cms("cmsRevenueTotal", range), "list"));
            Assert.Equal(("Lucky power", "10"), ((string)total["gameName"], (string)total["tax"]));
            // The day's totals include earlier runs, so only this run's 4 tickets and 65 are lower
            // bounds.
            Assert.True(num(total["total"]) >= 4 && num(total["moneyAfterTax"]) >= 65);
            // For revenue, after-tax equals before-tax plus tax.
            Assert.Equal(num(total["moneyAfterTax"]), num(total["moneyBeforeTax"]) + num(total["moneyTax"]));

            JToken[] paid = list(cms("cmsPaymentDetail", range), "list").Where(x => (string)x["msisdn"] == d.a || (string)x["msisdn"] == d.b).ToArray();
            // The prizes 200, 350 and 700 all have three digits, so string order matches numeric
            // order.
            Assert.Equal(new[] { "200", "350", "700" }, paid.Select(x => (string)x["moneyBeforeTax"]).OrderBy(x => x));
            t = paid.Single(x => (string)x["moneyBeforeTax"] == "700");
            // Payouts deduct the tax from the prize: 10% of 700 is 70, leaving 630.
            Assert.Equal(("First prize", d.a, d.billA, "10", "70", "630"), ((string)t["gameName"], (string)t["msisdn"], (string)t["billCode"], (string)t["tax"],
                (string)t["moneyTax"], (string)t["moneyAfterTax"]));
            total = Assert.Single(list(cms("cmsPaymentTotal", range), "list"));
            Assert.True(num(total["total"]) >= 3 && num(total["moneyBeforeTax"]) >= 1250);
            // The payout identity runs the other way from revenue: before-tax equals after-tax
            // plus tax.
            Assert.Equal(num(total["moneyBeforeTax"]), num(total["moneyAfterTax"]) + num(total["moneyTax"]));

            JToken term = list(cms("cmsTotalByTern", range), "list").Single(x => (string)x["randomId"] == d.term);
            // The term holds only this run's tickets, so the values are exact: rate = 1250 x 100 /
            // 65 = 1923.0769, shown as 1923.08.
            Assert.Equal(("12-34", "3", "65", "1250", "1923.08"), ((string)term["result"], (string)term["status"], (string)term["money"], (string)term["moneyWin"], (string)term["rate"]));

            // An unknown game answers 1.
            Assert.Equal("1", (string)cms("cmsRevenueTotal", new { gameId = "no-such-game" })["responseCode"]);
        }

        [Fact]
        public void trafficAndTopPlayers()
        {
            Draw d = drawn();
            JObject total = cms("cmsGetTraficTotal", new { gameId = game, fromDate = today, toDate = today });
            Assert.Equal("0", (string)total["responseCode"]);
            // Lower bounds again, from two players, four tickets, three winning tickets and 1250
            // paid.
            Assert.True(num(total["uniqueUsers"]) >= 2 && num(total["totalTicket"]) >= 4 && num(total["totalTicketWin"]) >= 3 && num(total["totalMoneyWin"]) >= 1250);
            JToken day = Assert.Single(list(cms("cmsGetTraficByDay", new { gameId = game, fromDate = today, toDate = today }), "listRevenue"));
            Assert.Equal((today, game), ((string)day["date"], (string)day["gameId"]));
            // A one-day range gives one day row that mirrors the totals field by field;
            // uniqueUsers there is totalUser here.
            Assert.Equal(new[] { total["uniqueUsers"], total["totalTicket"], total["totalMoney"], total["totalTicketWin"], total["totalMoneyWin"] }.Select(x => (string)x),
                new[] { day["totalUser"], day["totalTicket"], day["totalMoney"], day["totalTicketWin"], day["totalMoneyWin"] }.Select(x => (string)x));
            // The rate is winnings x 100 / money, rounded to two places with midpoints away from
            // zero.
            Assert.Equal(Math.Round(num(total["totalMoneyWin"]) * 100 / num(total["totalMoney"]), 2, MidpointRounding.AwayFromZero), num(day["rate"]));

            // type 2: by winnings, biggest first
            JArray top = list(cms("cmsGetTop", new { gameId = game, fromDate = today, toDate = today, type = "2" }), "listLotoCusTop");
            JToken ta = top.Single(x => (string)x["isdn"] == d.a), tb = top.Single(x => (string)x["isdn"] == d.b);
            // a's money is 700 + 200 = 900 and b's is 350, so a ranks above b.
            Assert.Equal(("900", "350"), ((string)ta["money"], (string)tb["money"]));
            Assert.True(int.Parse((string)ta["seq"]) < int.Parse((string)tb["seq"]));
            Assert.Equal(top.Select(x => num(x["money"])).OrderByDescending(x => x), top.Select(x => num(x["money"])));
            JObject page = cms("cmsGetTop", new { gameId = game, fromDate = today, toDate = today, type = "2", rowsOnPage = "1", seqPage = "2" });
            Assert.Equal(("1", "2", top.Count.ToString()), ((string)page["rowsOnPage"], (string)page["seqPage"], (string)page["totalPage"]));
            // Page 2 of size 1 holds the row with seq 2, so seq is the overall rank, and totalPage
            // equals the full list's count.
            Assert.Equal("2", (string)Assert.Single(list(page, "listLotoCusTop"))["seq"]);

            total = cms("cmsGetTraficTotal", new { gameId = game, fromDate = "01/01/2000", toDate = "01/01/2000" });
            // A day with no sales still answers zeros rather than an empty response.
            Assert.Equal(("0", "0"), ((string)total["totalTicket"], (string)total["totalMoney"]));
        }

        [Fact]
        public void ticketLookup()
        {
            Draw d = drawn();
            JObject r = cms("cmsGetInfoTicket", new { gameId = game, msisdn = d.a });
            JArray tickets = list(r, "listTicketInfo");
            // a's tickets come back as 34 then 12, the reverse of the order they were bought in.
            Assert.Equal(new[] { "34", "12" }, tickets.Select(x => (string)x["ticket"]));
            // Ticket 34 won its second prize: 20 x 10 = 200.
            Assert.Equal(("20", "Won 200", d.term, d.billA, d.a), ((string)tickets[0]["money"], (string)tickets[0]["note"], (string)tickets[0]["randomId"],
                (string)tickets[0]["billCode"], (string)tickets[0]["users"]));
            r = cms("cmsGetInfoTicket", new { gameId = game, msisdn = d.a, rowsOnPage = "1", seqPage = "2" });
            Assert.Equal(("1", "2", "2"), ((string)r["rowsOnPage"], (string)r["seqPage"], (string)r["totalPage"]));
            // Two tickets at one per page make two pages, and page 2 holds ticket 12.
            Assert.Equal("12", (string)Assert.Single(list(r, "listTicketInfo"))["ticket"]);

            JArray wins = list(cms("cmsGetTicketWin", new { gameId = game, msisdn = d.a }), "listTicketWin");
            Assert.Equal(new[] { "P1", "P2" }, wins.Select(x => (string)x["winnerCode"]).OrderBy(x => x));
            JToken w = wins.Single(x => (string)x["winnerCode"] == "P2");
            // The P2 win points back to ticket 34 through betId. It stays unpaid (isPay 0) because
            // the export fact pays only b's prize.
            Assert.Equal(("Second prize", (string)tickets[0]["id"], d.term, "1", "0"), ((string)w["winnerName"], (string)w["betId"],
                (string)w["randomId"], (string)w["isPayOnline"], (string)w["isPay"]));

            // A number that never played answers 1.
            Assert.Equal("1", (string)cms("cmsGetInfoTicket", new { gameId = game, msisdn = msisdn() })["responseCode"]);
        }

        [Fact]
        public void lockAndUnlockASubscriber()
        {
            Draw d = drawn();
            // A fresh subId groups just this run's two locks, so searching by it returns only
            // them.
            string sub = "S" + uid();
            foreach (string m in new[] { d.a, d.b })
                Assert.Equal("0", (string)cms("cmsLockByMsisdn", new { subId = sub, msisdn = m, users = "admin", isLock = "1", note = "fraud" })["responseCode"]);
            JArray found = list(cms("cmsSearMsisdn", new { subId = sub }), "listSeachMsisdn");
            // Results are ordered by msisdn.
            Assert.Equal(new[] { d.a, d.b }.OrderBy(x => x), found.Select(x => (string)x["msisdn"]));
            Assert.All(found, x => Assert.Equal((sub, "1", "Locked", "fraud"), ((string)x["subId"], (string)x["status"], (string)x["msg"], (string)x["note"])));
            // Both numbers registered in buy(), so lastLogin is set, and the lock just stamped
            // lockDate.
            Assert.All(found, x => Assert.False(string.IsNullOrEmpty((string)x["lastLogin"]) || string.IsNullOrEmpty((string)x["lockDate"])));

            Assert.Equal("0", (string)cms("cmsLockByMsisdn", new { subId = sub, msisdn = d.a, users = "admin", isLock = "0", note = "cleared" })["responseCode"]);
            // Unlocking updates the existing row, since the search by number still finds exactly
            // one.
            JToken a = Assert.Single(list(cms("cmsSearMsisdn", new { msisdn = d.a }), "listSeachMsisdn"));
            Assert.Equal(("0", "Active", "cleared"), ((string)a["status"], (string)a["msg"], (string)a["note"]));

            JObject r = cms("cmsLockByMsisdn", new { subId = sub, msisdn = d.b, users = "admin", note = "no flag" });
            // Without an isLock flag the call answers -1 with message Err.
            Assert.Equal(("-1", "Err"), ((string)r["responseCode"], (string)r["responseMessage"]));
            Assert.Equal("1", (string)cms("cmsSearMsisdn", new { msisdn = msisdn() })["responseCode"]);
        }

        [Fact]
        public void blacklistImportAndList()
        {
            // A unique importing user scopes backListGetList to this fact's rows.
            string users = "cms" + uid(), m1 = msisdn(), m2 = msisdn();
            Assert.Equal("0", (string)cms("blackInsertData", new { users, data = new[] { new { msisdn = m1, isLock = "1", note = "spam" }, new { msisdn = m2, isLock = "0", note = "ok" } } })["responseCode"]);
            JObject r = cms("backListGetList", new { usersName = users });
            JArray rows = list(r, "listLotoBlackList");
            // Rows come back in import order, each tagged with the importing user.
            Assert.Equal(new[] { (m1, "1", "spam"), (m2, "0", "ok") }, rows.Select(x => ((string)x["msisdn"], (string)x["isLock"], (string)x["note"])));
            Assert.All(rows, x => Assert.Equal(users, (string)x["users"]));

            // a number imported again is updated, not added
            Assert.Equal("0", (string)cms("blackInsertData", new { users, data = new[] { new { msisdn = m1, isLock = "0", note = "appeal" } } })["responseCode"]);
            r = cms("backListGetList", new { usersName = users, rowsOnPage = "1", seqPage = "1" });
            // Two rows at one per page make two pages, so re-importing m1 did not add a row.
            Assert.Equal(("1", "1", "2"), ((string)r["rowsOnPage"], (string)r["seqPage"], (string)r["totalPage"]));
            JToken b = Assert.Single(list(r, "listLotoBlackList"));
            Assert.Equal((m1, "0", "appeal"), ((string)b["msisdn"], (string)b["isLock"], (string)b["note"]));

            // a row without a number refuses the whole import
            Assert.Equal("-2", (string)cms("blackInsertData", new { users, data = new[] { new { msisdn = msisdn(), isLock = "1", note = "x" }, new { msisdn = "", isLock = "1", note = "x" } } })["responseCode"]);
            // Still two rows: the valid first row of the refused import was not written either.
            Assert.Equal(2, list(cms("backListGetList", new { usersName = users }), "listLotoBlackList").Count);

            // an import with no rows writes nothing
            int all = list(cms("backListGetList", new { }), "listLotoBlackList").Count;
            Assert.Equal("0", (string)cms("blackInsertData", new { users, data = new object[0] })["responseCode"]);
            Assert.Equal(all, list(cms("backListGetList", new { }), "listLotoBlackList").Count);
        }

        [Fact]
        public void payoutExportWorkflow()
        {
            Draw d = drawn();
            string users = "cms" + uid(), name = "Batch " + uid();
            Assert.Equal("0", (string)cms("exportCreated", new { usersName = users, gameId = game, name, fromDate = today, toDate = today })["responseCode"]);
            // The same request without toDate answers 4, and only the first batch is created.
            Assert.Equal("4", (string)cms("exportCreated", new { usersName = users, gameId = game, name, fromDate = today })["responseCode"]);
            JToken batch = Assert.Single(list(cms("exportGetList", new { usersName = users }), "listLotoExportGet"));
            string id = (string)batch["id"];
            // A new batch has status 0 and echoes its name, game and date range.
            Assert.Equal((name, game, today, today, "0"), ((string)batch["name"], (string)batch["gameId"], (string)batch["fromDate"], (string)batch["toDate"], (string)batch["status"]));
            Assert.StartsWith("EX", (string)batch["code"]);

            JArray winners = list(cms("exportWinnerGetData", new { gameId = game, fromDate = today, toDate = today }), "listLotoExportData");
            JToken wb = winners.Single(x => (string)x["msisdn"] == d.b);
            // b's prize is P1 paid online and still unpaid before the export.
            Assert.Equal(("350", "P1", "1", "0"), ((string)wb["money"], (string)wb["winnerCode"], (string)wb["isPayOnline"], (string)wb["isPay"]));
            // a has two winner rows, one for each winning ticket.
            Assert.Equal(2, winners.Count(x => (string)x["msisdn"] == d.a));

            // the paid file: b's prize and a row the system has no winner for
            var data = new[] { new { winnerId = (string)wb["winnerId"], msisdn = d.b, money = "350", randomId = d.term, betId = (string)wb["betId"], winnerCode = "P1" },
                               new { winnerId = "0", msisdn = "85500000000", money = "50", randomId = d.term, betId = "0", winnerCode = "P2" } };
            Assert.Equal("0", (string)cms("exportInsertData", new { exportId = id, data })["responseCode"]);
            batch = Assert.Single(list(cms("exportGetList", new { exportId = id }), "listLotoExportGet"));
            // moneyImport is 350 + 50 = 400; the 50 row matches no system winner.
            Assert.Equal(("400", "50"), ((string)batch["moneyImport"], (string)batch["moneyNotSys"]));
            // moneySystem covers every winner of the day in the shared database, so only its
            // difference from moneyNotImport is checked; it leaves b's matched 350.
            Assert.Equal(350m, num(batch["moneySystem"]) - num(batch["moneyNotImport"]));

            Func<string, string[]> byId = type => list(cms("exportWinnerGetDataById", new { usersName = users, exportId = id, type }), "listLotoExportData").Select(x => (string)x["winnerId"]).ToArray();
            // Type 2 lists both imported rows in file order and type 4 only the unmatched one;
            // type 1 includes b's winner and type 3 does not.
            Assert.Equal(new[] { (string)wb["winnerId"], "0" }, byId("2"));
            Assert.Equal(new[] { "0" }, byId("4"));
            Assert.Contains((string)wb["winnerId"], byId("1"));
            Assert.DoesNotContain((string)wb["winnerId"], byId("3"));

            Assert.Equal("0", (string)cms("exportAction", new { usersName = users, exportId = id, type = "1", note = "paid" })["responseCode"]);
            // After the batch is accepted with type 1, a second action answers 2, and a re-import
            // answers -2.
            Assert.Equal("2", (string)cms("exportAction", new { usersName = users, exportId = id, type = "2", note = "late" })["responseCode"]);
            Assert.Equal("-2", (string)cms("exportInsertData", new { exportId = id, data })["responseCode"]);
            batch = Assert.Single(list(cms("exportGetList", new { exportId = id, status = "1" }), "listLotoExportGet"));
            Assert.Equal(users, (string)batch["acceptUsers"]);
            JArray paid = list(cms("exportWinnerGetData", new { gameId = game, fromDate = today, toDate = today, isPayType = "1" }), "listLotoExportData");
            // Accepting the batch marks b's prize as paid, so the isPayType 1 list now holds it.
            Assert.Contains((string)wb["winnerId"], paid.Select(x => (string)x["winnerId"]));

            JArray his = list(cms("exportGetHis", new { exportId = id, usersName = users }), "listLotoExportHis");
            // History is newest first; the CREATE entry's note is the batch name.
            Assert.Equal(new[] { ("ACCEPT", "1", "paid"), ("CREATE", "0", name) }, his.Select(x => ((string)x["action"], (string)x["status"], (string)x["note"])));
        }

        [Fact]
        public void paramsListAndUpdate()
        {
            // A unique group keeps this run's parameters apart from those left by earlier runs.
            string group = "G" + uid();
            // Parameters are inserted through the loto controller, so its token, channel and
            // language are set here by hand rather than by cms().
            foreach (string code in new[] { group + "A", group + "B" })
                Assert.Equal("0", (string)api.post("loto", "paramInsert", new { token, channel = "WEB", language = "0", code, values = "1", note = "n", status = "1", codeGroup = group,
                    display0 = "d0", display1 = "d1", display2 = "d2", display3 = "d3", display4 = "d4", display5 = "d5", gameId = game, users = "admin" })["responseCode"]);
            JArray ps = list(cms("cmsGetParamList", new { codeGroup = group }), "listParam");
            Assert.Equal(new[] { group + "A", group + "B" }, ps.Select(x => (string)x["code"]));
            // The second row is B, because the list follows insertion order.
            string id = (string)ps[1]["id"];

            Assert.Equal("0", (string)cms("cmsParamUpdate", new { id, values = "2", note = "n2", display0 = "e0", display1 = "e1", display2 = "e2", display3 = "e3", display4 = "e4", display5 = "e5" })["responseCode"]);
            JToken p = Assert.Single(list(cms("cmsGetParamList", new { codeGroup = group, code = group + "B" }), "listParam"));
            // The update changes values, note and displays but leaves codeGroup and gameId as
            // inserted.
            Assert.Equal(("2", "n2", "e0", "e5", group, game), ((string)p["values"], (string)p["note"], (string)p["display0"], (string)p["display5"], (string)p["codeGroup"], (string)p["gameId"]));

            // every field is required (the message in language 0); an unknown id changes nothing
            JObject r = cms("cmsParamUpdate", new { id, values = "3", note = "n3", display0 = "e0", display1 = "e1", display2 = "e2", display3 = "e3", display4 = "e4" });
            Assert.Equal(("4", "Invalid request"), ((string)r["responseCode"], (string)r["responseMessage"]));
            // An unknown id answers 1.
            Assert.Equal("1", (string)cms("cmsParamUpdate", new { id = "999999999", values = "3", note = "n3", display0 = "e0", display1 = "e1", display2 = "e2", display3 = "e3", display4 = "e4", display5 = "e5" })["responseCode"]);
            // Value 2 remains, so neither refused update wrote anything.
            Assert.Equal("2", (string)list(cms("cmsGetParamList", new { codeGroup = group, code = group + "B" }), "listParam")[0]["values"]);
        }

        [Fact]
        public void operatorBalanceApi()
        {
            Draw d = drawn();
            JObject r = get("cCategoryBalance", "opr_sid=1");
            // With opr_sid the route answers success and code 0001, and lists game 9 as Lucky
            // power with status 1.
            Assert.Equal((true, "0001"), ((bool)r["success"], (string)r["code"]));
            JToken g = ((JArray)r["data"]).Single(x => (string)x["Game_Id"] == game);
            Assert.Equal(("Lucky power", "1"), ((string)g["Game_Name"], (string)g["Status"]));
            r = get("cCategoryBalance", "");
            // With no query it answers success false, code 0000 and the message Data is null.
            Assert.Equal((false, "0000", "Data is null."), ((bool)r["success"], (string)r["code"], (string)r["message"]));

            // These operator routes take yyyy-MM-dd dates, unlike the dd/MM/yyyy used by the CMS
            // ranges.
            string day = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), q = "opr_sid=1&member_code=" + d.a + "&delivery_start=" + day + "&delivery_end=" + day;
            // the two prizes, oldest first, each with the balance after it
            JArray moves = (JArray)get("cBalance", q + "&set_page=1&page_amount=10&order_mode=ASC")["data"];
            Assert.Equal(new[] { 200L, 700L }, moves.Select(x => (long)x["Amount"]).OrderBy(x => x));
            // A new player starts at zero, so the first move's balance equals its own amount and
            // the second reaches 900.
            Assert.Equal(((long)moves[0]["Amount"], 900L), ((long)moves[0]["Current_Amount"], (long)moves[1]["Current_Amount"]));
            Assert.All(moves, x => Assert.Equal((d.a, day), ((string)x["Member_Code"], (string)x["Delivery_Date"])));
            r = get("cBalance", q + "&set_page=2&page_amount=1&order_mode=DESC");
            // Sorted DESC, page 2 of size 1 is the older move.
            Assert.Equal((long)moves[0]["Current_Amount"], (long)Assert.Single((JArray)r["data"])["Current_Amount"]);

            r = get("cWithdrawalHistory", "opr_sid=1&member_code=" + d.a);
            Assert.Equal((true, d.a, 900L), ((bool)r["success"], (string)r["data"]["member_code"], (long)r["data"]["current_amount"]));
            r = get("cWithdrawalHistory", "opr_sid=1&member_code=" + msisdn());
            // An unknown member still succeeds here, with a balance of 0.
            Assert.Equal((true, 0L), ((bool)r["success"], (long)r["data"]["current_amount"]));

            r = get("cGameResult", q + "&set_page=1&page_amount=10&order_mode=ASC");
            JArray res = (JArray)r["data"];
            // One row per ticket in ascending order: 12 bet 10 and won 700, 34 bet 20 and won 200.
            Assert.Equal(new[] { ("12", 10L, 700L), ("34", 20L, 200L) }, res.Select(x => ((string)x["Ticket"], (long)x["Bet_Amount"], (long)x["Win_Amount"])));
            Assert.All(res, x => Assert.Equal(("Lucky power", d.term), ((string)x["Game_Name"], (string)x["Term_Id"])));
            r = get("cGameResult", "opr_sid=1&member_code=" + msisdn());
            // Unlike the withdrawal history, an unknown member makes the results route answer
            // success false with code 0000.
            Assert.Equal((false, "0000"), ((bool)r["success"], (string)r["code"]));
        }

        [Fact]
        public void aWrongAppKeyAnswersMinus3AndAWrongToken35()
        {
            // Encrypted the same way as the real key, so only the key's value differs.
            string wrong = CustomEncryption.Encrypt("not-the-cms-key");
            string[] actions = { "getTermList", "lkpwResultUpdate", "lkpwResultGetHis", "cmsRevenueTotal", "cmsRevenueDetail", "cmsPaymentTotal",
                "cmsPaymentDetail", "cmsTotalByTern", "cmsGetTraficTotal", "cmsGetTraficByDay", "cmsGetTop", "cmsGetInfoTicket", "cmsGetTicketWin",
                "cmsSearMsisdn", "cmsLockByMsisdn", "blackInsertData", "backListGetList", "exportCreated", "exportGetList", "exportWinnerGetData",
                "exportInsertData", "exportWinnerGetDataById", "exportAction", "exportGetHis", "cmsGetParamList", "cmsParamUpdate" };
            foreach (string action in actions)
                Assert.True("-3" == (string)cms(action, null, wrong)["responseCode"], action);
            Assert.Equal("Invalid key", (string)cms("getTermList", null, wrong)["responseMessage"]);
            // The key is right but the token is not, which answers 35; cms() keeps the token
            // supplied in the body.
            Assert.Equal("35", (string)cms("cmsGetTraficTotal", new { token = "made-up" })["responseCode"]);
        }
    }
}
