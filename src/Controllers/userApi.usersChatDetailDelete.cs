/*
 * Deletes a single chat message, identified by chatDetailId, through
 * usersDataAccess.USERS_CHAT_DETAIL_DEL. The token is checked first against Redis. Logging uses a
 * deep-cloned body with the token removed. The Redis connection is shared through memoryCache
 * under "redis", created when absent and reconnected once when dropped. The reply carries the
 * first database row's status and message, "-2" when Redis cannot be reached, "35" for a bad token
 * and "-1" on an exception.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using log4net;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersChatDetailDelete([FromBody] object sendData)
        {
            // "-1" and "Err unknow" are what the client sees if no later step assigns a status.
            responseObjUtil output = new responseObjUtil();
            output.status = "-1";
            output.message = "Err unknow";
            try
            {
                // A body that is not valid JSON throws here, so the request is never logged and
                // the reply is "-1".
                JObject jsonIn = JObject.Parse(sendData.ToString());
                string chatDetailId = Convert.ToString(jsonIn["chatDetailId"]);
                String language = Convert.ToString(jsonIn["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                // Removing the token from a clone keeps jsonIn intact, so the token is still
                // readable for the check below.
                JObject logData = (JObject)jsonIn.DeepClone();
                logData.Remove("token");
                logger.Info("New request income usersChatDetailDelete :" + logData.ToString());
                // Check Token
                String token = Convert.ToString(jsonIn["token"]);
                String channel = Convert.ToString(jsonIn["channel"]);
                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The remote IP is passed to checkToken together with token and channel.
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis = null;
                // The redis variable starts as null and stays null when the cache has no usable
                // "redis" entry, which triggers creation.
                memoryCache.TryGetValue<redisConnection>("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // This first connect may fail silently; the isConnet() test right after gives
                    // it a second attempt.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // Both fresh and cached connections pass through this check, and only a failed
                // retry stops the request.
                if (!redis.isConnet())
                {
                    // Connect to server when not connected
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        output.status = "-2";
                        output.message = "System Update";
                        logger.Info("confirmTicket response : " + output.ToString());
                        return Ok(output);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSize(1024);
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // Authentication must succeed before anything is deleted; a failure returns "35"
                // with a fixed message.
                if (CommonFunction.checkToken(clientIp, token, channel, redis, logger) != true)
                {
                    logger.Info("Authen token false");
                    output.status = "35";
                    output.message = "Check Authen false";
                    return Ok(output);
                }
                // Check Token

                DataSet dsRes = usersDataAccess.USERS_CHAT_DETAIL_DEL(chatDetailId);
                logger.Info("Call database USERS_CHAT_DETAIL_DEL success:");
                // status and message come only from row 0 of table 0; a null or empty result
                // leaves the "-1" defaults.
                if (dsRes != null && dsRes.Tables[0].Rows.Count > 0)
                {
                    output.status = dsRes.Tables[0].Rows[0]["status"].ToString();
                    output.message = dsRes.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Only status is reset on failure; message keeps its last value.
                output.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + output.ToString());
            // Every path answers HTTP 200, with the result carried in output.status.
            return Ok(output);
        }
    }
}
