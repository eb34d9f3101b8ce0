/*
 * Records whether one user likes another user within a service, and follows the same request path
 * as the other handlers of this controller. The handler reads users, serviceId, usersLike and
 * isLike from the JSON body and logs the body without its token. It then obtains the Redis
 * connection shared in the memory cache, reconnecting once if needed, and checks the token for the
 * caller's IP and channel. Finally it forwards the four values to USERS_LIKE_UPDATE and replies
 * with the status and message the database returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models;
using Microsoft.AspNetCore.Cors;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using CommonObj;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        /// <summary>
        ///  Update the like state of a user for a service
        /// </summary>
        /// <param name="sendData"></param>
        /// <returns></returns>
        [HttpPost]
        public IActionResult usersLikeUpdate([FromBody] Object sendData)
        {
            // Status -1 with a generic message is the reply whenever no database row overrides it.
            responseObjUtil resData = new responseObjUtil();
            resData.status = "-1";
            resData.message = "Err unknow";
            try
            {
                dynamic requestData = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                string users = Convert.ToString(requestData["users"]);
                string serviceId = Convert.ToString(requestData["serviceId"]);
                string usersLike = Convert.ToString(requestData["usersLike"]);
                // isLike is kept as text and handed to the database unchanged; no value check
                // happens here.
                string isLike = Convert.ToString(requestData["isLike"]);
                string language = Convert.ToString(requestData["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                // Parsing the body again yields a separate object, so removing token affects only
                // what is logged and not requestData.
                var logData = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                logData.Remove("token");
                logger.Info("New request income usersLikeUpdate :" + logData.ToString());
                string token = Convert.ToString(requestData["token"]);
                string channel = Convert.ToString(requestData["channel"]);
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The remote address feeds the token check; when it is null, ToString throws and
                // the reply falls back to status -1.
                var apiAgent = this.HttpContext.Connection.RemoteIpAddress.ToString();

                #region check token to redis

                common.redisConnection redis;
                // The cached connection is shared with the other endpoints under the key "redis";
                // a new one is created only when the key is absent.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // The entry has a 2-minute sliding expiry capped at 12 months, and a size of
                    // 1024 for caches that enforce a size limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                            .SetPriority(CacheItemPriority.High)
                                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                            .SetSize(1024);
                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    // A failed connect here is not returned immediately; the isConnet check that
                    // follows retries once before replying -2.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // This second failure ends the request with status -2, before any
                    // authentication or database work.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resData.status = "-2";
                        resData.message = "System Update";
                        logger.Info(("confirmTicket response : " + resData.ToString()));
                        return Ok(resData);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                            .SetPriority(CacheItemPriority.High)
                                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                            .SetSize(1024);
                        // Writing the entry again after a successful reconnect refreshes its
                        // expiry so the live connection stays cached.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                // checkToken combines the caller IP, token and channel with the Redis connection;
                // a rejection yields status 35 and skips the update.
                if (!common.CommonFunction.checkToken(apiAgent, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resData.status = "35";
                    resData.message = "Check Authen false";
                    return Ok(resData);
                }
                #endregion

                // Arguments go in the order users, serviceId, usersLike, isLike, matching the
                // order in which they were read from the body.
                DataSet ds = usersDataAccess.USERS_LIKE_UPDATE(users, serviceId, usersLike, isLike);
               
                logger.Info("Call database USERS_LIKE_UPDATE success:");
                // Only the first row of the first table is read; further rows are ignored.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    resData.status = ds.Tables[0].Rows[0]["status"].ToString();
                    resData.message = ds.Tables[0].Rows[0]["message"].ToString();
                }

            }
            catch (Exception ex)
            {
                // The message is left untouched here, so the reply pairs -1 with the earlier
                // default text.
                resData.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + resData.ToString());
            return Ok(resData);
        }
    }
}
