/*
 * Serves a POST request that returns prize totals for a bet, guarded by three checks in order: a
 * Redis connection, a token, and a key field whose decrypted value must equal the configured "key"
 * setting. Three settings are kept in the memory cache for at most five minutes: the error-message
 * URL, its key, and the expected key. GetErrMessageFromErrCode uses the first two to turn codes
 * into messages. Rows from lotoDataAccess.getTotalWinnerByBet become prizeOfTerm entries. An empty
 * result gives code 1, a key mismatch -3, a rejected token 35 and a failure -2, all with HTTP 200.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonObj.common;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        [HttpPost]
        public IActionResult getTotalWinnerByBet([FromBody] Object sendData)
        {
            // gameCodex receives the urlPostGetErrCodeMessage setting and errMessageFromDb the
            // keyPostGetErrCodeMessage setting; both are later passed to GetErrMessageFromErrCode.
            string gameCodex = "";
            string errMessageFromDb = "";
            string _keyConfig = "";
            // Each setting is read from the cache first and reloaded from webConfig when missing
            // or empty. It is then cached with a 2-minute sliding and 5-minute absolute expiry, so
            // it is read again at least every five minutes.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out gameCodex);
            if (String.IsNullOrEmpty(gameCodex))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                 .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                 .SetPriority(CacheItemPriority.High)
                 .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                 .SetSize(1024);
                gameCodex = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", gameCodex, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out errMessageFromDb);
            if (String.IsNullOrEmpty(errMessageFromDb))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                 .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                 .SetPriority(CacheItemPriority.High)
                 .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                 .SetSize(1024);
                errMessageFromDb = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", errMessageFromDb, cacheEntryOptions);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (String.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                 .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                 .SetPriority(CacheItemPriority.High)
                 .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                 .SetSize(1024);
                // _keyConfig is the value the decrypted request key must equal.
                _keyConfig =Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            ApiProcess.Models.bet.prizeOfTermList result = new ApiProcess.Models.bet.prizeOfTermList();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";
            JObject joLogin = JObject.Parse(sendData.ToString());
            // The log copy drops both token and key, while joLogin keeps them for the checks
            // below.
            JObject joLog = (JObject)joLogin.DeepClone();
            joLog.Remove("token");
            joLog.Remove("key");
            logger.Info("Request from UI getTotalWinnerByBet: " + joLog.ToString());
            String serviceId = Convert.ToString(joLogin["serviceId"]);
            String gameId = Convert.ToString(joLogin["gameId"]);
            String betId = Convert.ToString(joLogin["betId"]);
            String users = Convert.ToString(joLogin["users"]);
            String ticket = Convert.ToString(joLogin["ticket"]);
            String key = Convert.ToString(joLogin["key"]);
            String channel = Convert.ToString(joLogin["channel"]);
            String language = Convert.ToString(joLogin["language"]);

            // language defaults to "0" here and channel to APP, and absent filters become "-1".
            if (String.IsNullOrEmpty(language)) language = "0";
            if (String.IsNullOrEmpty(betId)) betId = "-1";
            if (String.IsNullOrEmpty(gameId)) gameId = "-1";
            if (String.IsNullOrEmpty(users)) users = "-1";
            if (String.IsNullOrEmpty(ticket)) ticket = "-1";
            if (String.IsNullOrEmpty(key)) key = "-1";
            if (String.IsNullOrEmpty(channel)) channel = "APP";
            String token = Convert.ToString(joLogin["token"]);
            String clientIp = "";
            String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
            String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
            String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
            clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
            // A fresh connection is opened on each call and is not cached.
            redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
            if (!redis.connet())
            {
                logger.Info("Connect to redis false");
                result.responseCode = "-2";
                result.responseMessage = "System Update";
                return Ok(result);
            }

            ///// Check authen
            if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
            {
                // This checkToken overload takes no tokenObj, so only pass or fail matters. The
                // failure message is a fixed string rather than a Redis lookup.
                logger.Info("Authen token false");
                result.responseCode = "35";
                result.responseMessage = "Check Authen false";
                return Ok(result);
            }

            try
            {
                // Decrypt runs inside the try, so an exception from it is reported as -2 like a
                // database failure.
                String keyDecrypted = CustomEncryption.Decrypt(key);
                // A decrypted value that differs from _keyConfig returns -3 with a message built
                // from the cached URL and key settings, and the database is not called.
                if (keyDecrypted != _keyConfig)
                {
                    result.responseCode = "-3";
                    result.responseMessage = Common.GetErrMessageFromErrCode(result.responseCode, language, gameCodex, errMessageFromDb, channel);
                    logger.Info("Responase to web: " + result.ToString());
                    return Ok(result);
                }
                DataSet dsResult = ResfullApi.Models.bet.lotoDataAccess.getTotalWinnerByBet(serviceId, gameId, betId, users, ticket, channel, language);

                logger.Info("Call database getRerultOfTerm success:");
                // Tables.Count is checked as well as the row count. An empty or missing table
                // gives code 1 "Nodata" instead of success.
                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {

                    result.responseCode = "0";
                    result.responseMessage = "Success";
                    result.listPrize = new ApiProcess.Models.bet.prizeOfTerm[dsResult.Tables[0].Rows.Count];
                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.bet.prizeOfTerm prizeOfTerm = new ApiProcess.Models.bet.prizeOfTerm();
                        // Columns map as result to result, name to prizeName, DISPLAY to
                        // prizeDisplay, svalues to prizeMoney and total to prizeTotal, with DBNull
                        // becoming an empty string.
                        prizeOfTerm.result = dsResult.Tables[0].Rows[i]["result"].ToString();
                        prizeOfTerm.prizeName = dsResult.Tables[0].Rows[i]["name"].ToString();
                        prizeOfTerm.prizeDisplay = dsResult.Tables[0].Rows[i]["DISPLAY"].ToString();
                        prizeOfTerm.prizeMoney = dsResult.Tables[0].Rows[i]["svalues"].ToString();
                        prizeOfTerm.prizeTotal = dsResult.Tables[0].Rows[i]["total"].ToString();
                        result.listPrize[i] = prizeOfTerm;
                    }
                }
                else
                {
                    result.responseCode = "1";
                    result.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                result.responseCode = "-2";
                // The fixed text is overwritten at once by the message looked up for code -2.
                result.responseMessage = "System upgrade";
                result.responseMessage = Common.GetErrMessageFromErrCode(result.responseCode, language, gameCodex, errMessageFromDb, channel);
            }
            return Ok(result);
        }
    }
}
