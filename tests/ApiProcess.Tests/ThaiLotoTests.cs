/*
 * Integration tests for the thailanloto actions of game 2. Each test registers its own buyers
 * through userApi and drives the lottery through the shared call helper, which adds the token,
 * channel, language and a fresh requestId to every request. A purchase is a buy followed by a
 * confirm, and a confirm pays only when ApiFactory.arm was called for the buyer's msisdn before
 * it. Admin report and draw actions use the admin token on WEB. The draw test closes the open
 * term, pays its winners and then deletes the cached term so that later tests see the new open
 * term.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiProcess.Tests
{
    // thailanloto: the Thai lottery (game 2) on its open term. Buyers are end users registered with their msisdn as
    // user name; the gateway stand-in charges a number only after the test armed it. The free-code pool is shared
    // with other tests, so no test counts on its size; the codes a test buys itself are below every seeded free code.
    [Collection("api")]
    public class ThaiLotoTests
    {
        /// <summary>
        /// The game id sent as gameId, and as type to the term actions; the cache key deleted after
        /// the draw is also built from it, as TERM_2.
        /// </summary>
        private const string game = "2";
        private static readonly Random rnd = new Random();
        /// <summary>
        /// For each prize code, the number of trailing digits of the drawn result that a winning
        /// ticket must match. For example, G4 with result 123456 is won by any ticket ending in
        /// 456, and G7 with result 123456 by any ticket ending in 56.
        /// </summary>
        private static readonly Dictionary<string, int> digits = new Dictionary<string, int>
            { { "G1", 6 }, { "G2", 5 }, { "G3", 4 }, { "G4", 3 }, { "G5", 3 }, { "G6", 2 }, { "G7", 2 } };
        private readonly ApiFactory api;
        private readonly string admin;
        /// <summary>
        /// The admin token is fetched once per test class instance, and every cms and draw action
        /// reuses it.
        /// </summary>
        public ThaiLotoTests(ApiFactory api) { this.api = api; admin = api.adminToken(); }

        /// <summary>
        /// Eight hex characters of a new Guid, used for request ids, channel names and promotion
        /// codes that no other test will repeat.
        /// </summary>
        private static string uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        /// <summary>
        /// Formats today's date the same way the report actions take fromDate and toDate and return
        /// their date column, so one value serves for both the filter and the check.
        /// </summary>
        private static string today() { return DateTime.Now.ToString("dd/MM/yyyy"); }

        // an action of thailanloto with the caller's token and the standard fields
        private JObject call(string action, string token, string channel, object fields)
        {
            // Fields that are already present are kept. Only token and channel are always
            // overwritten, while language and requestId are filled only when the caller left them
            // out.
            JObject body = JObject.FromObject(fields);
            body["token"] = token;
            body["channel"] = channel;
            if (body["language"] == null) body["language"] = "0";
            if (body["requestId"] == null) body["requestId"] = uid();
            return api.post("thailanloto", action, body.ToString());
        }

        /// <summary>
        /// Turns a missing or JSON null list into an empty array, so callers can run Assert.Empty,
        /// Single and All without a null check.
        /// </summary>
        private static JToken[] rows(JToken list)
        {
            return list == null || list.Type == JTokenType.Null ? new JToken[0] : list.ToArray();
        }

        // a new end user (user name = msisdn) registered and logged in on the channel: its token
        private string user(string msisdn, string channel)
        {
            // Builds the same usersRegister body for both commands, so the login uses the msisdn
            // as user name, the password p1 and the channel that the registration used.
            object body(string command) => new { command, users = msisdn, pass = "p1", msisdn, serviceId = "1", channel, role = "USER", language = "0" };
            Assert.Equal("0", (string)api.post("userApi", "usersRegister", body("REGIST"))["status"]);
            JObject login = api.post("userApi", "usersRegister", body("LOGIN"));
            Assert.Equal("0", (string)login["status"]);
            return (string)login["token"];
        }

        /// <summary>
        /// Builds 855 followed by nine random digits between 100000000 and 999999998, a number that
        /// no other test should already have registered.
        /// </summary>
        private static string msisdn() { return "855" + rnd.Next(100000000, 999999999); }

        private JObject buy(string token, string channel, string msisdn, params string[] codes)
        {
            // Each code becomes one { code } entry in the ticket array. Buying does not charge
            // anything; the buy answer carries the transId that confirm needs.
            return call("buyTicket", token, channel, new { msisdn, gameId = game, ticket = codes.Select(c => new { code = c }).ToArray() });
        }

        private JObject confirm(string token, string channel, string transId, string language = "0")
        {
            // Passing language separately lets a test ask for the French texts that language 1
            // gives, as the asserted messages show.
            return call("confirmTicket", token, channel, new { transIdByTicket = transId, language });
        }

        // an armed purchase: the buy answer (confirmed with code 0)
        private JObject paid(string token, string channel, string msisdn, params string[] codes)
        {
            // The buyer is armed before buying, because otherwise the confirm is answered with 401
            // and the purchase is dropped after that one try.
            ApiFactory.arm(msisdn);
            JObject b = buy(token, channel, msisdn, codes);
            Assert.Equal("0", (string)b["responseCode"]);
            Assert.Equal("0", (string)confirm(token, channel, (string)b["transId"])["responseCode"]);
            return b;
        }

        /// <summary>
        /// Sends a report or admin action with the admin token on the WEB channel.
        /// </summary>
        private JObject cms(string action, object fields) { return call(action, admin, "WEB", fields); }

        [Fact]
        public void pickRandomFreeNumbersSearchThemAndPage()
        {
            string m = msisdn(), token = user(m, "APP");
            // no search stored yet for the number
            JObject r = call("search", token, "APP", new { msisdn = m, seqPage = "1", language = "1" });
            // A search with no earlier startSeach for this msisdn is answered with 41 and the
            // expired-request text.
            Assert.Equal("41", (string)r["responseCode"]);
            Assert.Equal("La requête a expiré", (string)r["responseMessage"]);

            r = call("getRandomListTicket", token, "APP", new { gameId = game, total = "3", language = "1" });
            Assert.Equal("0", (string)r["responseCode"]);
            Assert.Equal("Succès", (string)r["responseMessage"]);
            Assert.Equal("1", (string)r["termObj"]["status"]);
            string[] picks = r["ticket"].Select(t => (string)t).ToArray();
            // Asking for three numbers may return fewer, but never none and never more than three.
            // Each one is six digits and no number appears twice.
            Assert.InRange(picks.Length, 1, 3);
            Assert.All(picks, c => Assert.Matches("^[0-9]{6}$", c));
            Assert.Equal(picks.Length, picks.Distinct().Count());

            // one number: one row on one page
            r = call("startSeach", token, "APP", new { msisdn = m, gameId = game, ticket = picks[0], rowOnPage = "10" });
            Assert.Equal("0", (string)r["responseCode"]);
            Assert.Equal("1", (string)r["totalRow"]);
            Assert.Equal("1", (string)r["totalPage"]);
            Assert.Equal("10", (string)r["rowOnPage"]);
            r = call("search", token, "APP", new { msisdn = m, seqPage = "1" });
            Assert.Equal("0", (string)r["responseCode"]);
            Assert.Equal(new[] { picks[0] }, r["listTicket"].Select(t => (string)t).ToArray());
            Assert.Equal("1", (string)r["searchInfo"]["seqPage"]);

            // every free number, one a page: the last page holds one, the next none
            r = call("startSeach", token, "APP", new { msisdn = m, gameId = game, ticket = "*", rowOnPage = "1" });
            // Because rowOnPage is 1, totalPage must equal totalRow. The count includes every free
            // number in the shared pool, so the test only checks that it is at least the number of
            // picks.
            int n = int.Parse((string)r["totalRow"]);
            Assert.True(n >= picks.Length);
            Assert.Equal(n.ToString(), (string)r["totalPage"]);
            r = call("search", token, "APP", new { msisdn = m, seqPage = n.ToString() });
            Assert.Matches("^[0-9]{6}$", (string)Assert.Single(r["listTicket"]));
            Assert.Equal(n.ToString(), (string)r["searchInfo"]["totalRow"]);
            // Page n + 1 is past the end, so it returns an empty listTicket and not an error.
            Assert.Empty(call("search", token, "APP", new { msisdn = m, seqPage = (n + 1).ToString() })["listTicket"]);

            // the token is good for its own number only, and only while it exists
            Assert.Equal("35", (string)call("startSeach", token, "APP", new { msisdn = msisdn(), gameId = game, ticket = "*" })["responseCode"]);
            Assert.Equal("35", (string)call("getRandomListTicket", "made-up", "APP", new { gameId = game })["responseCode"]);
        }

        [Fact]
        public void buyTicketUnpaidThenPaidIsRecordedAndCannotBeBoughtAgain()
        {
            string m = msisdn(), token = user(m, "APP");
            JObject pick = call("getRandomListTicket", token, "APP", new { gameId = game, total = "1" });
            // own is a number from 000000 to 019999, formatted by D6; 1234, for example, becomes
            // 001234. The class comment places these below every seeded free code, so own is not a
            // number that getRandomListTicket would return.
            string free = (string)Assert.Single(pick["ticket"]), own = rnd.Next(0, 20000).ToString("D6");
            string term = (string)pick["termObj"]["id"];

            JObject b = buy(token, "APP", m, free, own);
            Assert.Equal("0", (string)b["responseCode"]);
            Assert.Equal(term, (string)b["termObj"]["id"]);
            Assert.StartsWith("TRANS_", (string)b["transId"]);
            // Two tickets at 199 each make 398, with no promotion applied.
            Assert.Equal("398", (string)b["totalMoney"]);
            Assert.Equal("0", (string)b["totalMoneyPromotion"]);
            Assert.Equal("398", (string)b["totalMoneyPayment"]);
            Assert.Equal("0", (string)b["isPromotion"]);
            Assert.Equal("-1", (string)b["promotionId"]);
            // four tickets at 199 each
            string[] four = Enumerable.Range(1, 4).Select(i => (i * 100000 + rnd.Next(0, 20000)).ToString("D6")).ToArray();
            // Four codes of the form i·100000 plus a random number, for example 300007, cost 4 ×
            // 199 = 796. This buy is never confirmed.
            Assert.Equal("796", (string)buy(token, "APP", m, four)["totalMoney"]);
            // the gateway answers unpaid; the purchase is gone after its one try
            Assert.Equal("401", (string)confirm(token, "APP", (string)b["transId"], "1")["responseCode"]);
            JObject c = confirm(token, "APP", (string)b["transId"], "1");
            Assert.Equal("41", (string)c["responseCode"]);
            Assert.Equal("La requête a expiré", (string)c["responseMessage"]);

            ApiFactory.arm(m);
            b = buy(token, "APP", m, free, own);
            c = confirm(token, "APP", (string)b["transId"], "1");
            Assert.Equal("0", (string)c["responseCode"]);
            Assert.Equal("Succès", (string)c["responseMessage"]);
            Assert.StartsWith("B", (string)c["orderId"]);
            // listTiketId is a comma-separated list with one id for each ticket bought.
            Assert.Equal(2, ((string)c["listTiketId"]).Split(',').Length);
            JToken[] tickets = rows(cms("cmsDetailTicket", new { msisdn = m })["list"]);
            // OrderBy on x == own sorts false before true, so free comes first, whatever order the
            // report returns the rows in.
            Assert.Equal(new[] { free, own }, tickets.Select(t => (string)t["ticket"]).OrderBy(x => x == own).ToArray());
            Assert.All(tickets, t =>
            {
                Assert.Equal(m, (string)t["msisdn"]);
                Assert.Equal("2", (string)t["pack"]);
                Assert.Equal("398", (string)t["packMoney"]);
                Assert.Equal(term, (string)t["termId"]);
                Assert.Equal("APP", (string)t["channel"]);
                Assert.Contains((string)c["orderId"], (string)t["mt"]);
            });

            // sold: refused with the code, and no longer among the free numbers
            JObject again = buy(token, "APP", m, free);
            Assert.Equal("42", (string)again["responseCode"]);
            Assert.Equal(free, (string)again["responseMessage"]);
            Assert.Equal("0", (string)call("startSeach", token, "APP", new { msisdn = m, gameId = game, ticket = free })["totalRow"]);

            // Each line checks one rejection: a token used for another msisdn gets 35, a
            // five-digit code gets 3, the same code twice in one buy gets 3, an unknown promotion
            // code gets 39, and a confirm with an unknown token gets 35.
            Assert.Equal("35", (string)buy(token, "APP", msisdn(), own)["responseCode"]);
            Assert.Equal("3", (string)buy(token, "APP", m, "12345")["responseCode"]);
            Assert.Equal("3", (string)buy(token, "APP", m, own, own)["responseCode"]);
            Assert.Equal("39", (string)call("buyTicket", token, "APP", new { msisdn = m, gameId = game, promotionCode = "NO" + uid(), ticket = new[] { new { code = rnd.Next(0, 20000).ToString("D6") } } })["responseCode"]);
            Assert.Equal("35", (string)confirm("made-up", "APP", (string)b["transId"])["responseCode"]);
        }

        [Fact]
        public void drawTheTermPayTheWinnersAndReportThem()
        {
            // A channel made only for this test, so the report filters on channelBuy see only this
            // test's sales.
            string channel = "D" + uid(), m = msisdn(), token = user(m, channel);
            // a hundred paid tickets ending in 00..99: the two-digit prizes G6 and G7 are won by one ticket each
            int prefix = rnd.Next(200, 470);
            string term = null;
            for (int i = 0; i < 20; i++)
                term = (string)paid(token, channel, m, Enumerable.Range(5 * i, 5).Select(k => (prefix * 100 + k).ToString("D6")).ToArray())["termObj"]["id"];
            // a free number sold in this term, by another number on another channel
            string m2 = msisdn(), token2 = user(m2, "APP");
            string free = (string)Assert.Single(call("getRandomListTicket", token2, "APP", new { gameId = game, total = "1" })["ticket"]);
            paid(token2, "APP", m2, free);

            // Lists the terms that are not yet drawn and returns the one with the given id, or
            // null once that term has been drawn.
            JToken row(string id) => rows(call("getRandomNotDraw", admin, "WEB", new { type = game })["list"]).FirstOrDefault(t => (string)t["id"] == id);
            JToken open = row(term);
            Assert.Equal("1", (string)open["status"]);
            Assert.Equal("0", (string)open["g7Draw"]);
            Assert.False(string.IsNullOrEmpty((string)open["endDate"]));

            // seq 7 draws only the G7 prize. The term moves to status 2 with g7Draw set, while
            // g1Draw stays 0.
            JObject r = call("upRandomNotDraw", admin, "WEB", new { randomId = term, seq = "7" });
            Assert.Equal("0", (string)r["responseCode"]);
            JToken drawn = row(term);
            Assert.Equal("2", (string)drawn["status"]);
            Assert.Equal("1", (string)drawn["g7Draw"]);
            Assert.Equal("0", (string)drawn["g1Draw"]);
            string g7 = (string)drawn["g7"];
            Assert.Matches("^[0-9]{2}$", g7);

            // seq -1 draws the remaining prizes. After that, upPrize with type -1 pays the winners
            // and reports the count in its message; the regex captures that count.
            Assert.Equal("0", (string)call("upRandomNotDraw", admin, "WEB", new { randomId = term, seq = "-1" })["responseCode"]);
            r = call("upPrize", admin, "WEB", new { randomId = term, type = "-1" });
            Assert.Equal("0", (string)r["responseCode"]);
            Match msg = Regex.Match((string)r["responseMessage"], @"^(\d+) new winner\(s\) in 1 term\(s\); \d+ prize\(s\) wait for an e-voucher$");
            Assert.True(msg.Success, (string)r["responseMessage"]);
            // the term is drawn, the next one is on sale; the term is cached for ten seconds: drop it for the other tests
            Assert.Null(row(term));
            Assert.Contains(rows(call("getRandomNotDraw", admin, "WEB", new { type = game })["list"]), t => (string)t["status"] == "1");
            CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection("127.0.0.1", "6379", "");
            redis.connet();
            redis.delByKey(redis.DB_INDEX_TOKEN, "TERM_" + game);
            // the next term offers it again
            Assert.Contains(free, call("getRandomListTicket", token2, "APP", new { gameId = game, total = "1000" })["ticket"].Select(t => (string)t));
            Assert.Equal("1", (string)call("startSeach", token2, "APP", new { msisdn = m2, gameId = game, ticket = free })["totalRow"]);

            JToken[] won = rows(cms("cmsDetailPrize", new { channelBuy = channel })["list"]);
            // The winner count in the message can include winners outside this channel, so it is
            // only an upper bound on this channel's prize rows.
            Assert.True(int.Parse(msg.Groups[1].Value) >= won.Length);
            JToken w7 = Assert.Single(won, w => (string)w["prizeCode"] == "G7");
            Assert.Equal(g7, (string)w7["reuslt"]);
            // The G7 winner is the ticket whose last two digits equal g7. For example, prefix 321
            // with g7 42 gives the ticket 032142.
            Assert.Equal((prefix * 100 + int.Parse(g7)).ToString("D6"), (string)w7["ticket"]);
            Assert.Equal("199", (string)w7["prizeMoney"]);
            Assert.Single(won, w => (string)w["prizeCode"] == "G6");
            Assert.All(won, w =>
            {
                int d = digits[(string)w["prizeCode"]];
                // Takes the last d digits of the result; for G5 with result 987654, d is 3 and the
                // suffix is 654. The ticket must end with that suffix.
                Assert.EndsWith(((string)w["reuslt"]).Substring(((string)w["reuslt"]).Length - d), (string)w["ticket"]);
                Assert.Equal(m, (string)w["msisdn"]);
                Assert.Equal(term, (string)w["termId"]);
                // Every winner here came from a five-ticket purchase, so pack is 5.
                Assert.Equal("5", (string)w["pack"]);
            });

            JToken[] totals = rows(cms("cmsTotalPrize", new { fromDate = today(), toDate = today(), channelBuy = channel })["list"]);
            // The totals report has one row per prize name that this channel won, and no other
            // rows.
            Assert.Equal(won.Select(w => (string)w["prizeName"]).Distinct().OrderBy(x => x), totals.Select(t => (string)t["prizeName"]).OrderBy(x => x));
            Assert.All(totals, t =>
            {
                JToken[] of = won.Where(w => (string)w["prizeName"] == (string)t["prizeName"]).ToArray();
                Assert.Equal(of.Length.ToString(), (string)t["totalTicket"]);
                Assert.Equal("1", (string)t["totalPlayer"]);
                Assert.Equal(of.Sum(w => decimal.Parse((string)w["prizeMoney"])), decimal.Parse((string)t["totalMoney"]));
            });

            JToken day = Assert.Single(rows(cms("cmsTotalRevenue", new { fromDate = today(), toDate = today(), channelBuy = channel })["list"]));
            decimal moneyWin = won.Sum(w => decimal.Parse((string)w["prizeMoney"]));
            Assert.Equal(today(), (string)day["date"]);
            Assert.Equal("1", (string)day["totalUser"]);
            // 20 purchases of 5 tickets, with 19100 in sales, which is 955 per purchase.
            Assert.Equal("20", (string)day["totalTrans"]);
            Assert.Equal("100", (string)day["totalTicket"]);
            Assert.Equal("19100", (string)day["totalMoney"]);
            // totalWin counts distinct winning tickets, because one ticket can win more than one
            // prize. Profit is sales minus all prize money.
            Assert.Equal(won.Select(w => (string)w["ticket"]).Distinct().Count().ToString(), (string)day["totalWin"]);
            Assert.Equal(moneyWin, decimal.Parse((string)day["moneyWin"]));
            Assert.Equal(19100 - moneyWin, decimal.Parse((string)day["profit"]));
            // Filtering by pack 2 returns nothing, since this channel only sold five-ticket packs.
            Assert.Empty(rows(cms("cmsTotalRevenue", new { fromDate = today(), toDate = today(), channelBuy = channel, pack = "2" })["list"]));

            Assert.Equal("Term not found", (string)call("upPrize", admin, "WEB", new { randomId = "0", type = "-1" })["responseMessage"]);
            foreach (string action in new[] { "getRandomNotDraw", "upRandomNotDraw", "upPrize" })
            {
                // language 1 makes the invalid-token answer come back in the French text.
                r = call(action, "made-up", "WEB", new { randomId = term, language = "1" });
                Assert.Equal("35", (string)r["responseCode"]);
                Assert.Equal("Jeton invalide ou expiré", (string)r["responseMessage"]);
            }
            foreach (string action in new[] { "cmsDetailTicket", "cmsDetailPrize", "cmsTotalPrize", "cmsTotalRevenue", "cmsDetailEvoucher", "cmsTotalEvoucher" })
                Assert.Equal("35", (string)call(action, "made-up", "WEB", new { fromDate = today(), toDate = today() })["responseCode"]);
        }

        [Fact]
        public void uploadEvouchersStoresEveryRowAndReportsThem()
        {
            // The money value is a six-digit random amount, so in the totals report it picks out
            // this batch among the rows with status 0.
            string code = "EV" + uid(), money = rnd.Next(100001, 999999).ToString();
            string created = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            var list = new[] { "S1", "S2" }.Select(s => new { serial = s + code, evoucher = code + s, money, expireDate = "31/12/2030 00:00:00", createDate = created }).ToArray();
            JObject r = call("uploadEvoucher", admin, "WEB", new { gameId = game, name = "Batch " + code, code, users = "someone", totalRow = "2", totalMoney = (2 * int.Parse(money)).ToString(), list });
            Assert.Equal("0", (string)r["responseCode"]);
            Assert.Equal("Success", (string)r["responseMessage"]);
            // The users field sent was someone, yet the stored users column is admin, the admin
            // token's user.
            Assert.Equal("admin", ApiFactory.sql("SELECT users FROM loto.evoucher WHERE code = '" + code + "'"));

            foreach (var e in list)
            {
                JToken row = Assert.Single(rows(cms("cmsDetailEvoucher", new { evoucher = e.evoucher })["list"]));
                Assert.Equal(money, (string)row["money"]);
                Assert.Equal("0", (string)row["status"]);
                Assert.Equal("31/12/2030 00:00:00", (string)row["expireDate"]);
                Assert.Equal(created, (string)row["createDate"]);
                // A voucher that has not been handed out yet has status 0 and an empty msisdn and
                // sendDate.
                Assert.Equal("", (string)row["msisdn"]);
                Assert.Equal("", (string)row["sendDate"]);
            }
            Assert.Empty(rows(cms("cmsDetailEvoucher", new { evoucher = list[0].evoucher, status = "1" })["list"]));
            // The totals report groups by money, and the row for this money counts the two
            // vouchers just uploaded.
            JToken total = Assert.Single(rows(cms("cmsTotalEvoucher", new { fromDate = today(), toDate = today(), status = "0" })["list"]), t => (string)t["money"] == money);
            Assert.Equal("2", (string)total["total"]);

            r = call("uploadEvoucher", "made-up", "WEB", new { language = "1", list });
            Assert.Equal("35", (string)r["responseCode"]);
            Assert.Equal("Jeton invalide ou expiré", (string)r["responseMessage"]);
        }
    }
}
