/*
 * Integration tests for the userApi actions on service 1, with the APP channel as the default.
 * Each test registers fresh users whose names share a random suffix and then calls actions with
 * their tokens through call, which adds the token, channel and default language. Registration,
 * login and password commands go through usersRegister via account instead. The helpers userId,
 * interestId and giftId look up ids by user name or catalog code, so the tests never depend on
 * seeded ids. Status 35 is the answer for a token that is unknown, belongs to another user or was
 * made on another channel.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiProcess.Tests
{
    // userApi: end users on the seeded MPS service (its gateway is the stand-in), each test with its own user names.
    [Collection("api")]
    public class UserApiTests
    {
        /// <summary>
        /// The serviceId sent with almost every request.
        /// </summary>
        private const string sv = "1";
        private readonly ApiFactory api;
        public UserApiTests(ApiFactory api) { this.api = api; }

        private static string uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        // an action of userApi with the caller's token and the standard fields
        private JObject call(string action, string token, object fields, string channel = "APP")
        {
            // Unlike the lottery tests, no requestId is added. The channel defaults to APP, which
            // matches the channel the users are registered on.
            JObject body = JObject.FromObject(fields);
            body["token"] = token;
            body["channel"] = channel;
            if (body["language"] == null) body["language"] = "0";
            return api.post("userApi", action, body.ToString());
        }

        private JObject account(string command, string users, string pass, string passnew = null, string msisdn = null, string token = null)
        {
            // Optional arguments left null become JSON nulls in the request. RESETPASS, for
            // example, is sent with a null pass and checks the msisdn instead.
            return api.post("userApi", "usersRegister", new { command, users, pass, passnew, msisdn, serviceId = sv, channel = "APP", role = "USER", token, language = "0" });
        }

        // registers a user and logs it in: the user token
        private string user(string users)
        {
            // The msisdn is 855 followed by the user name. RESETPASS later has to be given this
            // same msisdn.
            Assert.Equal("0", (string)account("REGIST", users, "p1", msisdn: "855" + users)["status"]);
            JObject login = account("LOGIN", users, "p1");
            Assert.Equal("0", (string)login["status"]);
            return (string)login["token"];
        }

        private string userId(string token, string users)
        {
            // Returns the id field of usersCheckStatus, the numeric id that usersUpdateCoin,
            // usersPicGet and the gift and chat rows refer to.
            return (string)call("usersCheckStatus", token, new { users, serviceId = sv })["id"];
        }

        private string interestId(string token, string code)
        {
            // Looks up an interest by code in the catalog. First throws if the code is missing,
            // which fails the test.
            return (string)((JArray)call("usersGetInterests", token, new { })["listInterests"]).First(i => (string)i["code"] == code)["id"];
        }

        private string giftId(string token, string code)
        {
            // Looks up a gift by code in the service's gift list, the same way interestId does for
            // interests.
            return (string)((JArray)call("usersGiftGetList", token, new { serviceId = sv })["listGift"]).First(g => (string)g["code"] == code)["id"];
        }

        private static string[] values(JToken list, string field)
        {
            // Reads one field from each row. A missing or null list gives an empty array, so tests
            // can compare against exact arrays.
            return list == null || list.Type == JTokenType.Null ? new string[0] : list.Select(x => (string)x[field]).ToArray();
        }

        [Fact]
        public void accountRegisterLoginChangeResetAndCancel()
        {
            string u = "acc" + uid();
            JObject r = account("REGIST", u, "p1", msisdn: "855" + u);
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("USER", (string)r["role"]);
            Assert.False(string.IsNullOrEmpty((string)r["token"]));
            r = account("REGIST", u, "p1", msisdn: "855" + u);
            // Registering the same user name again gets status 1 and an empty token.
            Assert.Equal("1", (string)r["status"]);
            Assert.Equal("", (string)r["token"]);
            Assert.Equal("1", (string)account("LOGIN", u, "wrong")["status"]);
            r = account("LOGIN", u, "p1");
            Assert.Equal("0", (string)r["status"]);
            string token = (string)r["token"];

            // CHANGEPASS checks the token: an unknown token gets 35, and the real one changes the
            // password. The answer then carries an empty token, and the old password stops
            // working.
            Assert.Equal("35", (string)account("CHANGEPASS", u, "p1", "p2", token: "made-up")["status"]);
            r = account("CHANGEPASS", u, "p1", "p2", token: token);
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("", (string)r["token"]);
            Assert.Equal("1", (string)account("LOGIN", u, "p1")["status"]);
            // RESETPASS succeeds only when the msisdn matches the registered one. With 000 it gets
            // status 1.
            Assert.Equal("1", (string)account("RESETPASS", u, null, "p3", msisdn: "000")["status"]);
            Assert.Equal("0", (string)account("RESETPASS", u, null, "p3", msisdn: "855" + u)["status"]);
            Assert.Equal("0", (string)account("LOGIN", u, "p3")["status"]);

            // The cancel uses the token issued before the password change, and that token is still
            // accepted.
            Assert.Equal("0", (string)account("CANCEL", u, null, token: token)["status"]);
            r = account("LOGIN", u, "p3");
            // After cancelling, a login with the right password gets status 3 and an empty token.
            Assert.Equal("3", (string)r["status"]);
            Assert.Equal("", (string)r["token"]);
        }

        [Fact]
        public void checkStatusAndSetLanguage()
        {
            string u = "st" + uid(), token = user(u);
            JObject st = call("usersCheckStatus", token, new { users = u, serviceId = sv });
            Assert.Equal("0", (string)st["status"]);
            Assert.Equal(u, (string)st["users"]);
            Assert.Equal("855" + u, (string)st["msisdn"]);
            Assert.Equal(sv, (string)st["serviceId"]);
            Assert.Equal("1", (string)st["isactive"]);
            Assert.Equal("APP", (string)st["channel"]);
            Assert.Equal("USER", (string)st["role"]);
            // A new user starts with cash_coin 0, is active and has language 0.
            Assert.Equal("0", (string)st["cash_coin"]);
            Assert.Equal("0", (string)st["language"]);
            Assert.Equal("", (string)st["pass"]);   // the stored password is not sent back
            // Asking about another user name with this token gets 35.
            Assert.Equal("35", (string)call("usersCheckStatus", token, new { users = "no" + u, serviceId = sv })["status"]);

            Assert.Equal("0", (string)call("usersSetLanguage", token, new { users = u, serviceId = sv, language = "1" })["status"]);
            Assert.Equal("1", (string)call("usersCheckStatus", token, new { users = u, serviceId = sv })["language"]);
            // An unknown user name gets status 1 from usersSetLanguage, while usersCheckStatus
            // answered 35 for it.
            Assert.Equal("1", (string)call("usersSetLanguage", token, new { users = "no" + u, serviceId = sv, language = "1" })["status"]);
            // the token is good only on the channel it was made on
            Assert.Equal("35", (string)call("usersCheckStatus", token, new { users = u, serviceId = sv }, "WEB")["status"]);
        }

        [Fact]
        public void adminLoginOnUserApi()
        {
            // Admin login goes through usersAdminLogin on the WEB channel. The answer lists the
            // admin's functions, and Company is one of them.
            JObject r = api.post("userApi", "usersAdminLogin", new { users = "admin", pass = "admin123", channel = "WEB", language = "0" });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("ADMIN", (string)r["role"]);
            Assert.Contains("Company", values(r["function"], "name"));
            Assert.False(string.IsNullOrEmpty((string)r["token"]));
            r = api.post("userApi", "usersAdminLogin", new { users = "admin", pass = "wrong", channel = "WEB", language = "0" });
            Assert.Equal("1", (string)r["status"]);
            Assert.Equal("", (string)r["token"]);
            // With no pass field at all, the answer is status 35 with the invalid-token message,
            // not status 1.
            r = api.post("userApi", "usersAdminLogin", new { users = "admin", channel = "WEB", language = "0" });
            Assert.Equal("35", (string)r["status"]);
            Assert.Equal("Token is invalid or expired", (string)r["message"]);
        }

        [Fact]
        public void profileUpdateGetViewAndSearchWithPaging()
        {
            // The three user names share the suffix u, so a search with seek u finds only this
            // test's users.
            string u = uid(), a = "pa" + u, b = "pb" + u, c = "pc" + u;
            string ta = user(a), tb = user(b), tc = user(c);
            Assert.Equal("0", (string)call("usersUpdateProfile", ta, new { users = a, serviceId = sv, fullName = "Ann " + u, sex = "F", provinceId = "1", birthday = "15/03/1995", sexNeed = "M", height = "160", work = "Teacher", lookingFor = "FRIEND" })["status"]);
            Assert.Equal("0", (string)call("usersUpdateProfile", tb, new { users = b, serviceId = sv, fullName = "Bob " + u, sex = "M", birthday = "01/01/1980" })["status"]);
            // Birthdays are accepted as dd/MM/yyyy and as yyyy-MM-dd, while a text that is not a
            // date gets status 2. An unknown user gets status 1.
            Assert.Equal("0", (string)call("usersUpdateProfile", tc, new { users = c, serviceId = sv, fullName = "Cid " + u, sex = "M", birthday = "2010-06-01" })["status"]);
            Assert.Equal("2", (string)call("usersUpdateProfile", ta, new { users = a, serviceId = sv, birthday = "someday" })["status"]);
            Assert.Equal("1", (string)call("usersUpdateProfile", ta, new { users = "no" + u, serviceId = sv, fullName = "x" })["status"]);
            // a's and b's own interests; c gives b a rose paid with coins
            Assert.Equal("0", (string)call("usersInterestsUpdate", ta, new { users = a, serviceId = sv, listInterests = interestId(ta, "COOKING") })["status"]);
            Assert.Equal("0", (string)call("usersInterestsUpdate", tb, new { users = b, serviceId = sv, listInterests = interestId(tb, "MUSIC") })["status"]);
            // c is given 5 coins, exactly the price of a rose, so the coin-paid gift to b can
            // succeed.
            Assert.Equal("0", (string)call("usersUpdateCoin", tc, new { userId = userId(tc, c), coin = "5", type = "1", tranCode = "P" + u })["status"]);
            Assert.Equal("0", (string)call("usersGiftSend", tc, new { users = c, serviceId = sv, users_receved = b, giftId = giftId(tc, "ROSE"), giftType = "1" })["status"]);
            // a user's token acts only for its user
            Assert.Equal("35", (string)call("usersUpdateCoin", ta, new { userId = userId(tc, c), coin = "5", type = "1", tranCode = "Q" + u })["status"]);
            Assert.Equal("35", (string)call("usersGiftSend", ta, new { users = c, serviceId = sv, users_receved = b, giftId = giftId(tc, "ROSE"), giftType = "1" })["status"]);

            // a viewing b is what makes b's totalView equal 1 in the profile and search answers.
            Assert.Equal("0", (string)call("usersViewUpdate", ta, new { users = a, serviceId = sv, users_receved = b })["status"]);
            Assert.Equal("1", (string)call("usersViewUpdate", ta, new { users = a, serviceId = sv, users_receved = "no" + u })["status"]);

            JObject own = call("usersGetProfile", ta, new { users = a, serviceId = sv });
            Assert.Equal("0", (string)own["status"]);
            Assert.Equal(a, (string)own["users"]);
            Assert.Equal("Ann " + u, (string)own["fullName"]);
            Assert.Equal("15/03/1995", (string)own["birthday"]);
            Assert.Equal("1", (string)own["provinceId"]);
            Assert.Equal("FRIEND", (string)own["lookingFor"]);
            Assert.Equal(new[] { "COOKING" }, values(own["listInterests"], "code"));

            // usersQuery asks for another user's profile, seen from a. The answer carries that
            // user's view count, whether a likes them, their interests and the gifts they
            // received.
            JObject other = call("usersGetProfile", ta, new { users = a, usersQuery = b, serviceId = sv });
            Assert.Equal("0", (string)other["status"]);
            Assert.Equal(b, (string)other["users"]);
            Assert.Equal("1", (string)other["totalView"]);
            Assert.Equal("0", (string)other["isLike"]);
            Assert.Equal(new[] { "MUSIC" }, values(other["listInterests"], "code"));
            Assert.Equal(new[] { "ROSE" }, values(other["listGift"], "code"));
            Assert.Equal("-1", (string)call("usersGetProfile", ta, new { users = a, usersQuery = "no" + u, serviceId = sv })["status"]);

            // a finds the two others, one a page, newest first; each row with its own interests and gifts
            JObject page = call("usersSeachProfile", ta, new { users = a, serviceId = sv, seek = u, rowsOnPage = "1", seqPage = "1" });
            Assert.Equal("0", (string)page["status"]);
            Assert.Equal("1", (string)page["rowsOnPage"]);
            Assert.Equal("2", (string)page["totalPage"]);
            Assert.Equal(new[] { c }, values(page["listProfile"], "users"));
            page = call("usersSeachProfile", ta, new { users = a, serviceId = sv, seek = u, rowsOnPage = "1", seqPage = "2" });
            Assert.Equal("2", (string)page["seqPage"]);
            JToken row = Assert.Single((JArray)page["listProfile"]);
            Assert.Equal(b, (string)row["users"]);
            Assert.Equal("1", (string)row["totalView"]);
            Assert.Equal(new[] { "MUSIC" }, values(row["listInterests"], "code"));
            Assert.Equal(new[] { "ROSE" }, values(row["listGift"], "code"));
            // fromAge 30 keeps b, born in 1980, and drops c, born in 2010.
            Assert.Equal(new[] { b }, values(call("usersSeachProfile", ta, new { users = a, serviceId = sv, seek = u, fromAge = "30" })["listProfile"], "users"));
            // A search with no match gets status 1 instead of an empty list.
            Assert.Equal("1", (string)call("usersSeachProfile", ta, new { users = a, serviceId = sv, seek = "none" + u })["status"]);
        }

        [Fact]
        public void likesUpdateAndListWithEachProfilesInterests()
        {
            string u = uid(), a = "la" + u, b = "lb" + u, c = "lc" + u;
            string ta = user(a), tb = user(b), tc = user(c);
            call("usersInterestsUpdate", ta, new { users = a, serviceId = sv, listInterests = interestId(ta, "COOKING") });
            // listInterests is sent as one id or as an array of ids. b gets two interests.
            call("usersInterestsUpdate", tb, new { users = b, serviceId = sv, listInterests = new[] { interestId(tb, "MUSIC"), interestId(tb, "SPORT") } });
            call("usersInterestsUpdate", tc, new { users = c, serviceId = sv, listInterests = interestId(tc, "TRAVEL") });
            Assert.Equal("0", (string)call("usersLikeUpdate", ta, new { users = a, serviceId = sv, usersLike = b, isLike = "1" })["status"]);
            Assert.Equal("0", (string)call("usersLikeUpdate", ta, new { users = a, serviceId = sv, usersLike = c, isLike = "1" })["status"]);
            Assert.Equal("0", (string)call("usersLikeUpdate", tc, new { users = c, serviceId = sv, usersLike = a, isLike = "1" })["status"]);
            // Liking yourself gets status 2, and liking an unknown user gets status 1.
            Assert.Equal("2", (string)call("usersLikeUpdate", ta, new { users = a, serviceId = sv, usersLike = a, isLike = "1" })["status"]);
            Assert.Equal("1", (string)call("usersLikeUpdate", ta, new { users = a, serviceId = sv, usersLike = "no" + u, isLike = "1" })["status"]);

            // type 1 lists the users a likes, with the last one liked first, so c comes before b.
            // Each row carries that user's own interests.
            JObject liked = call("usersGetListLike", ta, new { users = a, serviceId = sv, type = "1" });
            Assert.Equal("0", (string)liked["status"]);
            Assert.Equal("1", (string)liked["totalPage"]);
            JArray list = (JArray)liked["listProfile"];
            Assert.Equal(new[] { c, b }, values(list, "users"));
            Assert.Equal(new[] { "TRAVEL" }, values(list[0]["listInterests"], "code"));
            Assert.Equal(new[] { "MUSIC", "SPORT" }, values(list[1]["listInterests"], "code"));
            // With one row per page, the two likes make two pages, and page 2 holds b.
            liked = call("usersGetListLike", ta, new { users = a, serviceId = sv, type = "1", rowsOnPage = "1", seqPage = "2" });
            Assert.Equal("2", (string)liked["totalPage"]);
            Assert.Equal(new[] { b }, values(liked["listProfile"], "users"));
            // type 2 lists the users who like a, which here is only c. c's row shows isLike 1, and
            // a and c like each other.
            liked = call("usersGetListLike", ta, new { users = a, serviceId = sv, type = "2" });
            JToken fan = Assert.Single((JArray)liked["listProfile"]);
            Assert.Equal(c, (string)fan["users"]);
            Assert.Equal("1", (string)fan["isLike"]);

            // isLike 0 removes the like, so a's list shrinks to c. b likes nobody, so b's list
            // gets status 1.
            Assert.Equal("0", (string)call("usersLikeUpdate", ta, new { users = a, serviceId = sv, usersLike = b, isLike = "0" })["status"]);
            Assert.Equal(new[] { c }, values(call("usersGetListLike", ta, new { users = a, serviceId = sv, type = "1" })["listProfile"], "users"));
            Assert.Equal("1", (string)call("usersGetListLike", tb, new { users = b, serviceId = sv, type = "1" })["status"]);
        }

        [Fact]
        public void interestsCatalogUpdateAndByUser()
        {
            string u = "in" + uid(), token = user(u);
            // language 1 gives the French catalog names, such as Musique for MUSIC. The picture
            // path does not depend on the language.
            JObject cat = call("usersGetInterests", token, new { language = "1" });
            Assert.Equal("0", (string)cat["status"]);
            JToken music = ((JArray)cat["listInterests"]).First(i => (string)i["code"] == "MUSIC");
            Assert.Equal("Musique", (string)music["name"]);
            Assert.Equal("/img/interests/music.png", (string)music["picture"]);

            // A user with no interests gets status 1 from usersGetInterestsByUser.
            Assert.Equal("1", (string)call("usersGetInterestsByUser", token, new { users = u, serviceId = sv })["status"]);
            Assert.Equal("0", (string)call("usersInterestsUpdate", token, new { users = u, serviceId = sv, listInterests = new[] { interestId(token, "MUSIC"), interestId(token, "SPORT") } })["status"]);
            JObject mine = call("usersGetInterestsByUser", token, new { users = u, serviceId = sv });
            Assert.Equal("0", (string)mine["status"]);
            Assert.Equal(new[] { "MUSIC", "SPORT" }, values(mine["listInterests"], "code"));
            // An update replaces the whole set: after sending only TRAVEL, MUSIC and SPORT are
            // gone.
            Assert.Equal("0", (string)call("usersInterestsUpdate", token, new { users = u, serviceId = sv, listInterests = interestId(token, "TRAVEL") })["status"]);
            Assert.Equal(new[] { "TRAVEL" }, values(call("usersGetInterestsByUser", token, new { users = u, serviceId = sv })["listInterests"], "code"));
            Assert.Equal("1", (string)call("usersInterestsUpdate", token, new { users = "no" + u, serviceId = sv, listInterests = "1" })["status"]);
        }

        [Fact]
        public void lookupsProvincesTopicsAndServices()
        {
            string token = user("lk" + uid());
            JObject prov = call("usersGetProvice", token, new { serviceId = sv });
            Assert.Equal("0", (string)prov["status"]);
            // The province list is checked only by the code PP, and the topic list by FRIEND with
            // language 1.
            Assert.Equal("Phnom Penh", (string)((JArray)prov["listProvice"]).First(p => (string)p["code"] == "PP")["name"]);
            JObject topics = call("usersGetTopic", token, new { serviceId = sv, language = "1" });
            Assert.Equal("0", (string)topics["status"]);
            Assert.Equal("Amitié", (string)((JArray)topics["listTopic"]).First(t => (string)t["code"] == "FRIEND")["name"]);
            JObject services = call("usersGetListService", token, new { type = "1" });
            Assert.Equal("0", (string)services["status"]);
            // Service 1 must appear among the type 1 services with a non-empty shortCode and
            // country.
            JToken service = ((JArray)services["listSubService"]).First(s => (string)s["id"] == sv);
            Assert.False(string.IsNullOrEmpty((string)service["shortCode"]));
            Assert.False(string.IsNullOrEmpty((string)service["country"]));
            Assert.Equal("35", (string)call("usersGetProvice", "made-up", new { serviceId = sv })["status"]);
        }

        [Fact]
        public void picturesUploadGetAndDelete()
        {
            string u = "pi" + uid(), token = user(u);
            Assert.Equal("0", (string)call("usersPicUpload", token, new { users = u, serviceId = sv, url = "/p/1.png", note = "one" })["status"]);
            Assert.Equal("0", (string)call("usersPicUpload", token, new { users = u, serviceId = sv, url = "/p/2.png", note = "two" })["status"]);
            // An upload without url gets status 2 and stores nothing.
            Assert.Equal("2", (string)call("usersPicUpload", token, new { users = u, serviceId = sv, note = "no url" })["status"]);

            JObject pics = call("usersPicGet", token, new { users = u, serviceId = sv });
            Assert.Equal("0", (string)pics["status"]);
            JArray list = (JArray)pics["listPic"];
            // Pictures come back newest first, each with the owner's numeric user id.
            Assert.Equal(new[] { "/p/2.png", "/p/1.png" }, values(list, "url"));
            Assert.Equal(new[] { "two", "one" }, values(list, "note"));
            Assert.Equal(userId(token, u), (string)list[0]["usersId"]);
            // top limits the list to the newest picture. A picId alone, without users or
            // serviceId, returns just that picture.
            Assert.Equal(new[] { "/p/2.png" }, values(call("usersPicGet", token, new { users = u, serviceId = sv, top = "1" })["listPic"], "url"));
            Assert.Equal(new[] { "/p/1.png" }, values(call("usersPicGet", token, new { picId = (string)list[1]["id"] })["listPic"], "url"));

            Assert.Equal("0", (string)call("usersPicDel", token, new { picId = (string)list[0]["id"] })["status"]);
            // Deleting the same picture a second time gets status 1.
            Assert.Equal("1", (string)call("usersPicDel", token, new { picId = (string)list[0]["id"] })["status"]);
            Assert.Equal(new[] { "/p/1.png" }, values(call("usersPicGet", token, new { users = u, serviceId = sv })["listPic"], "url"));
        }

        [Fact]
        public void chatSendListDetailsCheckAndDelete()
        {
            string u = uid(), a = "ca" + u, b = "cb" + u;
            string ta = user(a), tb = user(b);
            JObject sent = call("usersChatSend", ta, new { users = a, serviceId = sv, users_receved = b, message = "hi", title = "T" + u });
            Assert.Equal("0", (string)sent["status"]);
            string chatId = (string)sent["chatId"];
            // b answers by chatId alone, with no receiver. a then writes to b without a chatId and
            // lands in the same chat, so one chat exists per pair of users.
            Assert.Equal(chatId, (string)call("usersChatSend", tb, new { users = b, serviceId = sv, message = "hello", chatId })["chatId"]);
            Assert.Equal(chatId, (string)call("usersChatSend", ta, new { users = a, serviceId = sv, users_receved = b, message = "again" })["chatId"]);
            Assert.Equal("1", (string)call("usersChatSend", ta, new { users = a, serviceId = sv, users_receved = "no" + u, message = "x" })["status"]);
            Assert.Equal("35", (string)call("usersChatSend", "made-up", new { users = a, serviceId = sv, users_receved = b, message = "x" })["status"]);

            JObject chats = call("usersChatGet", ta, new { users = a, serviceId = sv });
            // b's token cannot list a's chats.
            Assert.Equal("35", (string)call("usersChatGet", tb, new { users = a, serviceId = sv })["status"]);
            Assert.Equal("0", (string)chats["status"]);
            JToken chat = Assert.Single((JArray)chats["listUsersChat"]);
            Assert.Equal(chatId, (string)chat["id"]);
            Assert.Equal("T" + u, (string)chat["title"]);
            Assert.Equal(a, (string)chat["youUsers"]);
            Assert.Equal(b, (string)chat["frendUsers"]);
            // totalNotCheck counts the messages in the chat that a has not read, which here is b's
            // one reply.
            Assert.Equal("1", (string)chat["totalNotCheck"]);

            // Three messages at two rows per page make totalPage 2. Page 1 holds the newest two,
            // a's again and b's hello, in that order.
            JObject details = call("usersChatDetailGet", ta, new { chatId, users = a, serviceId = sv, rowsOnPage = "2", seqPage = "1" });
            Assert.Equal("0", (string)details["status"]);
            Assert.Equal("2", (string)details["totalPage"]);
            JArray list = (JArray)details["listUsersChatDetail"];
            Assert.Equal(new[] { "again", "hello" }, values(list, "message"));
            Assert.Equal(userId(tb, b), (string)list[1]["userIdSend"]);
            Assert.Equal("0", (string)list[1]["isCheck"]);

            // Marking b's hello as read brings a's totalNotCheck to 0. An unknown detail id gets
            // status 1.
            Assert.Equal("0", (string)call("usersChatDetailUpCheck", ta, new { chatDetailId = (string)list[1]["id"] })["status"]);
            Assert.Equal("1", (string)call("usersChatDetailUpCheck", ta, new { chatDetailId = "0" })["status"]);
            Assert.Equal("0", (string)call("usersChatGet", ta, new { users = a, serviceId = sv })["listUsersChat"][0]["totalNotCheck"]);
            // Deleting a's again message leaves b seeing only hello and hi.
            Assert.Equal("0", (string)call("usersChatDetailDelete", ta, new { chatDetailId = (string)list[0]["id"] })["status"]);
            Assert.Equal(new[] { "hello", "hi" }, values(call("usersChatDetailGet", tb, new { chatId, users = b, serviceId = sv })["listUsersChatDetail"], "message"));

            // Deleting the chat succeeds once and gets status 1 the second time. b then has no
            // chats, so b's list gets status 1.
            Assert.Equal("0", (string)call("usersChatDelete", ta, new { chatId })["status"]);
            Assert.Equal("1", (string)call("usersChatDelete", ta, new { chatId })["status"]);
            Assert.Equal("1", (string)call("usersChatGet", tb, new { users = b, serviceId = sv })["status"]);

            // the keyword narrows the list by the chat's title or the other party's name
            string c = "cc" + u, tc = user(c);
            Assert.Equal("0", (string)call("usersUpdateProfile", tc, new { users = c, serviceId = sv, fullName = "Carl " + u })["status"]);
            string withB = (string)call("usersChatSend", ta, new { users = a, serviceId = sv, users_receved = b, message = "hi", title = "Lunch " + u })["chatId"];
            string withC = (string)call("usersChatSend", ta, new { users = a, serviceId = sv, users_receved = c, message = "hi", title = "Work" })["chatId"];
            // The keyword carl u, in lower case, finds c's chat through c's full name Carl u.
            // Lunch finds the chat with b through its title.
            Assert.Equal(new[] { withC }, values(call("usersChatGet", ta, new { users = a, serviceId = sv, keyword = "carl " + u })["listUsersChat"], "id"));
            Assert.Equal(new[] { withB }, values(call("usersChatGet", ta, new { users = a, serviceId = sv, keyword = "Lunch" })["listUsersChat"], "id"));
            // The keyword -1 returns every chat of a, newest first, so the chat with c comes
            // before the chat with b.
            Assert.Equal(new[] { withC, withB }, values(call("usersChatGet", ta, new { users = a, serviceId = sv, keyword = "-1" })["listUsersChat"], "id"));
            Assert.Equal("1", (string)call("usersChatGet", ta, new { users = a, serviceId = sv, keyword = "Zed" })["status"]);
        }

        [Fact]
        public void inboxMessagesSendGetAndCheck()
        {
            string u = uid(), a = "ma" + u, b = "mb" + u;
            string ta = user(a), tb = user(b);
            // Each message has a local and a global text and title.
            Assert.Equal("0", (string)call("usersMesageSend", ta, new { users = a, serviceId = sv, users_receved = b, messageLocal = "m1 local", titleLocal = "t1 local", messageGlobal = "m1 global", titleGlobal = "t1 global" })["status"]);
            Assert.Equal("0", (string)call("usersMesageSend", ta, new { users = a, serviceId = sv, users_receved = b, messageLocal = "m2 local", titleLocal = "t2 local", messageGlobal = "m2 global", titleGlobal = "t2 global" })["status"]);
            Assert.Equal("1", (string)call("usersMesageSend", ta, new { users = a, serviceId = sv, users_receved = "no" + u, messageLocal = "x" })["status"]);

            // isSend 0 lists the messages b received, newest first, in their local texts for
            // language 0, each still unread.
            JObject got = call("usersMesageGet", tb, new { users = b, serviceId = sv, isSend = "0" });
            Assert.Equal("0", (string)got["status"]);
            JArray list = (JArray)got["listMesage"];
            Assert.Equal(new[] { "m2 local", "m1 local" }, values(list, "message"));
            Assert.Equal(a, (string)list[0]["usersFrom"]);
            Assert.Equal(b, (string)list[0]["usersTo"]);
            Assert.Equal(userId(tb, b), (string)list[0]["usersToId"]);
            Assert.Equal("0", (string)list[0]["isCheck"]);
            // a's own call, with language 1 and no isSend, lists the same two messages in their
            // global texts.
            Assert.Equal(new[] { "m2 global", "m1 global" }, values(call("usersMesageGet", ta, new { users = a, serviceId = sv, language = "1" })["listMesage"], "message"));

            // With one row per page, page 2 holds the older message, in its local text since this
            // call uses language 0.
            JObject page = call("usersMesageGet", ta, new { users = a, serviceId = sv, rowsOnPage = "1", seqPage = "2" });
            Assert.Equal("1", (string)page["rowsOnPage"]);
            Assert.Equal("2", (string)page["seqPage"]);
            Assert.Equal("2", (string)page["totalPage"]);
            Assert.Equal(new[] { "m1 local" }, values(page["listMesage"], "message"));

            string first = (string)list[1]["id"];
            Assert.Equal("0", (string)call("usersMesageCheck", tb, new { messageId = first })["status"]);
            Assert.Equal("1", (string)call("usersMesageCheck", tb, new { messageId = "0" })["status"]);
            // A messageId narrows the list to that message, which now shows isCheck 1.
            JToken read = Assert.Single((JArray)call("usersMesageGet", tb, new { users = b, serviceId = sv, isSend = "0", messageId = first })["listMesage"]);
            Assert.Equal("1", (string)read["isCheck"]);
        }

        [Fact]
        public void giftsCatalogSendByCoinsOrMpsAndHistory()
        {
            string u = uid(), a = "ga" + u, b = "gb" + u;
            string ta = user(a), tb = user(b);
            JObject cat = call("usersGiftGetList", ta, new { serviceId = sv });
            Assert.Equal("0", (string)cat["status"]);
            string rose = giftId(ta, "ROSE");
            // An id narrows the list to one gift. The rose costs 5 coins and has the charge code
            // GIFT_ROSE. Id 0 gets status 1.
            JToken one = Assert.Single((JArray)call("usersGiftGetList", ta, new { id = rose, serviceId = sv })["listGift"]);
            Assert.Equal("Rose", (string)one["name"]);
            Assert.Equal("5", (string)one["coin"]);
            Assert.Equal("GIFT_ROSE", (string)one["chargeCode"]);
            Assert.Equal("1", (string)call("usersGiftGetList", ta, new { id = "0", serviceId = sv })["status"]);

            // by coins: 7 coins pay a rose (5) but not a ring (50)
            string idA = userId(ta, a);
            // 7 coins pay for a rose at 5, leaving 2. A ring at 50 is then refused with -11.
            Assert.Equal("0", (string)call("usersUpdateCoin", ta, new { userId = idA, coin = "7", type = "1", tranCode = "G" + u })["status"]);
            JObject r = call("usersGiftSend", ta, new { users = a, serviceId = sv, users_receved = b, giftId = rose, giftType = "1" });
            Assert.Equal("0", (string)r["status"]);
            Assert.Equal("Send gift from coin acount success", (string)r["message"]);
            Assert.Equal("-11", (string)call("usersGiftSend", ta, new { users = a, serviceId = sv, users_receved = b, giftId = giftId(ta, "RING"), giftType = "1" })["status"]);
            Assert.Equal("2", (string)call("usersCheckStatus", ta, new { users = a, serviceId = sv })["cash_coin"]);
            // A missing gift id also gets -11, and id 0 gets the no-gift-found message.
            Assert.Equal("-11", (string)call("usersGiftSend", ta, new { users = a, serviceId = sv, users_receved = b, giftType = "1" })["status"]);
            Assert.Equal("Invalid Gift(No gift found)", (string)call("usersGiftSend", ta, new { users = a, serviceId = sv, users_receved = b, giftId = "0", giftType = "1" })["message"]);

            // by money through the MPS gateway: the OTP step, then the charge, which the billing stand-in refuses
            r = call("usersGiftSend", ta, new { users = a, serviceId = sv, users_receved = b, giftId = giftId(ta, "CAKE"), giftType = "2" });
            Assert.Equal("100", (string)r["status"]);
            string requestId = (string)r["requestId"];
            Assert.False(string.IsNullOrEmpty(requestId));
            r = call("usersGiftSend", ta, new { users = a, serviceId = sv, users_receved = b, giftId = giftId(ta, "CAKE"), giftType = "2", otp = "1234", requestId });
            Assert.Equal("-12", (string)r["status"]);

            // Only the rose was recorded as sent, since the refused cake is not in the list. One
            // row at ten per page makes one page.
            JObject sentList = call("usersGiftGetByUsers", ta, new { users = a, serviceId = sv, rowsOnPage = "10", seqPage = "1" });
            Assert.Equal("0", (string)sentList["status"]);
            Assert.Equal("10", (string)sentList["rowsOnPage"]);
            Assert.Equal("1", (string)sentList["totalPage"]);
            JToken sent = Assert.Single((JArray)sentList["listGiftSend"]);
            Assert.Equal(rose, (string)sent["giftId"]);
            Assert.Equal(idA, (string)sent["usersSendId"]);
            Assert.Equal(userId(tb, b), (string)sent["usersRecevedId"]);
            // type 2 lists the gifts b received. Without a type, b, who sent nothing, gets status
            // 1.
            Assert.Equal(new[] { rose }, values(call("usersGiftGetByUsers", tb, new { users = b, serviceId = sv, type = "2" })["listGiftSend"], "giftId"));
            Assert.Equal("1", (string)call("usersGiftGetByUsers", tb, new { users = b, serviceId = sv })["status"]);
        }

        [Fact]
        public void coinsUpdateAndChangeToMoney()
        {
            string u = "co" + uid(), token = user(u);
            string id = userId(token, u);
            Assert.Equal("0", (string)call("usersUpdateCoin", token, new { userId = id, coin = "30", type = "1", tranCode = "A" + u })["status"]);
            // Reusing the tranCode A is refused with 4. Spending 100 coins with type 2 from a
            // balance of 30 is refused with 3.
            Assert.Equal("4", (string)call("usersUpdateCoin", token, new { userId = id, coin = "30", type = "1", tranCode = "A" + u })["status"]);
            Assert.Equal("3", (string)call("usersUpdateCoin", token, new { userId = id, coin = "100", type = "2", tranCode = "B" + u })["status"]);
            // userId also accepts the user name; this spends 10 of the 30 coins.
            Assert.Equal("0", (string)call("usersUpdateCoin", token, new { userId = u, coin = "10", type = "2", tranCode = "C" + u })["status"]);
            // With the admin token on WEB, an unknown user gets status 1.
            Assert.Equal("1", (string)call("usersUpdateCoin", api.adminToken(), new { userId = "no" + u, coin = "1", type = "1", tranCode = "D" + u }, "WEB")["status"]);

            // Converting 5 coins succeeds and converting 100 is refused with 3, so the balance
            // ends at 30 − 10 − 5 = 15.
            Assert.Equal("0", (string)call("ChangeCoinToMoney", token, new { userId = id, serviceId = sv, money = "5" })["status"]);
            Assert.Equal("3", (string)call("ChangeCoinToMoney", token, new { userId = id, serviceId = sv, money = "100" })["status"]);
            Assert.Equal("15", (string)call("usersCheckStatus", token, new { users = u, serviceId = sv })["cash_coin"]);
        }

        [Fact]
        public void blacklistBulkInsertAndList()
        {
            string token = (string)api.post("userApi", "usersAdminLogin", new { users = "admin", pass = "admin123", channel = "WEB", language = "0" })["token"];
            // A service id made up for this test keeps its blacklist apart from other tests. Both
            // msisdns are built from it.
            string svb = "B" + uid(), m1 = "8551" + svb, m2 = "8552" + svb;
            // Each data row is an ADD or DEL of one msisdn for the service. The list returns the
            // rows in the order they were added, with the service and the user name sent.
            JObject r = call("blacklistInsertData", token, new { type = "1", serviceId = svb, users = "admin", data = new[] { new { msisdn = m1, action = "ADD" }, new { msisdn = m2, action = "ADD" } } }, "WEB");
            Assert.Equal("0", (string)r["responseCode"]);
            JObject list = call("blacklistGetList", token, new { type = "1", serviceId = svb }, "WEB");
            Assert.Equal("0", (string)list["responseCode"]);
            Assert.Equal(new[] { m1, m2 }, values(list["list"], "msisdn"));
            Assert.Equal(svb, (string)list["list"][0]["serviceId"]);
            Assert.Equal("admin", (string)list["list"][0]["users"]);

            Assert.Equal("0", (string)call("blacklistInsertData", token, new { type = "1", serviceId = svb, users = "admin", data = new[] { new { msisdn = m1, action = "DEL" } } }, "WEB")["responseCode"]);
            Assert.Equal(new[] { m2 }, values(call("blacklistGetList", token, new { type = "1", serviceId = svb }, "WEB")["list"], "msisdn"));
            // an import with no rows writes nothing
            int all = values(call("blacklistGetList", token, new { }, "WEB")["list"], "msisdn").Length;
            Assert.Equal("0", (string)call("blacklistInsertData", token, new { type = "1", serviceId = svb, users = "admin", data = new object[0] }, "WEB")["responseCode"]);
            Assert.Equal(all, values(call("blacklistGetList", token, new { }, "WEB")["list"], "msisdn").Length);
            r = call("blacklistGetList", "made-up", new { type = "1", serviceId = svb }, "WEB");
            Assert.Equal("35", (string)r["responseCode"]);
            Assert.Equal("Token is invalid or expired", (string)r["responseMessage"]);
        }
    }
}
