/*
 * Updates one configuration parameter row from the CMS. The request's id, values, note and
 * display0 to display5 fields are read, the caller is authenticated through a Redis-backed token
 * and an encrypted shared key, and all nine values go to balanceDataAccess.param_update. The
 * error-message service URL, its post key and the expected key are cached in memoryCache under the
 * same names the other luckyGameCms actions use. The nine fields are validated only after
 * authentication, so an unauthenticated caller gets 35 or -3 before any 4. Each return wraps r in
 * 200 OK: 0 means the update returned rows, 1 means it returned none, and -2 covers Redis failure
 * and exceptions.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using ApiProcess.Models;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsParamUpdate([FromBody] dynamic sendData)
        {
            string _urlPostGetErrCodeMessage = string.Empty;
            string _keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;

            // The == false test and the IsNullOrEmpty test together reload the setting when the
            // entry is missing or holds an empty string. The entry then lives at most 5 minutes,
            // or 2 minutes without reads.
            if (memoryCache.TryGetValue("urlPostGetErrCodeMessage", out _urlPostGetErrCodeMessage) == false
                || string.IsNullOrEmpty(_urlPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                _urlPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", _urlPostGetErrCodeMessage, cacheEntryOptions);
            }

            if (memoryCache.TryGetValue("keyPostGetErrCodeMessage", out _keyPostGetErrCodeMessage) == false
                || string.IsNullOrEmpty(_keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                _keyPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", _keyPostGetErrCodeMessage, cacheEntryOptions);
            }

            // Cached under "_keyConfig", this is the value the decrypted request key must match
            // exactly.
            if (memoryCache.TryGetValue("_keyConfig", out _keyConfig) == false
                   || string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // Starts as -1 with "Err unknow"; each exit path below sets its own code and message.
            ApiProcess.Models.bet.ResCommnon r = new ApiProcess.Models.bet.ResCommnon();

            r.responseCode = "-1";
            r.responseMessage = "Err unknow";

            // Only the token value is masked before logging, by text substitution on the raw body:
            // "token" : "abc" becomes "token":"***". A token that is not a quoted string does not
            // match the pattern and is logged as is.
            string requestLog = Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\"");
            logger.Info("Request from UI cmsParamUpdate: " + requestLog);

            // Parsed outside the try, so a malformed body throws out of the action instead of
            // yielding -2.
            var request = JObject.Parse(sendData.ToString());

            // Request fields map by position: id, values, note and display0 to display5 are the
            // nine arguments later passed to param_update, in this order.
            string betLimitLower = Convert.ToString(request["id"]);
            string betLimitMedium = Convert.ToString(request["values"]);
            string luckyNumberBet = Convert.ToString(request["note"]);
            string luckyNumberResult = Convert.ToString(request["display0"]);
            string SpecialNumber1 = Convert.ToString(request["display1"]);
            string SpecialNumber2 = Convert.ToString(request["display2"]);
            string SpecialNumber3 = Convert.ToString(request["display3"]);
            string SpecialNumber4 = Convert.ToString(request["display4"]);
            string SpecialNumber5 = Convert.ToString(request["display5"]);
            string key = Convert.ToString(request["key"]);

            // Empty or missing fields become "-1", which the check after authentication treats as
            // missing.
            if (string.IsNullOrEmpty(betLimitLower)) betLimitLower = "-1";
            if (string.IsNullOrEmpty(betLimitMedium)) betLimitMedium = "-1";
            if (string.IsNullOrEmpty(luckyNumberBet)) luckyNumberBet = "-1";
            if (string.IsNullOrEmpty(luckyNumberResult)) luckyNumberResult = "-1";
            if (string.IsNullOrEmpty(SpecialNumber1)) SpecialNumber1 = "-1";
            if (string.IsNullOrEmpty(SpecialNumber2)) SpecialNumber2 = "-1";
            if (string.IsNullOrEmpty(SpecialNumber3)) SpecialNumber3 = "-1";
            if (string.IsNullOrEmpty(SpecialNumber4)) SpecialNumber4 = "-1";
            if (string.IsNullOrEmpty(SpecialNumber5)) SpecialNumber5 = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";

            string language = Convert.ToString(request["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";
            try
            {
                string token = Convert.ToString(request["token"]);
                string channel = Convert.ToString(request["channel"]);

                // Redis settings are read on every request, not taken from the cache.
                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    r.responseCode = "-2";
                    r.responseMessage = "System Update";
                    return Ok(r);
                }

                // checkToken runs only after connect succeeds, because it is given the connected
                // redis client.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    r.responseCode = "35";
                    r.responseMessage = "Check Authen false";
                    return Ok(r);
                }

                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);

                if (keyDecrypted != _keyConfig)
                {

                    r.responseCode = "-3";
                    r.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(r.responseCode, "0", _urlPostGetErrCodeMessage, _keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + r.ToString());
                    return Ok(r);
                }

                // Any field still at "-1" rejects the whole update with code 4; for example, a
                // body with "display3":"" fails here. A field sent literally as "-1" is rejected
                // the same way.
                if (betLimitLower == "-1" || betLimitMedium == "-1" || luckyNumberBet == "-1" || luckyNumberResult == "-1"
                    || SpecialNumber1 == "-1" || SpecialNumber2 == "-1" || SpecialNumber3 == "-1" || SpecialNumber4 == "-1"
                     || SpecialNumber5 == "-1")
                {
                    r.responseCode = "4";
                    r.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(r.responseCode, "0", _urlPostGetErrCodeMessage, _keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + r.ToString());
                    return Ok(r);
                }

                // The nine values go to the database in the order they were read above; the
                // returned DataSet decides the response.
                DataSet LS_KHAI_THAC = ResfullApi.Models.bet.balanceDataAccess.param_update(betLimitLower, betLimitMedium, luckyNumberBet,
                    luckyNumberResult, SpecialNumber1, SpecialNumber2, SpecialNumber3, SpecialNumber4, SpecialNumber5);
                logger.Info("Call database param_get_list success:");
                // Rows in the first table mean success; an empty table gives 1 with "Nodata".
                if (LS_KHAI_THAC != null & LS_KHAI_THAC.Tables[0].Rows.Count > 0)
                {
                    r.responseCode = "0";
                    r.responseMessage = "Success";
                }
                else
                {
                    r.responseCode = "1";
                    r.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Redis, the token check, decryption or the database are logged
                // with their stack trace and answered as -2. The message fetched from the
                // error-message service replaces the literal.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                r.responseCode = "-2";
                r.responseMessage = "System upgrade";
                r.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(r.responseCode, "0", _urlPostGetErrCodeMessage, _keyPostGetErrCodeMessage, "APP");
            }
            return Ok(r);
        }
    }
}
