/*
 * Sends a message from one user to another within a service, with a local and a global version of
 * both title and text. Besides those fields, the handler reads the sender as users and the
 * recipient as users_receved. It logs a cloned body without the token, obtains the Redis
 * connection cached under "redis" with one reconnect attempt, and checks the token for the
 * caller's IP and channel. An accepted request is passed to USERS_MSG_SEND, and its first result
 * row becomes the reply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using ResfullApi.Models;


namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersMesageSend([FromBody] object sendData)
        {
            
            // The reply is an error until USERS_MSG_SEND returns a row that replaces status and
            // message.
            responseObjUtil ws = new responseObjUtil();
            ws.status = "-1";
            ws.message = "Err unknow";
            try
            {
                var obj = JObject.Parse(sendData.ToString());
                // The users field is stored in channelLocal and later passed to the database as
                // the first argument.
                string channelLocal = Convert.ToString(obj["users"]);
                string serviceId = Convert.ToString(obj["serviceId"]);
                string userReceved = Convert.ToString(obj["users_receved"]);
                string messageLocal = Convert.ToString(obj["messageLocal"]);
                string messageGlobal = Convert.ToString(obj["messageGlobal"]);
                string titleLocal = Convert.ToString(obj["titleLocal"]);
                string titleGlobal = Convert.ToString(obj["titleGlobal"]);

                string language = Convert.ToString(obj["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "0";

                // DeepClone makes an independent copy, so removing token from logObj keeps it out
                // of the log while obj still supplies it below.
                var logObj = (JObject)obj.DeepClone();
                logObj.Remove("token");
                logger.Info("New request income usersMesageSend :" + logObj.ToString());
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);
                string redisIP =  Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort =  Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass =  Common.GetValuesAppSetting("webConfig", "RedisPass");

                        // A connection without a remote address throws here, and the catch replies
                        // with status -1.
                        var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                        // The connection is shared with the other endpoints through the cache key
                        // "redis", and a new one is built only when the key is missing.
                        if (!memoryCache.TryGetValue("redis", out redisConnection resConectCache))
                        {
                            // The entry expires after 2 minutes idle or 12 months in total, and
                            // takes 1024 units of any cache size limit.
                            var cacheEntryOptionsredis = new MemoryCacheEntryOptions()
                           .SetPriority(CacheItemPriority.High)
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetSize(1024);
                            resConectCache = new redisConnection(redisIP, redisPort, redisPass);
                            // The result of connet is ignored here; isConnet below triggers one
                            // retry, and a second failure returns status -2.
                            resConectCache.connet();
                            memoryCache.Set("redis", resConectCache, cacheEntryOptionsredis);
                        }
                        if(!resConectCache.isConnet())
                        {
                            if(!resConectCache.connet())
                            {
                                logger.Info("Connect to redis false");
                                ws.status = "-2";
                                ws.message = "System Update";
                                logger.Info("confirmTicket response : " + ws.ToString());
                                return Ok(ws);
                            } else
                            {
                                var cacheEntryOptionsredis = new MemoryCacheEntryOptions()
                           .SetPriority(CacheItemPriority.High)
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetSize(1024);
                                // Re-storing the entry after a successful reconnect renews its
                                // sliding and absolute expiry.
                                memoryCache.Set("redis", resConectCache, cacheEntryOptionsredis);
                            }
                        }
                        // Authentication needs the client IP, token and channel together with the
                        // Redis connection; without it the database is never reached and status 35
                        // is returned.
                        bool checkAuthen = CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, resConectCache, logger);
                        if(!checkAuthen)
                        {
                            logger.Info("Authen token false");
                            ws.status = "35";
                            ws.message = "Check Authen false";
                            return Ok(ws);
                        }
                    // Argument order is sender, serviceId, recipient, messageLocal, titleLocal,
                    // messageGlobal, titleGlobal, which differs from the order the fields were
                    // read.
                    DataSet dsTicketResult = usersDataAccess.USERS_MSG_SEND(channelLocal,serviceId,userReceved,
                        messageLocal, titleLocal,messageGlobal,titleGlobal);
                    logger.Info("Call database USERS_MSG_SEND success:");
                    // Only the first row's status and message are used, and an empty first table
                    // leaves the -1 defaults.
                    if (dsTicketResult != null && dsTicketResult.Tables[0].Rows.Count > 0)
                    {
                        ws.status = dsTicketResult.Tables[0].Rows[0]["status"].ToString();
                        ws.message = dsTicketResult.Tables[0].Rows[0]["message"].ToString();
                    }
            }
            catch (Exception ex)
            {
                // The message stays as it was before the exception, normally the default error
                // text.
                ws.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }
            
            logger.Info("Responase to web: " + ws.ToString());
            return Ok(ws);
        }

    }
}
