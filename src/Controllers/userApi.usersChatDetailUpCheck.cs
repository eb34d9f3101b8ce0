/*
 * Handles a POST that, once the caller's token checks out, runs USERS_CHAT_DETAIL_CHECK for one
 * chatDetailId and copies the status and message of the first returned row into the reply. A
 * shared Redis connection is taken from the in-memory cache under the key "redis", or created or
 * reconnected there, and handed to checkToken, so Redis must be reachable before any database work
 * happens. Every path returns HTTP 200 with a responseObjUtil whose status carries the outcome.
 */
using CommonObj;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersChatDetailUpCheck([FromBody] object sendData)
        {
            // The reply starts as -1 "Err unknow" and stays that way if the query returns no rows,
            // so the client sees no difference between an empty result and an unhandled case.
            responseObjUtil response = new responseObjUtil();
            response.status = "-1";
            response.message = "Err unknow";

            try
            {
                dynamic reObj = JObject.Parse(sendData.ToString());

                string chatDetailId = Convert.ToString(reObj["chatDetailId"]);
                string language = Convert.ToString(reObj["language"]); if (string.IsNullOrEmpty(language)) language = "0";

                // The log copy is a deep clone so that masking its token leaves reObj untouched,
                // because the real token is read from reObj a few lines below.
                JObject logData = (JObject)reObj.DeepClone();
                if (logData["token"] != null) logData["token"] = "***";
                logger.Info("New request income usersChatDetailUpCheck :" + logData.ToString(Formatting.None));

                string token = Convert.ToString(reObj["token"]);
                string channel = Convert.ToString(reObj["channel"]);

                #region redis
                string redisIP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // Look for cache key.
                memoryCache.TryGetValue("redis", out common.redisConnection redis);
                // A miss means no userApi action has cached a connection yet, or the entry was not
                // accessed for 120 seconds. The connect result is ignored here because the
                // isConnet check below retries once.
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
               .SetSlidingExpiration(TimeSpan.FromSeconds(120))
               .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
               .SetPriority(CacheItemPriority.High)
               .SetSize(1024);
                    redis = new common.redisConnection(redisIP, redisPort, redisPass);
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // If the cached connection has dropped and one reconnect fails, the request ends
                // with -2 before any token or database work. A successful reconnect stores the
                // entry again, which renews its expiration.
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        response.status = "-2";
                        response.message = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());

                        return Ok(response);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
               .SetSlidingExpiration(TimeSpan.FromSeconds(120))
               .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
               .SetPriority(CacheItemPriority.High)
               .SetSize(1024);
                        // Save data in cache.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                #endregion

                //Check request is autharize
                if (common.CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";

                    return Ok(response);
                }

                DataSet ds = usersDataAccess.USERS_CHAT_DETAIL_CHECK(chatDetailId);
                logger.Info("Call database USERS_CHAT_DETAIL_CHECK success:");

                // Only the first row is read, and its status and message columns pass through
                // unchanged, so the query decides what those codes mean.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.status = ds.Tables[0].Rows[0]["status"].ToString();
                    response.message = ds.Tables[0].Rows[0]["message"].ToString();
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a malformed body or a missing column, sets status -1 and
                // keeps the message set so far, normally "Err unknow".
                response.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }

            logger.Info("Responase to web: " + response.ToString());

            return Ok(response);
        }
    }
}
