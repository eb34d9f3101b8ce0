/*
 * Runs the balance route through the shared ApiFactory fixture: admin login with a right and a
 * wrong password, a company's insert, paged list and rename, and the refusal of bad tokens. Each
 * test posts an anonymous object and reads the reply as a JObject. Codes are compared as strings,
 * with "0" meaning success. Later calls reuse the token or the company id taken from earlier
 * replies in the same test.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiProcess.Tests
{
    /// <summary>
    /// The "api" collection shares one ApiFactory instance with EduLksSystemTests, and xUnit runs
    /// the tests of one collection one after another, not in parallel.
    /// </summary>
    [Collection("api")]
    public class CoreTests
    {
        private readonly ApiFactory api;
        public CoreTests(ApiFactory api) { this.api = api; }

        [Fact]
        public void adminLoginGivesRoleFunctionsAndAToken()
        {
            // A successful login carries status "0", the ADMIN role, a non-empty function list and
            // a token.
            JObject r = api.post("balance", "usersAdminLogin", new { users = "admin", pass = "admin123", channel = "WEB", language = "0" });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("ADMIN", (string)r["role"]);
            Assert.NotEmpty((JArray)r["function"]);
            Assert.False(string.IsNullOrEmpty((string)r["token"]));
        }

        [Fact]
        public void adminLoginWithAWrongPasswordIsRefused()
        {
            JObject r = api.post("balance", "usersAdminLogin", new { users = "admin", pass = "wrong", channel = "WEB", language = "0" });
            Assert.Equal("1", (string)r["status"]);
            // A refused login still sends the token field, as an empty string rather than leaving
            // it out.
            Assert.Equal("", (string)r["token"]);
        }

        [Fact]
        public void companyInsertListAndUpdate()
        {
            string token = api.adminToken();
            // The random code keeps runs apart, so the list filtered by this code holds only the
            // company inserted here.
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            JObject ins = api.post("balance", "companyInsert", new { token, channel = "WEB", language = "0", code, name = "Test company", phone = "012", users = "admin" });
            Assert.Equal("0", (string)ins["responseCode"]);

            JObject list = api.post("balance", "companyGetList", new { token, channel = "WEB", language = "0", code, rowsOnPage = "10", seqPage = "1" });
            Assert.Equal("0", (string)list["responseCode"]);
            Assert.Equal("10", (string)list["rowsOnPage"]);
            // With a single matching row and ten rows per page, there is one page in total.
            Assert.Equal("1", (string)list["totalPage"]);
            JToken company = Assert.Single((JArray)list["companyList"]);
            Assert.Equal("Test company", (string)company["name"]);

            JObject upd = api.post("balance", "companyUpdate", new { token, channel = "WEB", language = "0", id = (string)company["id"], code, name = "Renamed", users = "admin", type = "0" });
            Assert.Equal("0", (string)upd["responseCode"]);
            // This list call sends no paging fields, and its first row is the company renamed just
            // above.
            list = api.post("balance", "companyGetList", new { token, channel = "WEB", language = "0", code });
            Assert.Equal("Renamed", (string)list["companyList"][0]["name"]);
        }

        [Fact]
        public void aMadeUpTokenOrAnotherChannelAnswers35()
        {
            JObject r = api.post("balance", "companyGetList", new { token = "made-up", channel = "WEB", language = "0" });
            Assert.Equal("35", (string)r["responseCode"]);
            // A token the server never issued is answered with code 35 and this message.
            Assert.Equal("Token is invalid or expired", (string)r["responseMessage"]);

            // A token is tied to the channel it was issued on, so a WEB token sent with channel
            // APP is refused with the same code 35.
            string token = api.adminToken("WEB");
            r = api.post("balance", "companyGetList", new { token, channel = "APP", language = "0" });
            Assert.Equal("35", (string)r["responseCode"]);
        }
    }
}
