/*
 * Returns the current term of a game. It reads the same three cached settings as actionViaSms.
 * Inside a try, it parses the body, applies defaults, opens a fresh Redis connection, and checks
 * the token and the decrypted key. It then loads the term by service, game and language and fills
 * result.curentTerm from the first row. MaskRequestSecrets, used by both luckyGame actions, hides
 * token and key before logging.
 */
using System;
using System.Linq;
using System.Data;
using Newtonsoft.Json.Linq;
using log4net;
using CommonObj;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        /// <summary>
        /// Always HTTP 200. The codes are "0" with a term, "1" with no row, "35" for a bad token,
        /// "-3" for a bad key, and "-2" for a failure.
        /// </summary>
        [HttpPost]
        public IActionResult getCurentAndPreviousTerm([FromBody] object sendData)
        {
            ApiProcess.Models.bet.objCurentTerm result = new ApiProcess.Models.bet.objCurentTerm();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";

            // Token and key are masked in the log; see MaskRequestSecrets below.
            logger.Info("Request from UI getCurentTerm: " + MaskRequestSecrets(sendData));
            string serviceId = string.Empty;
            string gameId = string.Empty;
            string language = string.Empty;
            string key = string.Empty;
            string channel = string.Empty;
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;

            // Empty counts as a miss; values last at most 5 minutes, or 2 minutes when idle.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                urlPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                keyPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            string token = string.Empty;
            // The parse sits inside the try, so invalid JSON produces a "-2" response here.
            try
            {
                JObject ob = JObject.Parse(sendData.ToString());
                serviceId = Convert.ToString(ob["serviceId"]);
                gameId = Convert.ToString(ob["gameId"]);
                language = Convert.ToString(ob["language"]);
                channel = Convert.ToString(ob["channel"]);
                key = Convert.ToString(ob["key"]);
                // gameId falls back to "1", not "-1". serviceId has no fallback and is passed
                // empty when missing.
                if (string.IsNullOrEmpty(gameId)) gameId = "1";
                if (string.IsNullOrEmpty(key)) key = "-1";
                if (string.IsNullOrEmpty(language)) language = "0";
                if (string.IsNullOrEmpty(channel)) channel = "APP";
                token = Convert.ToString(ob["token"]);

                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // A new connection is built on each request; it is not stored in the cache.
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(RedisIp, RedisPort, RedisPass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    result.responseCode = "-2";
                    result.responseMessage = "System Update";
                    return Ok(result);
                }
                // This overload returns no token object, so the token type is not checked.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = "Check Authen false";
                    return Ok(result);
                }
                // A wrong or undecryptable key gives "-3". A decrypt exception goes to the catch
                // instead.
                if (ResfullApi.Models.CustomEncryption.Decrypt(key) != _keyConfig)
                {
                    result.responseCode = "-3";
                    // Here the message lookup uses the request's language and channel.
                    result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
                    logger.Info("Responase to web: " + result.ToString());
                    return Ok(result);
                }
                DataSet ds_curentTerm = ResfullApi.Models.bet.lotoDataAccess.getCurentTerm(serviceId, gameId, language);
                logger.Info("Call database getCurentTerm success:");
                // Success is set before the rows are checked; an empty first table overwrites it
                // with "1"/"Nodata".
                result.responseCode = "0";
                result.responseMessage = "Success";
                if (ds_curentTerm != null && ds_curentTerm.Tables[0].Rows.Count > 0)
                {
                    ApiProcess.Models.bet.objTerm term = new ApiProcess.Models.bet.objTerm();
                    // Only the first row is read. A NULL column becomes an empty string, because
                    // DBNull.ToString returns "".
                    term.dateStart = ds_curentTerm.Tables[0].Rows[0]["DATE_START"].ToString();
                    term.dateEnd = ds_curentTerm.Tables[0].Rows[0]["DATE_END"].ToString();
                    term.dateRandom = ds_curentTerm.Tables[0].Rows[0]["DATE_RANDOM"].ToString();
                    term.termId = ds_curentTerm.Tables[0].Rows[0]["id"].ToString();
                    term.money = ds_curentTerm.Tables[0].Rows[0]["money"].ToString();
                    result.curentTerm = term;

                }
                else
                {
                    result.responseCode = "1";
                    result.responseMessage = "Nodata";
                }
            }
            catch (Exception err)
            {
                // The fixed "System upgrade" text is replaced by the message fetched for "-2" in
                // the request's language and channel.
                logger.Info("getCurentTerm exception: " + err.ToString());
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
                result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
            }
            return Ok(result);

        }

        /// <summary>
        /// Returns compact JSON with token and key set to "***" when present. For example,
        /// {"token":"t","gameId":"2"} gives {"token":"***","gameId":"2"}. On any exception it
        /// returns a placeholder rather than the raw body.
        /// </summary>
        private static string MaskRequestSecrets(object sendData)
        {
            try
            {
                JObject ob = JObject.Parse(sendData.ToString());
                // Absent keys are not added; only keys already in the body are replaced.
                if (ob["token"] != null) ob["token"] = "***";
                if (ob["key"] != null) ob["key"] = "***";
                return ob.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception)
            {
                return "[unreadable request]";
            }
        }
    }
}
