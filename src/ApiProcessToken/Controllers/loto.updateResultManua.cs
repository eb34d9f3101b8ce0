/*
 * Handles a POST request that records a result for a term by hand. It reads termId, result, users,
 * channel, token and language, defaults blank fields, and obtains or reconnects the Redis
 * connection shared through memoryCache. It then checks the token and passes the term, result and
 * user to the database. The status and message in the first returned row become the response code
 * and message, so the database decides what counts as success.
 */
using System;
using System.Data;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        /// <summary>
        /// All four loto actions shown use this cache to share one redisConnection under the key
        /// "redis".
        /// </summary>
        private IMemoryCache memoryCache;

        [HttpPost]
        public IActionResult updateResultManua([FromBody] dynamic sendData)
        {
            // Every path below overwrites this -1 default before returning.
            CommonObj.model.Response s = new CommonObj.model.Response();
            s.responseCode = "-1";
            s.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {
                JObject objData = JObject.Parse(sendData.ToString());
                string strSeasionTicket = Convert.ToString(objData["termId"]);
                string strResult = Convert.ToString(objData["result"]);
                string strUser = Convert.ToString(objData["users"]);
                string channel = Convert.ToString(objData["channel"]);
                string token = Convert.ToString(objData["token"]);
                string language = Convert.ToString(objData["language"]);

                // Example: {"termId":"12","result":"","channel":"X"} gives "-1" for strResult and
                // strUser and "1" for language. Token is never defaulted and is used as given.
                if (string.IsNullOrEmpty(language)) language = "1";
                if (string.IsNullOrEmpty(strSeasionTicket)) strSeasionTicket = "-1";
                if (string.IsNullOrEmpty(strResult)) strResult = "-1";
                if (string.IsNullOrEmpty(strUser)) strUser = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";

                string strRedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string strRedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string strRedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // The TryGetValue result is discarded because a miss leaves redis null, which the
                // next check handles.
                _ = memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(strRedisIp, strRedisPort, strRedisPass);
                    // The connect result is ignored here; the isConnet check below retries once.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection that has dropped gets one reconnect. Failure returns -2
                // before authentication, while success re-caches the connection to restart its
                // expiry.
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        s.responseCode = "-2";
                        s.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + s.ToString());
                        return Ok(s);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);
                     // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                CommonObj.model.tokenObj tokenObj = null;
                if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
                {
                    logger.Info("Authen token false");
                    s.responseCode = "35";
                    s.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, s.responseCode, language);
                    logger.Info("confirmTicket response : " + s.ToString());
                    return Ok(s);
                }

                // This runs only after the token check passes; tokenObj is not inspected.
                DataSet ds = ResfullApi.Models.bet.lotoDataAccess.resultUpdateManual(strSeasionTicket, strResult, strUser);
                logger.Info("Call database resultUpdateManual success:");
                // The first row's status and message are passed through unchanged as the response.
                // An empty result gives 0 "nodata", and a DataSet with no tables throws into the
                // catch.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    s.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    s.responseMessage = ds.Tables[0].Rows[0]["message"].ToString();
                }
                else
                {
                    s.responseCode = "0";
                    s.responseMessage = "nodata";
                }

            }
            catch (Exception ex)
            {
                // Any exception yields -2 "System upgrade".
                logger.Info("sendOtp exception: " + ex.ToString());
                s.responseCode = "-2";
                s.responseMessage = "System upgrade";
            }
            logger.Info("sendOtp response : " + s.ToString());
            return Ok(s);
        }




    }
}
