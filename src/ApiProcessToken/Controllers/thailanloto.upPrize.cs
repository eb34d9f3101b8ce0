/*
 * Handles a POST that passes randomId and type from the JSON body to the THAILAN_UP_PRIZE data
 * call. Before that it gets the shared Redis connection from the memory cache, creating or
 * reconnecting it as needed. The caller's token must also be valid for the given channel. The
 * reply carries code 0 with the message from the database's first row, or -2 when Redis can't be
 * reached, 35 for a refused token, and the initial -1 when an exception is caught.
 */
using System;
using System.Data;
using CommonObj;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using log4net;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        /**
         * upPrize
         **/
        [HttpPost]
        public IActionResult upPrize([FromBody] object sendData)
        {
            // Code -1 remains the reply when a step throws before the success fields are set,
            // since the catch only logs.
            CommonObj.model.Response res = new CommonObj.model.Response();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";

            logger.Info("Request from UI upPrize: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string requestId = string.Empty;
            string token = string.Empty;
            string randomId = string.Empty;
            string msisdn = string.Empty;
            string channel = string.Empty;
            string type = string.Empty;
            string clientIp = string.Empty;
            try
            {
                var joResponse = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());

                requestId = Convert.ToString(joResponse["requestId"]);
                token = Convert.ToString(joResponse["token"]);
                channel = Convert.ToString(joResponse["channel"]);
                msisdn = Convert.ToString(joResponse["msisdn"]);
                string language = Convert.ToString(joResponse["language"]);
                randomId = Convert.ToString(joResponse["randomId"]);
       
                type = Convert.ToString(joResponse["type"]);
                // A missing or empty randomId or type becomes "-1", so the data call gets a value
                // for both.
                if (String.IsNullOrEmpty(randomId)) randomId = "-1";
                if (String.IsNullOrEmpty(type)) type = "-1";
 
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // This is the same shared connection as the other actions, under the cache key
                // "redis"; a new one is made and cached only when the key is empty or expired.
                memoryCache.TryGetValue("redis", out common.redisConnection redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);
                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect attempt; if that fails the caller gets
                // -2 "System Update" before the token or the database is touched.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("upPrize response : " + res.ToString());
                        return Ok(res);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;

                // The token must exist in Redis and belong to the request's channel; the check
                // also extends its lifetime.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("upPrize response : " + res.ToString());
                    return Ok(res);
                }

                // Reached only after the token check passes.
                DataSet dsReturn = ResfullApi.Models.bet.lotoDataAccess.THAILAN_UP_PRIZE(randomId, type);

                res.responseCode = "0";
                // The reply message is whatever the first row's msg column holds.
                res.responseMessage = dsReturn.Tables[0].Rows[0]["msg"].ToString();
                logger.Info(" Response upPrize : " + res.ToString());
                return Ok(res);
            }
            catch (Exception ex)
            {
                logger.Info("upPrize exception: " + ex.ToString());
            }

            logger.Info("upPrize response : " + res.ToString());
            return Ok(res);
        }
   }
}
