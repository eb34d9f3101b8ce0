/*
 * Deletes one chat by chatId through usersDataAccess.USERS_CHAT_DEL after the caller's token
 * passes a check against Redis. The request is logged from a copy of the body that has the token
 * removed. The Redis connection is shared through memoryCache under "redis": it is created when
 * missing and reconnected once when dropped. The reply takes status and message from the first
 * database row, "-2" if Redis is down, "35" on a failed token and "-1" on an exception.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using Microsoft.CSharp;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using CommonObj.common;
using CommonObj;
using Microsoft.Extensions.Caching.Memory;
using log4net;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersChatDelete([FromBody]Object sendData)
        {
            // "-1" stays as the answer if the database returns nothing or something throws.
            var outData = new ResfullApi.Models.responseObjUtil();
            outData.status = "-1";
            outData.message = "Err unknow";
            try
            {
                // A malformed body throws here, before any logging, and the request ends with
                // status "-1".
                var jsonData = JObject.Parse(sendData.ToString());
                string chatId = Convert.ToString(jsonData["chatId"]);
                string language = Convert.ToString(jsonData["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                // The log copy is a deep clone so that Remove does not strip the token from
                // jsonData, which is still read for authentication just below.
                var logData = (JObject)jsonData.DeepClone();
                logData.Remove("token");
                logger.Info("New request income usersChatDelete :" + logData.ToString());
                ////------------Authen
                var token = Convert.ToString(jsonData["token"]);
                var channel = Convert.ToString(jsonData["channel"]);
                var redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The client IP is one of the inputs checkToken compares along with token and
                // channel.
                string remoteIpAddress = this.HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // A missing or expired cache entry leaves redis null and leads to a new
                // connection.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The result of connet() is ignored here, because the isConnet() check that
                    // follows retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // Both new and cached connections are tested; only a second failed connect returns
                // "-2".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        outData.status = "-2";
                        outData.message = "System Update";
                        logger.Info("confirmTicket response : " + outData.ToString());
                        return Ok(outData);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    // Storing the reconnected object again restarts its two-minute sliding and
                    // twelve-month absolute expiration.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A failed token returns "35" with a fixed message, without looking up text in
                // Redis.
                if (!CommonFunction.checkToken(remoteIpAddress, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    outData.status = "35";
                    outData.message = "Check Authen false";
                    return Ok(outData);
                }

                // chatId is passed as read, so a missing key reaches the database as an empty
                // string.
                var dataUsers = ResfullApi.Models.usersDataAccess.USERS_CHAT_DEL(chatId);
                logger.Info("Call database USERS_CHAT_DEL success:");
                // Only row 0 of table 0 supplies status and message; an empty result keeps "-1".
                if (dataUsers != null && dataUsers.Tables[0].Rows.Count > 0)
                {
                    outData.status = dataUsers.Tables[0].Rows[0]["status"].ToString();
                    outData.message = dataUsers.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception ex)
            {
                // The message is not reset, so it keeps its last value, normally "Err unknow".
                outData.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + outData.ToString());
            return Ok(outData);
        }

    }
}
