/*
 * Serves a POST request that authorizes the caller and then calls
 * lotoDataAccess.getRerultTopSendSms with a fixed type plus the game, msisdn, row count and
 * channel from the body. The body only reports whether the call completed: 0 with a Redis-resolved
 * message on success, -2 on a Redis or database failure, 35 on a rejected token. The Redis
 * connection is shared through the memory cache under "redis", the same way getTicketByUser does
 * it.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using ApiProcess.Models.bet;
using CommonObj.common;
using log4net;
using System;
using System.Linq;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using Newtonsoft.Json.Linq;
using CommonObj.model;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        [HttpPost]
        public IActionResult getTopResultOfTermSendSms([FromBody] dynamic sendData)
        {
            ResCommnon responeMeg = new ResCommnon();
            responeMeg.responseCode = "-1";
            responeMeg.responseMessage = "Err unknow";
            // Parsing is outside the try block, so a body that is not a JSON object throws out of
            // the action.
            JObject js = JObject.Parse(sendData.ToString());
            // The log copy is a deep clone, so masking its token leaves js, from which the real
            // token is read, unchanged.
            JObject logData = (JObject)js.DeepClone();
            if (logData["token"] != null) logData["token"] = "***";
            logger.Info("Request from UI getTopResultOfTermSendSms: " + logData.ToString());
            // type is fixed to "1" and is passed first to the data layer.
            string type = "1";
            string msisdn = Convert.ToString(js["msisdn"]);
            string gameId = Convert.ToString(js["gameId"]);
            string totalRows = Convert.ToString(js["totalRows"]);
            string channel = Convert.ToString(js["channel"]);
            string language = Convert.ToString(js["language"]);
            if (string.IsNullOrEmpty(language)) language = "1";
            // totalRows defaults to "1". channel has no default and reaches the token check as
            // read, as an empty string when absent.
            if (string.IsNullOrEmpty(totalRows)) totalRows = "1";
            string token = Convert.ToString(js["token"]);
            string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
            string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
            string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
            string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
            CommonObj.common.redisConnection redis;
            // When the entry is missing or expired, a new connection is cached with a 2-minute
            // sliding and 12-month absolute expiry. Its first connect result is left to the
            // isConnet check below.
            if (!memoryCache.TryGetValue("redis", out redis))
            {
                // Key not in cache, so get data.
                var redisCacheOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                redis.connet();
                // Save data in cache.
                memoryCache.Set("redis", redis, redisCacheOptions);
            }
            // One reconnect attempt is made for a dropped or never-connected instance; failure
            // returns -2, and success refreshes the cache entry.
            if (!redis.isConnet())
            {
                if (redis.connet() == false)
                {
                    logger.Info("Connect to redis false");
                    responeMeg.responseCode = "-2";
                    responeMeg.responseMessage = "System Update";
                    logger.Info("confirmTicket response : " + responeMeg.ToString());
                    return Ok(responeMeg);
                }
                else {
                    var redisCacheOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    // Save data in cache.
                    memoryCache.Set("redis", redis, redisCacheOptions);
                }
            }

            tokenObj tokenObj = null;
            // Only the pass or fail result of checkToken decides whether the data call is made.
            if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
            {
                logger.Info("Authen token false");
                responeMeg.responseCode = "35";
                responeMeg.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responeMeg.responseCode, language);
                logger.Info("confirmTicket response : " + responeMeg.ToString());
                return Ok(responeMeg);
            }
            try
            {
                // Success is reported once this call returns without an exception.
                DataSet dt = ResfullApi.Models.bet.lotoDataAccess.getRerultTopSendSms(type, gameId, msisdn, totalRows, channel);
                logger.Info("Call database getRerultTopSendSms success:");
                responeMeg.responseCode = "0";
                responeMeg.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responeMeg.responseCode, language);
            }
            catch (Exception ex)
            {
                // An exception from the data call or the message lookup returns -2 with the fixed
                // text "System Update".
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                responeMeg.responseCode = "-2";
                responeMeg.responseMessage = "System Update";
                logger.Info("confirmTicket response : " + responeMeg.ToString());
                return Ok(responeMeg);
            }

            return Ok(responeMeg);
        }
    }
}
