/*
 * Sends a chat message. After the Redis-backed token check, USERS_CHAT_SEND_MSG receives the
 * sender, service, receiver, text, title and chatId. The first returned row supplies the status,
 * message and CHAT_ID for the reply. The shared Redis connection is taken from the in-memory cache
 * key "redis", or created or reconnected there as in the other userApi actions. The reply starts
 * as -1 "Err unknow" and keeps that if the procedure returns no rows; -2 means Redis is down and
 * 35 means authentication failed.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using ResfullApi;
using ResfullApi.Models;
using CommonObj;
using Microsoft.Extensions.Caching.Memory;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        
        [HttpPost]
        public IActionResult usersChatSend([FromBody] dynamic sendData)
        {
            usersChatSend datardata = new usersChatSend();
            datardata.status = "-1";
            datardata.message = "Err unknow";

            try
            {
                dynamic data = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(data["users"]);
                string serviceId = Convert.ToString(data["serviceId"]);
                string users_receved = Convert.ToString(data["users_receved"]);
                string message = Convert.ToString(data["message"]);
                string title = Convert.ToString(data["title"]);
                string chatId = Convert.ToString(data["chatId"]);
                // An empty or missing chatId goes to the procedure as -1. The CHAT_ID read back
                // afterwards tells the client which chat the message landed in.
                if (String.IsNullOrEmpty(chatId)) chatId = "-1";
                string language = Convert.ToString(data["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";

                // Logging uses its own parse, so replacing the token with *** leaves data
                // untouched for the token read below.
                JObject logData = JObject.Parse(sendData.ToString());
                if (logData["token"] != null) logData["token"] = "***";
                logger.Info("New request income usersChatSend :" + logData.ToString());
         
                #region Cache connect redis

                String token = Convert.ToString(data["token"]);
                String channel = Convert.ToString(data["channel"]);

                string ipRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string portRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string passredis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                //Get instance redis
                common.redisConnection redis;

                memoryCache.TryGetValue("redis", out redis);
                // On a cache miss a connection is built, connected and cached. The connect result
                // is only acted on by the isConnet check below.
                if (redis == null)
                {

                    var cacheEntry = new MemoryCacheEntryOptions()
                                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                       .SetAbsoluteExpiration(DateTimeOffset.Now.AddMonths(12))
                                        .SetPriority(CacheItemPriority.High)
                                       .SetSize(1024);

                    redis = new common.redisConnection(ipRedis, portRedis, passredis);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntry);
                    
                }
                if (!redis.isConnet())
                {
                    // If the single reconnect attempt fails, the send stops with -2 before the
                    // database is touched.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        datardata.status = "-2";
                        datardata.message = "System Update";
                        logger.Info("confirmTicket response : " + datardata.ToString());
                        return Ok(datardata);
                    }
                    var cacheEntry = new MemoryCacheEntryOptions()
                                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                      .SetAbsoluteExpiration(DateTimeOffset.Now.AddMonths(12))
                                      .SetPriority(CacheItemPriority.High)
                                      .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntry);
                }
                // Only checkToken gates the send. On failure the reply is 35, and no message is
                // stored.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    datardata.status = "35";
                    datardata.message = "Check Authen false";
                    return Ok(datardata);
                }
                
                #endregion

                DataSet wdrdata = usersDataAccess.USERS_CHAT_SEND_MSG(users,
                                 serviceId, users_receved, message,
                                title, chatId);
                logger.Info("Call database USERS_CHAT_SEND_MSG success:");
                    if (wdrdata != null && wdrdata.Tables[0].Rows.Count > 0)
                     {

                        // status and message are copied straight from the procedure's first row,
                        // so the procedure defines their codes.
                        datardata.status = wdrdata.Tables[0].Rows[0]["status"].ToString();
                        datardata.message = wdrdata.Tables[0].Rows[0]["message"].ToString();
                        datardata.chatId = wdrdata.Tables[0].Rows[0]["CHAT_ID"].ToString();
                    }

            }
            catch (Exception ex)
            {
                // An exception sets -1 and keeps the message set so far, normally "Err unknow".
                datardata.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }

            logger.Info("Responase to web: " + datardata.ToString());
            return Ok(datardata);

        }
        
    }
}
