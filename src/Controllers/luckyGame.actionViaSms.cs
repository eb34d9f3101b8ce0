/*
 * Handles an SMS-style action request. Three settings (the error-message service URL and key, and
 * the expected request key) are read through the memory cache. Body fields are read and given
 * defaults. A new Redis connection is opened to check the token. The request key is then decrypted
 * and compared with the configured key before lotoDataAccess.searchBySms runs. The first result
 * row supplies status and msg, and no rows gives "1"/"Nodata". Unlike the balance actions, this
 * action does not cache its Redis connection.
 */
using System;
using System.Data;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        /// <summary>
        /// Always answers HTTP 200, with the outcome in responseCode: "-2", "35", "-3", "1", or the
        /// database status.
        /// </summary>
        [HttpPost]
        public IActionResult actionViaSms([FromBody] object sendData)
        {
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;

            // An empty value counts as a miss, so an empty setting is re-read on every request.
            // Cached values last at most 5 minutes, or 2 minutes when idle.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                var cacheEntryOption = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };

                urlPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOption);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOption = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };

                keyPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOption);
            }

            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOption = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };

                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOption);
            }

            ApiProcess.Models.bet.ResCommnon o = new Models.bet.ResCommnon();
            o.responseCode = "-1";
            o.responseMessage = "Err unknow";

            // Token and key are masked in the log; see MaskRequestSecrets.
            logger.Info("Request from UI export_created: " + MaskRequestSecrets(sendData));
            // This parse and the field reads are outside the try below, so a parse error leaves
            // the action as an exception rather than a "-2" response.
            JObject jo = JObject.Parse(sendData.ToString());

            string serviceId = Convert.ToString(jo["serviceId"]);
            string gameId = Convert.ToString(jo["gameId"]);
            string users = Convert.ToString(jo["users"]);
            string type = Convert.ToString(jo["type"]);
            string param = Convert.ToString(jo["param"]);
            string language = Convert.ToString(jo["language"]);
            string channel = Convert.ToString(jo["channel"]);
            string key = Convert.ToString(jo["key"]);

            // Fallbacks: language "0" and channel "APP"; every other field falls back to "-1".
            if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(users)) users = "-1";
            if (string.IsNullOrEmpty(type)) type = "-1";
            if (string.IsNullOrEmpty(param)) param = "-1";
            if (string.IsNullOrEmpty(language)) language = "0";
            if (string.IsNullOrEmpty(channel)) channel = "APP";
            if (string.IsNullOrEmpty(key)) key = "-1";

            // The token is read from a second parse of the same body.
            JObject app = JObject.Parse(sendData.ToString());
            string token = Convert.ToString(app["token"]);

            string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
            string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
            string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
            string clientIp = this.HttpContext.Connection.RemoteIpAddress.ToString();

            // A new connection is built and connected on each request; it is not stored in the
            // cache.
            CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
            if (!redis.connet())
            {
                logger.Info("Connect to redis false");
                o.responseCode = "-2";
                o.responseMessage = "System Update";
                return Ok(o);
            }
            else
            {
                // This overload returns no token object, so the token type is not checked here.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    // The message is fixed text here, not looked up.
                    o.responseCode = "35"; //ERR_NOT_AUTHEN;
                    o.responseMessage = "Check Authen false";
                    return Ok(o);
                }
                try
                {

                    // The key must decrypt to the configured key. A mismatch returns "-3", with
                    // its message fetched using language "0" and channel "APP" rather than the
                    // request's values. A decrypt error is caught below.
                    string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                    if (keyDecrypted != _keyConfig)
                    {
                        o.responseCode = "-3"; //ERR_INVALID_KEY
                        o.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(o.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                        logger.Info("Responase to web: " + o.ToString());
                        return Ok(o);
                    }
                    // The parameters are passed after the defaults above have been applied.
                    DataSet ds = ResfullApi.Models.bet.lotoDataAccess.searchBySms(serviceId, gameId, users, type, param, language, channel);
                    logger.Info("Call database export_created success:");
                    // An empty first table gives "1"/"Nodata" instead of leaving the "-1" default.
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {

                        o.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                        o.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                    }
                    else
                    {
                        o.responseCode = "1";
                        o.responseMessage = "Nodata";
                    }

                }
                catch (Exception ex)
                {
                    // The fixed "System upgrade" text is replaced by the message fetched for code
                    // "-2".
                    logger.Info("getResultOfTerm exception: " + ex.ToString());
                    o.responseCode = "-2";
                    o.responseMessage = "System upgrade";
                    o.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(o.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                }
                // Reached after a database result or an exception; the earlier checks return on
                // their own.
                return Ok(o);
            }
        }
    }
}
