/*
 * Runs the balance controller's actions end to end through ApiFactory.post, and each test builds
 * its own rows from uid-based codes so that repeated runs on the shared database do not collide.
 * xUnit makes a new instance of the class for each test, so the constructor logs in as admin once
 * per test. call then adds that token, channel WEB and language 0 to every body. status, items and
 * ids unpack the answer into its responseCode, a named array, or one field per row. newCampaign,
 * newService and twoTargets make the rows that the campaign tests map onto, and ApiFactory.sql
 * reads tables directly where no action returns the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiProcess.Tests
{
    // The jobs of the balance controller through their real routes, on rows each test makes
    // (unique codes: the database is shared and not reset between runs).
    [Collection("api")]
    public class BalanceTests
    {
        /// <summary>
        /// The one factory the "api" collection fixture shares among all its tests; every request
        /// goes through its post, which asserts HTTP 200 before any field is read.
        /// </summary>
        private readonly ApiFactory api;
        /// <summary>
        /// The admin token from usersAdminLogin on channel WEB; call sends it with every request of
        /// this class, so each action runs as user admin.
        /// </summary>
        private readonly string token;
        public BalanceTests(ApiFactory api) { this.api = api; token = api.adminToken(); }

        /// <summary>
        /// The first 8 hex digits of a new GUID; format "N" has no dashes, so a prefix gives a code
        /// such as "S3f9a0c1b" that is very unlikely to repeat across runs.
        /// </summary>
        private static string uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        // api/balance/<action>/data with the admin token and the standard fields
        private JObject call(string action, object body = null)
        {
            // A JObject body is used as it is and is written into by the next line; null becomes
            // an empty object; anything else, such as an anonymous object, goes through
            // JObject.FromObject.
            JObject o = body as JObject ?? (body == null ? new JObject() : JObject.FromObject(body));
            // Set after the body, so these three fields replace any token, channel or language the
            // body carries.
            o["token"] = token; o["channel"] = "WEB"; o["language"] = "0";
            // The string form reaches post, which sends a string unchanged instead of converting
            // it again.
            return api.post("balance", action, o.ToString());
        }

        /// <summary>
        /// The answer's responseCode as a string; across these tests "0" is expected on success and
        /// "1" for a duplicate code or an id such as "0" that matches no row.
        /// </summary>
        private string status(string action, object body = null) { return (string)call(action, body)["responseCode"]; }

        /// <summary>
        /// The named array's elements, or an empty list when the field is absent or not an array,
        /// so Assert.Empty and Count work on empty answers without null checks.
        /// </summary>
        private static List<JToken> items(JObject r, string field) { return r[field] is JArray a ? a.ToList() : new List<JToken>(); }

        /// <summary>
        /// One field of each row as a string, in the answer's order; a row without that field gives
        /// null.
        /// </summary>
        private static string[] ids(IEnumerable<JToken> rows, string field = "id") { return rows.Select(x => (string)x[field]).ToArray(); }

        /// <summary>
        /// Makes a campaign with fixed values (rule R1, priority 3, hours 08 to 20) and returns the
        /// id from the insert answer. Later asserts on "R1", "3" and "01/03/2030 00:00:00" come
        /// from these values; st sets the status, and the calendar test passes "0".
        /// </summary>
        private string newCampaign(string code, string fromDate = "01/03/2030", string toDate = "31/03/2030", string st = "1")
        {
            JObject r = call("camInsert", new { code, name = "Cam " + code, fromDate, toDate, fromHour = "08", toHour = "20", rule = "R1", priority = "3",
                balanceId = "1", expireDateId = "1", status = st, note = "n", title = "T", isDefault = "0", isMyservice = "1", users = "admin" });
            // Asserted here so that a failed setup stops at the helper and not at a later, less
            // clear assert.
            Assert.Equal("0", (string)r["responseCode"]);
            return (string)r["id"];
        }

        /// <summary>
        /// Inserts a service named "Svc " plus the code and returns its id; the id is found by
        /// listing with the code filter.
        /// </summary>
        private string newService(string code)
        {
            Assert.Equal("0", status("svInsert", new { code, name = "Svc " + code, users = "admin" }));
            // Assert.Single fails when the code filter matches no row or more than one.
            return (string)Assert.Single(items(call("svGetList", new { code }), "serviceObjList"))["id"];
        }

        // two rows a campaign map of that kind can point at
        private string[] twoTargets(string kind)
        {
            // ShortCode rows are not made here: the ids of the rows named 1515 and 9090 are looked
            // up in the full list, so both must already exist in the database; First throws when a
            // name is absent.
            if (kind == "ShortCode")
            {
                List<JToken> sc = items(call("shortCodeGetList"), "list");
                return new[] { "1515", "9090" }.Select(n => (string)sc.First(x => (string)x["name"] == n)["id"]).ToArray();
            }
            // Picks the insert action, the list action and the answer's array field for the kind;
            // any kind but Balance and Expire, here "Sub", uses the subscriber list actions.
            var (insert, list, field) = kind == "Balance" ? ("balanceInsert", "balanceGetList", "balanceList")
                : kind == "Expire" ? ("expInsert", "expGetList", "expireDateList") : ("listSubInsert", "listSubGetList", "list");
            // One uid serves both rows: codes such as "ab12cd341" and "ab12cd342". ToArray runs
            // the inserts in that order, and the campaign map test expects the list to return the
            // two targets in that same order.
            string c = uid();
            return new[] { c + "1", c + "2" }.Select(code =>
            {
                Assert.Equal("0", status(insert, new { code, name = "T " + code, users = "admin" }));
                return (string)Assert.Single(items(call(list, new { code }), field))["id"];
            }).ToArray();
        }

        [Fact]
        public void adminUsersInsertListUpdateAndDelete()
        {
            // Prefixed "u" so the name cannot clash with the seeded admin; pasword and contryCode
            // are spelled as the action reads them.
            string name = "u" + uid();
            Assert.Equal("0", status("usersInsert", new { userName = name, pasword = "pw1", role = "ADMIN", contryCode = "855", note = "n1", users = "admin" }));
            // Same userName with a different password answers "1": the insert is rejected on the
            // name alone.
            Assert.Equal("1", status("usersInsert", new { userName = name, pasword = "other", role = "ADMIN", users = "admin" }));
            List<JToken> all = items(call("usersGetList"), "usersObjList");
            // The unfiltered list holds the seeded admin as well as the new user.
            Assert.Contains("admin", ids(all, "userName"));
            JToken u = Assert.Single(all, x => (string)x["userName"] == name);
            // The new user reads back with the values sent and with isLock starting at "0".
            Assert.Equal(new[] { "pw1", "ADMIN", "855", "0", "n1" }, new[] { "pasword", "role", "contryCode", "isLock", "note" }.Select(f => (string)u[f]));
            // Logging in with the new credentials returns the role that was stored.
            Assert.Equal("ADMIN", (string)api.post("balance", "usersAdminLogin", new { users = name, pass = "pw1", channel = "WEB", language = "0" })["role"]);

            string id = (string)u["id"];
            Assert.Equal("0", status("usersUpdate", new { id, userName = name, pasword = "pw2", role = "CSKH", contryCode = "856", isLock = "1", totalFalse = "2", note = "n2", users = "someone" }));
            u = Assert.Single(items(call("usersGetList", new { id }), "usersObjList"));
            Assert.Equal(new[] { "pw2", "CSKH", "856", "1", "2", "n2" }, new[] { "pasword", "role", "contryCode", "isLock", "totalFalse", "note" }.Select(f => (string)u[f]));
            // users_update is read from the table itself through ApiFactory.sql.
            Assert.Equal("admin", ApiFactory.sql("SELECT users_update FROM balance_pkg.admin_users WHERE id = " + id));

            // a player's token on the same channel is no admin's
            string player = "w" + uid();
            // Registers a player through the userApi controller with role USER and takes the token
            // from that answer.
            string playerToken = (string)api.post("userApi", "usersRegister", new { command = "REGIST", users = player, pass = "p1", msisdn = player, channel = "WEB", role = "USER", language = "0" })["token"];
            // Each admin action answers responseCode "35" to the player's token, and the body
            // carries the fields an admin call would, so only the token differs from a valid call.
            foreach (string action in new[] { "usersGetList", "usersInsert", "usersUpdate" })
                Assert.Equal("35", (string)api.post("balance", action, new { token = playerToken, channel = "WEB", language = "0", id, userName = player, pasword = "x", role = "ADMIN" })["responseCode"]);

            // Update with type "1" deletes the row, as in the other tests of this class;
            // afterwards the id lists nothing, and a second delete answers "1" because the id is
            // gone.
            Assert.Equal("0", status("usersUpdate", new { id, type = "1", users = "admin" }));
            Assert.Empty(items(call("usersGetList", new { id }), "usersObjList"));
            Assert.Equal("1", status("usersUpdate", new { id, type = "1", users = "admin" }));
        }

        [Fact]
        public void serviceInsertPageUpdateAndDelete()
        {
            string c = "S" + uid();
            foreach (string i in new[] { "1", "2" })
                Assert.Equal("0", status("svInsert", new { code = c + i, name = "Svc " + c + " " + i, description = "d", shortCode = "1515", command = "DK" + i,
                    contentEn = "en", contentFr = "fr", contentLc = "lc", note = "n", companyId = "1", users = "admin", msgRegisterSuccess = "ok", msgRegisterFlase = "ko", msgConfirm = "conf" }));
            // The same code again answers "1", even with a different name.
            Assert.Equal("1", status("svInsert", new { code = c + "1", name = "again" }));

            // The name filter "Svc " plus c matches "Svc c 1" and "Svc c 2", so it matches part of
            // the name. With one row per page there are 2 pages, and page 2 holds the second
            // insert.
            JObject page = call("svGetList", new { name = "Svc " + c, rowsOnPage = "1", seqPage = "2" });
            Assert.Equal(new[] { "0", "1", "2", "2" }, new[] { "responseCode", "rowsOnPage", "seqPage", "totalPage" }.Select(f => (string)page[f]));
            JToken s = Assert.Single(items(page, "serviceObjList"));
            // New services read back with isActive "1" and usersCreated "admin"; msgRegisterFlase
            // is spelled as the action reads it.
            Assert.Equal(new[] { c + "2", "DK2", "1515", "ok", "ko", "conf", "1", "admin" },
                new[] { "code", "command", "shortCode", "msgRegisterSuccess", "msgRegisterFlase", "msgConfirm", "isActive", "usersCreated" }.Select(f => (string)s[f]));

            string id = (string)s["id"];
            Assert.Equal("0", status("svUpdate", new { id, code = c + "2", name = "Renamed", msgConfirm = "c2", users = "admin" }));
            s = Assert.Single(items(call("svGetList", new { id }), "serviceObjList"));
            Assert.Equal(new[] { "Renamed", "c2", "-1", "admin" }, new[] { "name", "msgConfirm", "msgRegisterSuccess", "usersUpdate" }.Select(f => (string)s[f]));
            // id "0" matches no row and answers "1".
            Assert.Equal("1", status("svUpdate", new { id = "0", code = "x" }));

            Assert.Equal("0", status("svUpdate", new { id, type = "1" }));
            // After deleting c+"2", the name filter finds only c+"1".
            Assert.Equal(new[] { c + "1" }, ids(items(call("svGetList", new { name = "Svc " + c }), "serviceObjList"), "code"));
        }

        [Fact]
        public void serviceAddInsertListUpdateAndDelete()
        {
            string c = "A" + uid();
            // priority takes the loop value, so c+"1" has priority 1 and c+"2" has priority 2.
            foreach (string i in new[] { "1", "2" })
                Assert.Equal("0", status("svAddInsert", new { code = c + i, name = "Add " + c, addType = "2", numberDisplay = "3", priority = i, serviceId = "1", note = "n", users = "admin" }));
            // A duplicate code answers "1" even when no other field is sent.
            Assert.Equal("1", status("svAddInsert", new { code = c + "1" }));

            // order "desc" puts the second insert first, so rows[0] is c+"2" and rows[1] is c+"1".
            List<JToken> rows = items(call("svAddGetList", new { name = "Add " + c, order = "desc" }), "serviceAddObjList");
            Assert.Equal(new[] { c + "2", c + "1" }, ids(rows, "code"));
            // Fields of c+"2": addType 2, numberDisplay 3, priority 2 from the loop, serviceId 1.
            Assert.Equal(new[] { "2", "3", "2", "1" }, new[] { "addType", "numberDisplay", "priority", "serviceId" }.Select(f => (string)rows[0][f]));

            // rows[1] is c+"1", the row the update and the delete below act on.
            string id = (string)rows[1]["id"];
            Assert.Equal("0", status("svAddUpdate", new { id, code = c + "1", name = "Add " + c, addType = "1", priority = "9", serviceId = "2", users = "admin" }));
            JToken a = Assert.Single(items(call("svAddGetList", new { id }), "serviceAddObjList"));
            Assert.Equal(new[] { "1", "9", "2", "admin" }, new[] { "addType", "priority", "serviceId", "usersUpdate" }.Select(f => (string)a[f]));
            // An update of id "0" answers "1", even with no other fields.
            Assert.Equal("1", status("svAddUpdate", new { id = "0" }));

            Assert.Equal("0", status("svAddUpdate", new { id, type = "1" }));
            Assert.Equal(new[] { c + "2" }, ids(items(call("svAddGetList", new { name = "Add " + c }), "serviceAddObjList"), "code"));
        }

        [Fact]
        public void balanceRangeInsertListUpdateAndDelete()
        {
            string c = "B" + uid();
            // min is i+"0" and max is i+"00": 10 and 100 for the first row, 20 and 200 for the
            // second.
            foreach (string i in new[] { "1", "2" })
                Assert.Equal("0", status("balanceInsert", new { code = c + i, name = "Bal " + c, min = i + "0", max = i + "00", note = "n", users = "admin" }));
            Assert.Equal("1", status("balanceInsert", new { code = c + "1" }));

            // The isActive filter "1" keeps both new rows, and the default page size holds them on
            // one page.
            JObject list = call("balanceGetList", new { name = "Bal " + c, isActive = "1" });
            Assert.Equal("1", (string)list["totalPage"]);
            List<JToken> rows = items(list, "balanceList");
            Assert.Equal(new[] { "10", "20" }, ids(rows, "min"));
            Assert.Equal(new[] { "100", "200" }, ids(rows, "max"));

            string id = (string)rows[0]["id"];
            Assert.Equal("0", status("balanceUpdate", new { id, code = c + "1", name = "Bal " + c, min = "5", max = "6", type = "0", users = "admin" }));
            JToken b = Assert.Single(items(call("balanceGetList", new { id }), "balanceList"));
            // note is not in the update, so it reads back as "-1" instead of "n".
            Assert.Equal(new[] { "5", "6", "-1", "admin" }, new[] { "min", "max", "note", "usersUpdate" }.Select(f => (string)b[f]));
            Assert.Equal("1", status("balanceUpdate", new { id = "0" }));

            Assert.Equal("0", status("balanceUpdate", new { id, type = "1" }));
            Assert.Equal(new[] { c + "2" }, ids(items(call("balanceGetList", new { name = "Bal " + c }), "balanceList"), "code"));
        }

        [Fact]
        public void expireDayInsertPageUpdateAndDelete()
        {
            string c = "E" + uid();
            Assert.Equal("0", status("expInsert", new { code = c + "1", name = "Exp " + c, totalDay = "10", users = "admin" }));
            Assert.Equal("0", status("expInsert", new { code = c + "2", name = "Exp " + c, totalDay = "20", min = "5", max = "50", users = "admin" }));
            Assert.Equal("1", status("expInsert", new { code = c + "1" }));

            // seqPage is left out and comes back as "1"; one row per page over two rows gives
            // totalPage 2.
            JObject page = call("expGetList", new { name = "Exp " + c, rowsOnPage = "1" });
            Assert.Equal(new[] { "1", "1", "2" }, new[] { "rowsOnPage", "seqPage", "totalPage" }.Select(f => (string)page[f]));
            JToken e = Assert.Single(items(page, "expireDateList"));
            Assert.Equal(new[] { c + "1", "10", "0", "100000" }, new[] { "code", "totalDay", "min", "max" }.Select(f => (string)e[f]));   // min/max defaults
            // The code filter finds only c+"2", which keeps the min 5 and max 50 it was given.
            Assert.Equal(new[] { "20", "5", "50" }, new[] { "totalDay", "min", "max" }.Select(f => (string)items(call("expGetList", new { code = c + "2" }), "expireDateList")[0][f]));

            string id = (string)e["id"];
            // All three numbers change: totalDay 10 to 7, min 0 to 1, max 100000 to 2.
            Assert.Equal("0", status("expUpdate", new { id, code = c + "1", name = "Exp " + c, totalDay = "7", min = "1", max = "2", type = "0", users = "admin" }));
            e = Assert.Single(items(call("expGetList", new { id }), "expireDateList"));
            Assert.Equal(new[] { "7", "1", "2", "admin" }, new[] { "totalDay", "min", "max", "usersUpdate" }.Select(f => (string)e[f]));
            Assert.Equal("1", status("expUpdate", new { id = "0" }));

            Assert.Equal("0", status("expUpdate", new { id, type = "1" }));
            Assert.Equal(new[] { c + "2" }, ids(items(call("expGetList", new { name = "Exp " + c }), "expireDateList"), "code"));
        }

        [Fact]
        public void subscriberListInsertFilterUpdateAndDelete()
        {
            string c = "L" + uid();
            Assert.Equal("0", status("listSubInsert", new { code = c + "1", name = "List " + c, subType = "1", note = "n", users = "admin" }));
            Assert.Equal("0", status("listSubInsert", new { code = c + "2", name = "List " + c, users = "admin" }));   // subType defaults to 2
            Assert.Equal("1", status("listSubInsert", new { code = c + "1" }));

            // subType is returned in the listType field: "1" for the first row and the default "2"
            // for the second.
            List<JToken> rows = items(call("listSubGetList", new { name = "List " + c }), "list");
            Assert.Equal(new[] { "1", "2" }, ids(rows, "listType"));
            // New lists have no files yet, so totalFile is "0".
            Assert.Equal(new[] { "0", "0" }, ids(rows, "totalFile"));
            // Filtering by subType "2" leaves only c+"2".
            Assert.Equal(new[] { c + "2" }, ids(items(call("listSubGetList", new { name = "List " + c, subType = "2" }), "list"), "code"));

            string id = (string)rows[0]["id"];
            // Changes the first list's subType from 1 to 2 and sets status "1".
            Assert.Equal("0", status("listSubUpdate", new { id, code = c + "1", name = "List " + c, subType = "2", status = "1", note = "n2", type = "0", users = "admin" }));
            JToken l = Assert.Single(items(call("listSubGetList", new { id }), "list"));
            Assert.Equal(new[] { "2", "1", "n2", "admin" }, new[] { "listType", "status", "note", "usersUpdate" }.Select(f => (string)l[f]));
            Assert.Equal("1", status("listSubUpdate", new { id = "0" }));

            Assert.Equal("0", status("listSubUpdate", new { id, type = "1" }));
            Assert.Equal(new[] { c + "2" }, ids(items(call("listSubGetList", new { name = "List " + c }), "list"), "code"));
        }

        [Fact]
        public void subscriberListFileInsertCountUpdateAndDelete()
        {
            string c = "F" + uid();
            Assert.Equal("0", status("listSubInsert", new { code = c, name = "List " + c, users = "admin" }));
            // The new list's id, the subId every file below belongs to.
            string sub = (string)items(call("listSubGetList", new { code = c }), "list")[0]["id"];
            foreach (string i in new[] { "1", "2" })
                Assert.Equal("0", status("listSubFileInsert", new { code = c + i, name = "File " + i, subId = sub, fileId = "fid" + i, fileName = "f" + i + ".txt", note = "n", users = "admin" }));

            List<JToken> rows = items(call("listSubFileGetList", new { subId = sub }), "list");
            Assert.Equal(new[] { "fid1", "fid2" }, ids(rows, "fileId"));
            Assert.Equal(new[] { "f1.txt", "f2.txt" }, ids(rows, "fileName"));
            // Files start at status "0".
            Assert.Equal(new[] { "0", "0" }, ids(rows, "status"));
            Assert.Equal("2", (string)items(call("listSubGetList", new { id = sub }), "list")[0]["totalFile"]);

            string id = (string)rows[0]["id"];
            // Renames the first file and sets its status to "2".
            Assert.Equal("0", status("listSubFileUpdate", new { id, code = c + "1", name = "Renamed", subId = sub, status = "2", type = "0", users = "admin" }));
            JToken f = Assert.Single(items(call("listSubFileGetList", new { id }), "list"));
            Assert.Equal(new[] { "Renamed", "2", "admin" }, new[] { "name", "status", "usersUpdate" }.Select(x => (string)f[x]));
            Assert.Equal("1", status("listSubFileUpdate", new { id = "0" }));

            Assert.Equal("0", status("listSubFileUpdate", new { id, type = "1" }));
            Assert.Equal(new[] { "fid2" }, ids(items(call("listSubFileGetList", new { subId = sub }), "list"), "fileId"));
            Assert.Equal("1", (string)items(call("listSubGetList", new { id = sub }), "list")[0]["totalFile"]);
        }

        [Fact]
        public void paramInsertListUpdateAndDelete()
        {
            string c = "P" + uid();
            foreach (string i in new[] { "1", "2" })
                Assert.Equal("0", status("paramInsert", new { code = c + i, values = "v" + i, codeGroup = "G" + c, note = "n", status = "1", display0 = "d0", display1 = "d1",
                    display2 = "d2", display3 = "d3", display4 = "d4", display5 = "d5", gameId = "7", channelParam = "USSD", users = "admin" }));
            Assert.Equal("1", status("paramInsert", new { code = c + "1" }));

            List<JToken> rows = items(call("paramGetList"), "paramObjList").Where(x => (string)x["codeGroup"] == "G" + c).ToList();
            Assert.Equal(new[] { "v1", "v2" }, ids(rows, "values"));
            // channelParam comes back in the field "channel"; rows[1] is the second insert.
            Assert.Equal(new[] { "d0", "d5", "7", "USSD" }, new[] { "display0", "display5", "gameId", "channel" }.Select(f => (string)rows[1][f]));

            string id = (string)rows[0]["id"];
            Assert.Equal("0", status("paramUpdate", new { id, code = c + "1", values = "nv", codeGroup = "G" + c, status = "0", display0 = "x0", gameId = "8", channelParam = "WEB", users = "admin" }));
            JToken p = Assert.Single(items(call("paramGetList", new { id }), "paramObjList"));
            // display1 is left out of the update and reads back as "", not as the "-1" other
            // tables give.
            Assert.Equal(new[] { "nv", "0", "x0", "", "8", "WEB" }, new[] { "values", "status", "display0", "display1", "gameId", "channel" }.Select(f => (string)p[f]));
            Assert.Equal("1", status("paramUpdate", new { id = "0" }));

            Assert.Equal("0", status("paramUpdate", new { id, type = "1" }));
            // The list by id is empty once the row is deleted.
            Assert.Empty(items(call("paramGetList", new { id }), "paramObjList"));
        }

        [Fact]
        public void shortCodeListFiltersByType()
        {
            // Relies on short codes already in the database: 1515 and 1516 of type 1, and 9090 of
            // type 2.
            string[] one = ids(items(call("shortCodeGetList", new { type = "1" }), "list"), "name");
            Assert.Contains("1515", one); Assert.Contains("1516", one); Assert.DoesNotContain("9090", one);
            string[] two = ids(items(call("shortCodeGetList", new { type = "2" }), "list"), "name");
            Assert.Contains("9090", two); Assert.DoesNotContain("1515", two);
        }

        [Fact]
        public void campaignInsertListWithItsMapsUpdateCopyStatusAndDelete()
        {
            string c = "C" + uid();
            string first = newCampaign(c + "1"), second = newCampaign(c + "2");
            JObject dup = call("camInsert", new { code = c + "1", name = "again" });
            // A duplicate campaign code answers "1" and an empty id.
            Assert.Equal(new[] { "1", "" }, new[] { "responseCode", "id" }.Select(f => (string)dup[f]));

            // one map of each kind on the first campaign: the list carries them in its five sub-lists
            string sv = newService("S" + uid());
            // Each twoTargets call makes two rows of its kind, but only the first is mapped; the
            // ShortCode entry is the existing 1515.
            string[] refs = { twoTargets("Balance")[0], twoTargets("Expire")[0], twoTargets("ShortCode")[0], twoTargets("Sub")[0] };
            Assert.Equal("0", status("camAddInsert", new { campaignId = first, serviceId = sv }));
            Assert.Equal("0", status("camBalanceInsert", new { campaignId = first, balanceId = refs[0] }));
            Assert.Equal("0", status("camExpireInsert", new { campaignId = first, expireId = refs[1] }));
            Assert.Equal("0", status("camShortCodeInsert", new { campaignId = first, shortCodeId = refs[2] }));
            Assert.Equal("0", status("camSubInsert", new { campaignId = first, subId = refs[3] }));

            // The name filter matches "Cam c1" and "Cam c2"; one row per page gives 2 pages, and
            // page 1 holds the first campaign.
            JObject page = call("camGetList", new { name = "Cam " + c, rowsOnPage = "1", seqPage = "1" });
            Assert.Equal(new[] { "1", "1", "2" }, new[] { "rowsOnPage", "seqPage", "totalPage" }.Select(f => (string)page[f]));
            JToken cam = Assert.Single(items(page, "campaignObjList"));
            // Dates come back with " 00:00:00" added. numberDisplay and addType read "1" although
            // newCampaign sends neither.
            Assert.Equal(new[] { first, c + "1", "01/03/2030 00:00:00", "31/03/2030 00:00:00", "R1", "3", "1", "1", "1", "1" },
                new[] { "id", "code", "fromDate", "toDate", "rule", "priority", "numberDisplay", "addType", "isMyService", "status" }.Select(f => (string)cam[f]));
            // Service maps carry the mapped service in a nested serviceObj.
            Assert.Equal(sv, (string)Assert.Single(cam["listServiceMapCam"])["serviceObj"]["id"]);
            // Each pair is a sub-list and the field holding its target; the results line up with
            // refs: balance, expire, short code, subscriber list.
            Assert.Equal(refs, new[] { ("listBalanceMapCam", "balanceId"), ("listExpireMapCam", "expireId"), ("listShortCodeMapCam", "shortCodeId"), ("listSubMapCam", "subId") }
                .Select(m => (string)Assert.Single(cam[m.Item1])[m.Item2]).ToArray());
            cam = Assert.Single(items(call("camGetList", new { name = "Cam " + c, rowsOnPage = "1", seqPage = "2" }), "campaignObjList"));
            Assert.Equal(second, (string)cam["id"]);
            // The second campaign has no maps, so its service sub-list is empty.
            Assert.Empty(cam["listServiceMapCam"]);

            // Moves the dates to 5 and 6 March, sets priority 4, status 0, isDefault 1 and
            // numberDisplay 4.
            Assert.Equal("0", status("camUpdate", new { id = first, code = c + "1", name = "Cam " + c + " renamed", fromDate = "05/03/2030", toDate = "06/03/2030",
                priority = "4", status = "0", isDefault = "1", numberDisplay = "4", users = "admin" }));
            cam = Assert.Single(items(call("camGetList", new { id = first }), "campaignObjList"));
            // addType stays "1" although the update does not send it.
            Assert.Equal(new[] { "Cam " + c + " renamed", "05/03/2030 00:00:00", "4", "0", "1", "4", "1", "admin" },
                new[] { "name", "fromDate", "priority", "status", "isDefault", "numberDisplay", "addType", "usersUpdate" }.Select(f => (string)cam[f]));
            Assert.Equal("1", status("camUpdate", new { id = "0" }));

            // Copying returns a new id; the copy keeps the code c+"1" and the renamed name.
            JObject copy = call("camCopy", new { id = first, users = "admin" });
            Assert.Equal("0", (string)copy["responseCode"]);
            Assert.NotEqual(first, (string)copy["id"]);
            cam = Assert.Single(items(call("camGetList", new { id = (string)copy["id"] }), "campaignObjList"));
            Assert.Equal(new[] { c + "1", "Cam " + c + " renamed" }, new[] { "code", "name" }.Select(f => (string)cam[f]));
            // The service map and the subscriber list map are copied with the campaign.
            Assert.Equal(sv, (string)Assert.Single(cam["listServiceMapCam"])["serviceAddId"]);
            Assert.Equal(refs[3], (string)Assert.Single(cam["listSubMapCam"])["subId"]);
            Assert.Equal("1", status("camCopy", new { id = "0" }));

            // changeStatus with type CAM sets a campaign's status; an id matching no row answers
            // "1" and an unknown type answers "2".
            Assert.Equal("0", status("changeStatus", new { type = "CAM", id = second, status = "0", users = "admin" }));
            Assert.Equal("0", (string)items(call("camGetList", new { id = second }), "campaignObjList")[0]["status"]);
            Assert.Equal("1", status("changeStatus", new { type = "CAM", id = "0", status = "1" }));
            Assert.Equal("2", status("changeStatus", new { type = "NOPE", id = second, status = "1" }));

            Assert.Equal("0", status("camUpdate", new { id = second, type = "1" }));
            // After the second campaign is deleted, the name filter returns the first and its
            // copy, whose name "Cam c1 renamed" also matches.
            Assert.Equal(new[] { first, (string)copy["id"] }, ids(items(call("camGetList", new { name = "Cam " + c }), "campaignObjList")));
        }

        [Fact]
        public void calendarAndReportTotalListTheCampaignsOfEachDay()
        {
            // A year from 2100 to 2899 keeps other runs' campaigns off these days in most runs;
            // running keeps only this test's ids in any case.
            string y = (2100 + new Random().Next(800)).ToString();   // a year of the test's own
            string c = "K" + uid();
            // a runs from 1 to 2 March, b from 2 to 10 March, and off covers 1 to 10 March with
            // status "0".
            string a = newCampaign(c + "a", "01/03/" + y, "02/03/" + y);
            string b = newCampaign(c + "b", "02/03/" + y, "10/03/" + y);
            string off = newCampaign(c + "c", "01/03/" + y, "10/03/" + y, "0");
            string sv = newService("S" + uid());
            // Only b gets a service map, checked on day 3 below.
            Assert.Equal("0", status("camAddInsert", new { campaignId = b, serviceId = sv }));
            string[] ours = { a, b, off };
            // running gives the ids of a day's campaigns that belong to this test, in the answer's
            // order.
            Func<JToken, string[]> running = day => ids(items((JObject)day, "list")).Where(ours.Contains).ToArray();

            foreach (string action in new[] { "calendarGetList", "reportTotalGetList" })
            {
                // Both actions are asked for 1 to 4 March with status "1", which leaves out the
                // campaign off.
                JObject r = call(action, new { fromDate = "01/03/" + y, toDate = "04/03/" + y, status = "1" });
                Assert.Equal("0", (string)r["responseCode"]);
                List<JToken> days = items(r, "list");
                // One entry per day of the range, each carrying its date as dd/MM/yyyy.
                Assert.Equal(new[] { "01/03/" + y, "02/03/" + y, "03/03/" + y, "04/03/" + y }, ids(days, "date"));
                // Traced: day 1 has a only, day 2 has a and b, days 3 and 4 have b only.
                Assert.Equal(new[] { new[] { a }, new[] { a, b }, new[] { b }, new[] { b } }, days.Select(running).ToArray());
                // a campaign of the day carries its maps (made today, not on that day)
                JToken bOnDay3 = items((JObject)days[2], "list").First(x => (string)x["id"] == b);
                Assert.Equal(sv, (string)Assert.Single(bOnDay3["listServiceMapCam"])["serviceAddId"]);
                // A date given as yyyy-MM-dd answers "-2".
                Assert.Equal("-2", status(action, new { fromDate = y + "-03-01", toDate = "04/03/" + y }));
            }
            // without isDefault the status filter of reportTotalGetList holds
            JObject offDays = call("reportTotalGetList", new { fromDate = "01/03/" + y, toDate = "02/03/" + y, status = "0" });
            // With status "0", each of the two days lists only off.
            Assert.Equal(new[] { new[] { off }, new[] { off } }, items(offDays, "list").Select(running).ToArray());
        }

        /// <summary>
        /// Each case gives the map kind, the field holding the target id, the list action as the
        /// route spells it, and the field that nests the target row.
        /// </summary>
        [Theory]
        [InlineData("Balance", "balanceId", "camBalanceGetList", "balanceObj")]
        [InlineData("Expire", "expireId", "camExpireGetList", "expireDate")]
        [InlineData("ShortCode", "shortCodeId", "caShortCodeGetList", "shortCodeObj")]
        [InlineData("Sub", "subId", "camSubGetList", "listSubObj")]
        public void campaignMapInsertListUpdateAndDelete(string kind, string refField, string listAction, string objField)
        {
            string cam = newCampaign("M" + uid());
            string[] t = twoTargets(kind);
            // Builds a new JObject on every use, because call writes the standard fields into the
            // JObject it is given.
            Func<string, string, JObject> map = (target, note) => new JObject { ["campaignId"] = cam, [refField] = target, ["note"] = note, ["users"] = "admin" };
            foreach (string target in t)
                Assert.Equal("0", status("cam" + kind + "Insert", map(target, "n")));
            // The same campaign and target again answers "1", even with a different note.
            Assert.Equal("1", status("cam" + kind + "Insert", map(t[0], "again")));

            JObject list = call(listAction, new { campaignId = cam });
            Assert.Equal("1", (string)list["totalPage"]);
            List<JToken> rows = items(list, "list");
            // The list returns the two targets in insert order.
            Assert.Equal(t, ids(rows, refField));
            // Every row also nests its target row under objField, with the same id.
            Assert.Equal(t, rows.Select(x => (string)x[objField]["id"]).ToArray());
            // One row per page gives 2 pages, and page 2 holds the second target.
            JObject page = call(listAction, new { campaignId = cam, rowsOnPage = "1", seqPage = "2" });
            Assert.Equal("2", (string)page["totalPage"]);
            Assert.Equal(t[1], (string)Assert.Single(items(page, "list"))[refField]);

            string id = (string)rows[0]["id"];
            // Keeps the same target and changes only the note; type "0" makes it an edit.
            JObject upd = map(t[0], "changed"); upd["id"] = id; upd["type"] = "0";
            Assert.Equal("0", status("cam" + kind + "Update", upd));
            JToken m = Assert.Single(items(call(listAction, new { id }), "list"));
            Assert.Equal(new[] { "changed", "admin" }, new[] { "note", "usersUpdate" }.Select(f => (string)m[f]));
            // id "0" answers "1" for each kind.
            Assert.Equal("1", status("cam" + kind + "Update", new { id = "0", type = "0" }));

            Assert.Equal("0", status("cam" + kind + "Update", new { id, type = "1" }));
            // After the first map is deleted, only the second target is left.
            Assert.Equal(new[] { t[1] }, ids(items(call(listAction, new { campaignId = cam }), "list"), refField));
        }

        [Fact]
        public void campaignServiceMapInsertListUpdateAndDelete()
        {
            string cam = newCampaign("A" + uid());
            string s1 = newService("S" + uid()), s2 = newService("S" + uid());
            // Only the first map sends ussdDisplay, keyRegister and note.
            Assert.Equal("0", status("camAddInsert", new { campaignId = cam, serviceId = s1, ussdDisplay = "U1", keyRegister = "K1", note = "n", users = "admin" }));
            Assert.Equal("0", status("camAddInsert", new { campaignId = cam, serviceId = s2, users = "admin" }));
            // Mapping the same service to the same campaign again answers "1".
            Assert.Equal("1", status("camAddInsert", new { campaignId = cam, serviceId = s1 }));

            JObject list = call("camAddGetList", new { campaignId = cam });
            Assert.Equal("1", (string)list["totalPage"]);
            List<JToken> rows = items(list, "list");
            Assert.Equal(new[] { s1, s2 }, ids(rows, "serviceAddId"));
            // Each row nests the mapped service under serviceObj, with the same id as
            // serviceAddId.
            Assert.Equal(new[] { s1, s2 }, rows.Select(x => (string)x["serviceObj"]["id"]).ToArray());
            Assert.Equal(new[] { "U1", "-1" }, ids(rows, "ussdDisplay"));   // -1 when not given
            Assert.Equal(new[] { "K1", "-1" }, ids(rows, "keyRegister"));
            // With rowsOnPage "1", the two maps make totalPage "2".
            Assert.Equal("2", (string)call("camAddGetList", new { campaignId = cam, rowsOnPage = "1" })["totalPage"]);

            string id = (string)rows[0]["id"];
            // Edits the first map's texts, keeping its campaign and service.
            Assert.Equal("0", status("camAddUpdate", new { id, campaignId = cam, serviceAddId = s1, ussdDisplay = "U2", keyRegister = "K2", note = "n2", users = "admin" }));
            JToken m = Assert.Single(items(call("camAddGetList", new { id }), "list"));
            Assert.Equal(new[] { "U2", "K2", "n2", "admin" }, new[] { "ussdDisplay", "keyRegister", "note", "usersUpdate" }.Select(f => (string)m[f]));
            Assert.Equal("1", status("camAddUpdate", new { id = "0" }));

            Assert.Equal("0", status("camAddUpdate", new { id, type = "1" }));
            // After the first map is deleted, only s2 is left on the campaign.
            Assert.Equal(new[] { s2 }, ids(items(call("camAddGetList", new { campaignId = cam }), "list"), "serviceAddId"));
        }

        [Fact]
        public void blacklistImportAddsAndRemovesNumbers()
        {
            string c = "L" + uid();
            string cam = newCampaign(c);
            Random rnd = new Random();
            // Prefixes 855 and 856 each followed by 8 random digits, so the two numbers differ and
            // vary between runs.
            string n1 = "855" + rnd.Next(10000000, 99999999), n2 = "856" + rnd.Next(10000000, 99999999);
            // a number twice in one import is kept once
            Assert.Equal("0", status("blacklistInsertData", new { type = "1", campaignId = cam, users = "admin",
                data = new[] { new { msisdn = n1, action = "1" }, new { msisdn = n2, action = "1" }, new { msisdn = n1, action = "1" } } }));
            // The campaign filter shows n1 and n2 once each, in first-seen order, though n1 was
            // sent twice.
            List<JToken> rows = items(call("blacklistGetList", new { campaignId = cam }), "list");
            Assert.Equal(new[] { n1, n2 }, ids(rows, "msisdn"));
            // Every row carries the import's type, the campaign's id and name, and the users field
            // of the import.
            Assert.All(rows, x => Assert.Equal(new[] { "1", cam, "Cam " + c, "admin" }, new[] { "type", "campaignId", "campaignName", "users" }.Select(f => (string)x[f])));

            // A row with action "DEL" removes that number from the campaign's blacklist.
            Assert.Equal("0", status("blacklistInsertData", new { type = "1", campaignId = cam, users = "admin", data = new[] { new { msisdn = n1, action = "DEL" } } }));
            Assert.Equal(new[] { n2 }, ids(items(call("blacklistGetList", new { campaignId = cam, type = "1" }), "list"), "msisdn"));
            // The msisdn filter alone finds nothing, so n1 is gone from every blacklist row.
            Assert.Empty(items(call("blacklistGetList", new { msisdn = n1 }), "list"));

            // an import with no rows writes nothing
            int all = items(call("blacklistGetList"), "list").Count;
            // The row count across all blacklists is the same before and after an import with an
            // empty data array.
            Assert.Equal("0", status("blacklistInsertData", new { type = "1", campaignId = cam, users = "admin", data = new object[0] }));
            Assert.Equal(all, items(call("blacklistGetList"), "list").Count);
        }

        // TMP_INSERT/TMP_UPDATE write a template row that no action reads back: the test reads it
        [Fact]
        public void promoTemplateInsertAndUpdateWriteTheRow()
        {
            string name = "P" + uid(), q = "SELECT concat_ws('|', sv, msg, fd, td, pc, add_type, users_created, users_update) FROM balance_pkg.tmp_promo WHERE name = ";
            Assert.Equal("0", status("ngamInsert", new { name, serviceId = "1", serviceAddId = "1", message = "msg", fromDate = "01/03/2030", toDate = "02/03/2030",
                percent = "10", addType = "1", users = "admin" }));
            Assert.Equal("1|msg|01/03/2030|02/03/2030|10|1|admin", ApiFactory.sql(q + $"'{name}'"));
            // The id is read from the table, since the insert answer is not used for it.
            string id = ApiFactory.sql($"SELECT id FROM balance_pkg.tmp_promo WHERE name = '{name}'");
            Assert.Equal("0", status("gamUpdate", new { id, name = name + "b", serviceId = "2", message = "msg2", fromDate = "01/03/2030", toDate = "03/03/2030",
                percent = "20", addType = "2", type = "0", users = "editor" }));
            Assert.Equal("2|msg2|01/03/2030|03/03/2030|20|2|admin|editor", ApiFactory.sql(q + $"'{name}b'"));
            // An id matching no row answers "1".
            Assert.Equal("1", status("gamUpdate", new { id = "0", name }));
        }

        [Fact]
        public void reportsByCampaignGiveOneRowPerMappedService()
        {
            string c = "R" + uid();
            // One campaign with two new services mapped, so the report should give two rows for
            // it.
            string cam = newCampaign(c);
            string[] codes = { "S" + uid(), "S" + uid() };
            foreach (string code in codes)
                Assert.Equal("0", status("camAddInsert", new { campaignId = cam, serviceId = newService(code) }));

            // Filtered to status "1" and isDefault "0"; the campaign from newCampaign has both
            // values.
            JObject total = call("reportByCampaign", new { status = "1", isDefault = "0" });
            Assert.Equal("0", (string)total["responseCode"]);
            List<JToken> rows = items(total, "list").Where(x => (string)x["campaignId"] == cam).ToList();
            Assert.Equal(codes.Select(s => "Svc " + s).ToArray(), ids(rows, "serviceName"));
            // The counters are all "0", since nothing has run on the campaign.
            Assert.All(rows, x => Assert.Equal(new[] { "Cam " + c, "3", "1", "0", "0", "0", "0" },
                new[] { "campaignName", "priority", "campaignType", "totalView1", "activation2", "success", "fail" }.Select(f => (string)x[f])));
            // With isDefault "1" the campaign does not appear, since it was made with isDefault
            // "0".
            Assert.DoesNotContain(cam, ids(items(call("reportByCampaign", new { isDefault = "1" }), "list"), "campaignId"));

            // This report is filtered by a date range covering 2030 and keyed by campaign code;
            // its rows carry serviceCode instead of serviceName.
            rows = items(call("reportByCampaign_kodung", new { status = "1", fromDate = "01/01/2030", toDate = "31/12/2030" }), "list").Where(x => (string)x["code"] == c).ToList();
            Assert.Equal(codes, ids(rows, "serviceCode"));
            Assert.All(rows, x => Assert.Equal(new[] { "Cam " + c, "R1", "01/03/2030 00:00:00", "1", "0", "0" },
                new[] { "name", "ruleAdd", "fromDate", "status", "totalView", "success" }.Select(f => (string)x[f])));
            // With status "0" the campaign, which has status 1, is not listed.
            Assert.DoesNotContain(c, ids(items(call("reportByCampaign_kodung", new { status = "0" }), "list"), "code"));
        }

        // pro_get_update records the request for another process: the test reads the request row
        [Fact]
        public void reloadRecordsTheRequest()
        {
            string users = "r" + uid();
            // The request is recorded in balance_pkg.pro_update under the given users value, which
            // is unique to this run.
            Assert.Equal("0", status("reload", new { type = "7", users }));
            // The stored pr_id is the type that was sent, 7.
            Assert.Equal("7", ApiFactory.sql($"SELECT pr_id FROM balance_pkg.pro_update WHERE users = '{users}'"));
        }
    }
}
