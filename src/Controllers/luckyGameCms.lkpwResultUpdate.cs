/*
 * Applies an update to an lkpw result record. The POST body supplies usersName, randomId, result,
 * action, note, key, token, channel and language, and the database reply decides the response. It
 * loads the error-message URL, that service's key and the configured key through the memory cache
 * the same way lkpwResultGetHis does. Three gates then run in order: a new Redis connection must
 * open, CommonFunction.checkToken must accept the caller IP, token and channel, and the decrypted
 * key must match the configured key. Only after all three pass does
 * balanceDataAccess.lkpw_result_update run, and the status and msg of its first row become the
 * response. Replies are HTTP 200 ResCommnon objects.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models.bet;
using System.Data;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using CommonObj.common;
using System.Security.AccessControl;
using log4net;
using Microsoft.Extensions.Configuration;
using CommonObj;
using Newtonsoft.Json;
using ResfullApi.Models.bet;
using System.Security.Cryptography;
using ApiProcess.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult lkpwResultUpdate([FromBody] object sendData)
        {
            //Cache-------------------------------
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            // These three settings feed the key check and the -3 and -2 messages. On a miss each
            // one is read from webConfig and cached until 2 minutes without a read or 5 minutes in
            // all, whichever comes first.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // Key not in cache, so get data
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                // Key not in cache, so get data
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                // Key not in cache, so get data
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            ResCommnon resCommom = new ResCommnon();
            resCommom.responseCode = "-1";
            resCommom.responseMessage = "Err unknow";
            // The body reaches the log only after passing through MaskRequestSecrets.
            logger.Info("Request from UI getTotalWinnerByBet: " + MaskRequestSecrets(sendData.ToString()));
            // Parsing happens before the try block, so a body that is not a JSON object leaves the
            // action instead of yielding -2. obsData is dynamic, so its indexers are resolved at
            // run time.
            dynamic obsData = JObject.Parse(sendData.ToString());
            // The usersName field is held in gamename and becomes the second argument of
            // lkpw_result_update.
            string gamename = Convert.ToString(obsData["usersName"]);
            string randomid = Convert.ToString(obsData["randomId"]);
            string result = Convert.ToString(obsData["result"]);
            string action = Convert.ToString(obsData["action"]);
            string note = Convert.ToString(obsData["note"]);
            string key = Convert.ToString(obsData["key"]);
            string channel = Convert.ToString(obsData["channel"]);
            string language = Convert.ToString(obsData["language"]);

            //Validate data
            if (string.IsNullOrEmpty(gamename)) gamename = "-1";
            // As with usersName just above, absent or empty fields are replaced before use: -1 for
            // randomId, result, action and key, an empty string for note, APP for channel and 0
            // for language.
            if (string.IsNullOrEmpty(randomid)) randomid = "-1";
            if (string.IsNullOrEmpty(result)) result = "-1";
            if (string.IsNullOrEmpty(action)) action = "-1";
            if (string.IsNullOrEmpty(note)) note = "";
            if (string.IsNullOrEmpty(key)) key = "-1";
            if (string.IsNullOrEmpty(channel)) channel = "APP";
            if (string.IsNullOrEmpty(language)) language = "0";
            try
            {
                // The token is read inside the try and, unlike the other fields, gets no
                // placeholder, so an absent token reaches checkToken as an empty string.
                string token = Convert.ToString(obsData["token"]);
                // The Redis settings are read on every call, and a new connection is opened per
                // request instead of being taken from the memory cache.
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null, ToString throws here and the catch answers -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
                // A failed connection returns -2 with the fixed text System Update, without the
                // message lookup the other error paths use.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    resCommom.responseCode = "-2";
                    resCommom.responseMessage = "System Update";
                    return Ok(resCommom);
                }
                // The token check runs before the key check, so a request with a bad token gets 35
                // even when its key would also fail.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resCommom.responseCode = "35";
                    resCommom.responseMessage = "Check Authen false";
                    return Ok(resCommom);
                }
                // The decrypted key must equal the configured key exactly, and a mismatch returns
                // -3 before any database write.
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    resCommom.responseCode = "-3";
                    resCommom.responseMessage = Common.GetErrMessageFromErrCode(resCommom.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
                    logger.Info("Responase to web: " + resCommom.ToString());
                    return Ok(resCommom);
                }
                // The arguments go in the order randomid, gamename, result, action, note, which
                // differs from the order the fields were read.
                DataSet dataSet = balanceDataAccess.lkpw_result_update(randomid, gamename, result, action, note);
                logger.Info("Call database lkpwResultUpdate success:");
                if (dataSet != null & dataSet.Tables[0].Rows.Count > 0)
                {
                    // The procedure's status and msg columns pass through unchanged as
                    // responseCode and responseMessage; a first row with status 5 gives
                    // responseCode 5.
                    resCommom.responseCode = dataSet.Tables[0].Rows[0]["status"].ToString();
                    resCommom.responseMessage = dataSet.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    // An empty first table yields code 1 with the fixed text Nodata.
                    resCommom.responseCode = "1";
                    resCommom.responseMessage = "Nodata";
                }
            }
            catch (Exception e)
            {
                // Redis, token, decryption and database failures inside the try all end here. Each
                // is logged and reported as -2 with the message looked up for that code.
                logger.Info("getResultOfTerm exception: " + e.ToString());
               
                resCommom.responseCode = "-2";
                resCommom.responseMessage = "System upgrade";
                resCommom.responseMessage = Common.GetErrMessageFromErrCode(resCommom.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
            }
            return Ok(resCommom);
        }
    }
}
