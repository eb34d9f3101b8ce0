/*
 * Creates an export record for a user, game, name and date range after checking the caller. Three
 * settings are kept in the shared memory cache: the error-lookup URL, its key, and the expected
 * app key. The request is parsed twice, once for a log copy with the secrets removed and once for
 * the values. The checks run in a fixed order, Redis connection, token, then decrypted app key,
 * and each one ends the request with its own code. Only then does export_created run, and the
 * first row of its result decides the response.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using log4net;
using System;
using ApiProcess.Models.bet;
using System.Runtime;
using System.Linq;
using System.Xml.Linq;
using System.Timers;
using ResfullApi.Models;
using ApiProcess.Models;
using CommonObj.common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using CommonObj;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {

        /// <summary>
        /// The reply is always HTTP 200 with a ResCommnon body. Callers must read responseCode to
        /// tell success from failure.
        /// </summary>
        [HttpPost]
        public IActionResult exportCreated([FromBody] dynamic sendData)
        {
            string postValueGetErrMessage = string.Empty;
            string keyValueGetErrMessage = string.Empty;
            string _keyConfig = string.Empty;

            ResCommnon output;
            // TryGetValue<string> leaves the variable null when the key is absent, which sends
            // control into the reload branch.
            memoryCache.TryGetValue<string>("urlPostGetErrCodeMessage", out postValueGetErrMessage);
            if (string.IsNullOrEmpty(postValueGetErrMessage))
            {
                // With these options the entry expires after 2 idle minutes, or 5 minutes after it
                // was stored, whichever comes first. Size matters only when the cache has a
                // SizeLimit.
                MemoryCacheEntryOptions cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5.0),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2.0),
                    Size = new long?(1024L)
                };
                postValueGetErrMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                // Save data in cache.
                memoryCache.Set<string>("urlPostGetErrCodeMessage", postValueGetErrMessage, cacheOptions);
            }

            memoryCache.TryGetValue<string>("keyPostGetErrCodeMessage", out keyValueGetErrMessage);
            if (string.IsNullOrEmpty(keyValueGetErrMessage))
            {
                MemoryCacheEntryOptions cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5.0),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2.0),
                    Size = new long?(1024L)
                };
                keyValueGetErrMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                // Save data in cache.
                memoryCache.Set<string>("keyPostGetErrCodeMessage", keyValueGetErrMessage, cacheOptions);
            }

            memoryCache.TryGetValue<string>("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                MemoryCacheEntryOptions cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5.0),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2.0),
                    Size = new long?(1024L)
                };
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                // Save data in cache.
                memoryCache.Set<string>("_keyConfig", _keyConfig, cacheOptions);
            }

            // This default code is returned only if an exception happens before any branch assigns
            // a code.
            output = new ResCommnon();
            output.responseCode = "-1";
            output.responseMessage = "Err unknow";

            // "key" and "token" are removed from this log copy only. The values are read later
            // from the separate parse on the next statement.
            JObject logData = JObject.Parse(sendData.ToString());
            logData.Remove("key");
            logData.Remove("token");
            logger.Info("Request from UI export_created: " + logData.ToString());

            // This parse is dynamic and untouched, so the key and token removed for logging are
            // still present here.
            dynamic jsonObj = JObject.Parse(sendData.ToString());
            String username = Convert.ToString(jsonObj["usersName"]);
            String gameid = Convert.ToString(jsonObj["gameId"]);
            String name = Convert.ToString(jsonObj["name"]);
            String fromDate = Convert.ToString(jsonObj["fromDate"]);
            String toDate = Convert.ToString(jsonObj["toDate"]);
            String key  = Convert.ToString(jsonObj["key"]);
            String language = Convert.ToString(jsonObj["language"]);
            if (string.IsNullOrEmpty(language))
                language = "0";
            // Each missing field is replaced with "-1", except toDate, which becomes an empty
            // string, and language, which becomes "0".
            if (string.IsNullOrEmpty(username))
                username = "-1";
            if (string.IsNullOrEmpty(gameid))
                gameid = "-1";
            if (string.IsNullOrEmpty(name))
                name = "-1";
            if (string.IsNullOrEmpty(fromDate))
                fromDate = "-1";
            // toDate reaches export_created as "" rather than "-1" when the caller omits it.
            if (string.IsNullOrEmpty(toDate))
                toDate = "";
            if (string.IsNullOrEmpty(key))
                key = "-1";
            


            try
            {

                String token = Convert.ToString(jsonObj["token"]);
                String channel = Convert.ToString(jsonObj["channel"]);
                String RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // A new Redis connection is created per request; its settings are read from
                // configuration each time and are not cached.
                redisConnection redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    output.responseCode = "-2";
                    output.responseMessage = "System Update";
                    return Ok(output);
                }
                // The token check needs the connected Redis client, so it can only run after
                // connet() has succeeded.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    output.responseCode = "35";
                    output.responseMessage = "Check Authen false";
                    return Ok(output);
                }

                // A missing key was set to "-1" above, so Decrypt always receives a non-empty
                // string.
                String keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    output.responseCode = "-3";
                    // The human-readable message for "-3" comes from the error-code service at the
                    // cached URL and key, in the "APP" context.
                    output.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(output.responseCode, "0", postValueGetErrMessage, keyValueGetErrMessage, "APP");
                    logger.Info("Responase to web: " + output.ToString());
                    return Ok(output);
                }

                // The five normalized strings are passed positionally in the order username,
                // gameid, name, fromDate, toDate.
                System.Data.DataSet dsCoinTransferLog = ResfullApi.Models.bet.balanceDataAccess.export_created(username, gameid, name, fromDate, toDate);

                logger.Info("Call database export_created success:");
                // The database reports its own outcome. Row 0's "status" becomes responseCode and
                // "msg" becomes responseMessage.
                if (dsCoinTransferLog != null && dsCoinTransferLog.Tables[0].Rows.Count > 0)
                {
                    output.responseCode = dsCoinTransferLog.Tables[0].Rows[0]["status"].ToString();
                    output.responseMessage = dsCoinTransferLog.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    // Code "1" means the call returned no DataSet or an empty first table, not
                    // that the export failed.
                    output.responseCode = "1";
                    output.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their full stack trace, and the caller receives code
                // "-2".
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                output.responseCode = "-2";
                output.responseMessage = "System upgrade";

                // The final message is the text the error-code service returns for "-2".
                output.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(output.responseCode, "0", postValueGetErrMessage, keyValueGetErrMessage, "APP");
            }

            return Ok(output);
        }
    }
}
