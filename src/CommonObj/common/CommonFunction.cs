/*
 * Static helpers shared by the controllers: a Redis-held token store, read-through caches for
 * error messages, terms, parameters and blacklist entries, ticket validation, and calls to a
 * charging gateway over a socket. Tokens and all cache entries live in the Redis database
 * DB_INDEX_TOKEN, told apart by key prefixes such as ERRCODE_, TERM_, PARAM_ and BLACK_. Each
 * cache reader tries Redis first, falls back to a database call on a miss, and writes the result
 * back with its own lifetime. A token has to be created by createToken before checkToken can
 * accept it, and every accepted check extends it.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using log4net;
using Newtonsoft.Json;
using CommonObj.model;
using ResfullApi.Models;
using ApiProcess.Models.balance;
using CommonObj.lotoModel;

namespace CommonObj.common
{
    public static class CommonFunction
    {
        public static string getGuiId()
        {
            // Format "N" gives 32 hex digits with no hyphens; used for token ids and transaction
            // ids.
            return Guid.NewGuid().ToString("N");
        }

        public static tokenObj createToken(redisConnection redis, string users, string pass, string channel, string type, string msisdn, string role)
        {
            tokenObj obj = new tokenObj();
            obj.token = getGuiId();
            obj.users = users;
            obj.msisdn = msisdn;
            obj.role = role;
            obj.channel = channel;
            obj.type = type;
            obj.createDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            // The token's JSON is stored under the token id itself and lasts TOKEN_TIMEOUT_DEFAULT
            // seconds unless checkToken renews it.
            redis.setByKey(redis.DB_INDEX_TOKEN, obj.token, obj.ToString(), new TimeSpan(0, 0, redis.TOKEN_TIMEOUT_DEFAULT));
            return obj;
        }

        public static bool checkToken(string ip, string token, string channel, redisConnection redis, ILog logger)
        {
            // Overload for callers that only need a yes or no; the found token is discarded.
            tokenObj obj = null;
            return checkToken(ip, token, channel, redis, logger, ref obj);
        }

        // A token is good while Redis holds it for the channel it was made on; each good check renews its time.
        public static bool checkToken(string ip, string token, string channel, redisConnection redis, ILog logger, ref tokenObj obj)
        {
            // Empty and "-1" are refused before Redis is asked; the controllers turn a missing
            // token into "".
            if (string.IsNullOrEmpty(token) || token == "-1")
                return false;
            string data = redis.getByKey(redis.DB_INDEX_TOKEN, token);
            // A missing or expired key reads as empty, so expiry is how a token stops working.
            if (string.IsNullOrEmpty(data))
            {
                logger.Info("checkToken from " + ip + ": token not found");
                return false;
            }
            tokenObj found = JsonConvert.DeserializeObject<tokenObj>(data);
            // A token made on one channel is refused on any other, even while it is still stored.
            if (found.channel != channel)
            {
                logger.Info("checkToken from " + ip + ": channel " + channel + " is not the token's channel");
                return false;
            }
            // Writes the same JSON back with a fresh lifetime, so a token used at least once every
            // TOKEN_TIMEOUT_DEFAULT seconds stays valid.
            redis.setByKey(redis.DB_INDEX_TOKEN, token, data, new TimeSpan(0, 0, redis.TOKEN_TIMEOUT_DEFAULT));
            // obj is set only on success; on every refusal it keeps what the caller passed in.
            obj = found;
            return true;
        }

        // A request body as it may be logged: its token and OTP masked.
        public static string maskSecrets(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            // Replaces the quoted value of any "token" or "otp" property, in any letter case and
            // with spaces allowed around the colon: {"Token" : "abc"} becomes {"Token" : "***"}.
            // Values that are not quoted strings are left unchanged.
            return Regex.Replace(text, "(\"(token|otp)\"\\s*:\\s*\")[^\"]*(\")", "$1***$3", RegexOptions.IgnoreCase);
        }

        // Error-code messages are read through: Redis first, else the database, then kept in Redis.
        public static string getErrCodeObjFromRedis(redisConnection redis, string channel, string code, string language)
        {
            // Only "1" is kept; every other language, null included, maps to "0", so each code has
            // at most two cached messages per channel.
            if (language != "1")
                language = "0";
            string key = "ERRCODE_" + channel + "_" + code + "_" + language;
            string message = redis.getByKey(redis.DB_INDEX_TOKEN, key);
            // A cached empty string is returned as found; only a missing key goes to the database.
            if (message != null)
                return message;
            DataSet ds = DataAccess.ERR_CODE_GET(code, "-1", channel, language);
            // When the database has no row, "" is returned and nothing is cached, so the next call
            // queries again.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return "";
            message = ds.Tables[0].Rows[0]["message"].ToString();
            // Cached for TOKEN_TIMEOUT_DEFAULT seconds, the same lifetime as tokens.
            redis.setByKey(redis.DB_INDEX_TOKEN, key, message, new TimeSpan(0, 0, redis.TOKEN_TIMEOUT_DEFAULT));
            return message;
        }

        // The open term of a game, read through from LOTO_REPORT_PKG.getCurentTerm; an empty term when there is none.
        public static termObj getTermObjObjFromRedis(redisConnection redis, string gameId)
        {
            string key = "TERM_" + gameId;
            string data = redis.getByKey(redis.DB_INDEX_TOKEN, key);
            // An empty cached value counts as a miss.
            if (!string.IsNullOrEmpty(data))
                return JsonConvert.DeserializeObject<termObj>(data);
            DataSet ds = ResfullApi.Models.bet.lotoDataAccess.getCurentTerm("-1", gameId, "0");
            // With no term, an empty termObj with null fields is returned and nothing is cached.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return new termObj();
            DataRow row = ds.Tables[0].Rows[0];
            termObj term = new termObj();
            term.id = row["id"].ToString();
            term.gameId = gameId;
            term.startDate = row["DATE_START"].ToString();
            term.endDate = row["DATE_END"].ToString();
            term.randomDate = row["DATE_RANDOM"].ToString();
            term.status = row["STATUS"].ToString();
            // Kept ten seconds in Redis, so a changed term shows up within about ten seconds.
            redis.setByKey(redis.DB_INDEX_TOKEN, key, JsonConvert.SerializeObject(term), new TimeSpan(0, 0, 10));
            return term;
        }

        // A system parameter, read through from LOTO_REPORT_PKG.getParams; never null.
        public static paramObj getParamObjFromRedis(redisConnection redis, string code, string codeGroup, string channel)
        {
            // The key order is channel, group, code.
            string key = "PARAM_" + channel + "_" + codeGroup + "_" + code;
            string data = redis.getByKey(redis.DB_INDEX_TOKEN, key);
            if (!string.IsNullOrEmpty(data))
                return JsonConvert.DeserializeObject<paramObj>(data);
            paramObj param = new paramObj();
            param.code = code;
            param.codeGroup = codeGroup;
            param.channel = channel;
            DataSet ds = ResfullApi.Models.bet.lotoDataAccess.getParams("-1", "-1", "0", codeGroup, code);
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return param;
            param.id = ds.Tables[0].Rows[0]["id"].ToString();
            param.values = ds.Tables[0].Rows[0]["SVALUES"].ToString();
            redis.setByKey(redis.DB_INDEX_TOKEN, key, JsonConvert.SerializeObject(param), new TimeSpan(0, 0, 10));
            return param;
        }

        // The blacklist entry of a number, read through from BALANCE_PKG.BLACK_GET; null when the number is not on it.
        public static blacklistObj getBlackListFromRedis(redisConnection redis, string type, string serviceId, string msisdn)
        {
            string key = "BLACK_" + type + "_" + serviceId + "_" + msisdn;
            string data = redis.getByKey(redis.DB_INDEX_TOKEN, key);
            // null means not looked up recently; "" means looked up and not listed.
            if (data == null)
            {
                data = "";
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.blackGettList(msisdn, type, serviceId, "-1");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                    data = JsonConvert.SerializeObject(new blacklistObj { id = ds.Tables[0].Rows[0]["ID"].ToString(), msisdn = msisdn, type = type, serviceId = serviceId });
                // Both a hit and a miss are cached for ten seconds, so an unlisted number reaches
                // the database about once per ten seconds at most, and a new listing can take that
                // long to show.
                redis.setByKey(redis.DB_INDEX_TOKEN, key, data, new TimeSpan(0, 0, 10));
            }
            return data == "" ? null : JsonConvert.DeserializeObject<blacklistObj>(data);
        }

        // Every ticket needs a number code and a positive amount; totalMoney is their sum.
        public static bool checkTicket(buyTicketObj obj, out long totalMoney)
        {
            // totalMoney is 0 when false is returned early; if a later ticket fails, it holds the
            // sum of the tickets before it.
            totalMoney = 0;
            if (obj == null || obj.ticket == null || obj.ticket.Length == 0)
                return false;
            foreach (var t in obj.ticket)
            {
                long money;
                // Codes must be non-empty and all digits, and money a positive whole number: two
                // tickets with "1000" and "500" give 1500, while a money of "0" or "1.5" fails the
                // whole request.
                if (string.IsNullOrEmpty(t.code) || !t.code.All(char.IsDigit) || !long.TryParse(t.money, out money) || money <= 0)
                    return false;
                totalMoney += money;
            }
            return true;
        }

        // A Thai lottery ticket is a six-digit number, each at most once in a request.
        public static bool checkTicket_THAILAN(buyTicketObj obj, ref long value)
        {
            if (obj == null || obj.ticket == null || obj.ticket.Length == 0)
                return false;
            // Exactly six characters, all digits: "012345" passes, while "12345" and "12a456"
            // fail.
            if (obj.ticket.Any(t => t.code == null || t.code.Length != 6 || !t.code.All(char.IsDigit)))
                return false;
            // Duplicates are found by comparing the distinct count with the length: "111111" sent
            // twice gives 1 against 2 and is refused.
            if (obj.ticket.Select(t => t.code).Distinct().Count() != obj.ticket.Length)
                return false;
            // value becomes the ticket count; it is left unchanged when false is returned.
            value = obj.ticket.Length;
            return true;
        }

        // One request line to the charging gateway at ip:port; its JSON reply, or null when it can't be had.
        private static mpsResponse callGateway(string line, string ip, string port, ILog logger)
        {
            try
            {
                // 12000 is passed as the socket call's timeout argument.
                string reply = Common.SocketUnSyn(line, ip, Convert.ToInt32(port), 12000);
                logger.Info("gateway " + line + " -> " + reply);
                return JsonConvert.DeserializeObject<mpsResponse>(reply);
            }
            catch (Exception e)
            {
                logger.Info("gateway " + line + " failed: " + e.Message);
                return null;
            }
        }

        public static string chargeMPS_THAILAN(redisConnection redis, string transId, string msisdn, string amount, string mpsIp, string mpsPort, ILog logger)
        {
            // Only the msisdn is URL-escaped, with null becoming empty; transId and amount go into
            // the line as given.
            mpsResponse resp = callGateway("cmd=CHARGE&requestId=" + transId + "&msisdn=" + Uri.EscapeDataString(msisdn ?? string.Empty) + "&amount=" + amount, mpsIp, mpsPort, logger);
            // "-1" when the gateway gave no usable reply; otherwise its responseCode is returned
            // unchanged.
            return resp == null ? "-1" : resp.responseCode;
        }

        public static string chargeGW(redisConnection redis, string transId, string msisdn, string amount, ILog logger)
        {
            // The gateway address is read from the webConfig settings MPS_IP and MPS_PORT on every
            // call.
            return chargeMPS_THAILAN(redis, transId, msisdn, amount, Common.GetValuesAppSetting("webConfig", "MPS_IP"), Common.GetValuesAppSetting("webConfig", "MPS_PORT"), logger);
        }

        // The subscriber's customer type (post-paid types are listed in THUEBAO_TRASAU); "unknow" when it can't be had.
        public static string chargeGWGetPackage(redisConnection redis, string guid, string msisdn, ILog logger)
        {
            mpsResponse resp = callGateway("cmd=GET_PACKAGE&requestId=" + guid + "&msisdn=" + Uri.EscapeDataString(msisdn ?? string.Empty), Common.GetValuesAppSetting("webConfig", "MPS_IP"), Common.GetValuesAppSetting("webConfig", "MPS_PORT"), logger);
            // Only a reply with responseCode "0" yields its message; no reply or any other code
            // gives "unknow".
            return resp == null || resp.responseCode != "0" ? "unknow" : resp.message;
        }

        // "-1" error, "2" no wallet, "3" wallet not active, anything else: the wallet can be used.
        public static string checkExistsWallet(redisConnection redis, string guid, string msisdn, ILog logger)
        {
            mpsResponse resp = callGateway("cmd=CHECK_WALLET&requestId=" + guid + "&msisdn=" + Uri.EscapeDataString(msisdn ?? string.Empty), Common.GetValuesAppSetting("webConfig", "MPS_IP"), Common.GetValuesAppSetting("webConfig", "MPS_PORT"), logger);
            // No usable reply gives "-1"; otherwise the gateway's code is passed back as it is.
            return resp == null ? "-1" : resp.responseCode;
        }
    }
}
