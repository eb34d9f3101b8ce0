/*
 * Adds a picture record for a user. The users, serviceId, url and note fields from the JSON body
 * go to USERS_PIC_ADD once the caller's token passes the Redis check. Each field is read by
 * parsing the body text again, and a separate parse with the token removed is what gets logged.
 * The Redis connection is shared through the memory cache key "redis", and one options object
 * built up front is used whenever it is stored. Every reply is HTTP 200, with status -2, 35 or -1
 * for a Redis, token or unexpected failure, and otherwise the status and message from the first
 * database row.
 */
using ResfullApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Http;

namespace ApiProcess.Controllers
{
    /// <summary>
    /// userApi
    /// </summary>
    public partial class userApi : ControllerBase
    {
        /// <summary>
        /// usersPicUpload
        /// </summary>
        /// <param name="sendData"></param>
        /// <returns></returns>
        [HttpPost]
        public IActionResult usersPicUpload([FromBody] Object sendData)
        {
            // Starts at -1 / "Err unknow", which is what gets returned when the database gives
            // back null or no rows.
            responseObjUtil sendEnv = new responseObjUtil();
            sendEnv.status = "-1";
            sendEnv.message = "Err unknow";
            try
            {
                // Every field parses sendData.ToString() separately. A malformed body throws on
                // this first parse and goes straight to the catch block.
                string userId = Convert.ToString(JObject.Parse(sendData.ToString())["users"]);
                string serviceId = Convert.ToString(JObject.Parse(sendData.ToString())["serviceId"]);
                string url = Convert.ToString(JObject.Parse(sendData.ToString())["url"]);
                string note = Convert.ToString(JObject.Parse(sendData.ToString())["note"]);
                string language = Convert.ToString(JObject.Parse(sendData.ToString())["language"]);
                if (String.IsNullOrEmpty(language))
                     language = "0";

                // Logging uses its own parse, so removing the token there cannot affect the token
                // read below.
                JObject logData = JObject.Parse(sendData.ToString());
                logData.Remove("token");
                logger.Info("New request income usersPicUpload :" + logData.ToString());
                string token = Convert.ToString(JObject.Parse(sendData.ToString())["token"]);
                string channel = Convert.ToString(JObject.Parse(sendData.ToString())["channel"]);
                //check ket noi toi redis
                string ip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString(); ;
                // One options object covers both the first insert and the re-insert after a
                // reconnect: two-minute sliding expiry, a twelve-month cap fixed when the request
                // starts, high priority, size 1024.
                var options = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMonths(12),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };

                common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                // A null redis means the key was absent or expired. A new connection is made,
                // connected once without checking the result, and cached.
                if (redis == null)
                {
                    redis = new common.redisConnection(ip, port, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, options);
                }
                // A dropped connection gets one reconnect. If that fails the reply is -2, and if
                // it succeeds the connection is cached again.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        sendEnv.status = "-2";
                        sendEnv.message = "System Update";
                        logger.Info("confirmTicket response : " + sendEnv.ToString());
                        return Ok(sendEnv);
                    }
                    else
                    {
                        memoryCache.Set("redis", redis, options);
                    }
                }
                // Only a token accepted for this client IP and channel lets the insert run.
                // Otherwise the reply is status 35.
                bool resultCheckT = common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                if (!resultCheckT)
                {
                    logger.Info("Authen token false");
                    sendEnv.status = "35";
                    sendEnv.message = "Check Authen false";
                    return Ok(sendEnv);
                }

                // userId comes from the body's users field, and it is passed with serviceId, url
                // and note in that order.
                DataSet reponse = usersDataAccess.USERS_PIC_ADD(userId, serviceId, url, note);
                logger.Info("Call database USERS_PIC_ADD success:");
                // A null dataset or an empty first table leaves the -1 default in place.
                if (reponse != null)
                {
                    if (reponse.Tables[0].Rows.Count > 0)
                    {
                        sendEnv.status = reponse.Tables[0].Rows[0]["status"].ToString();
                        sendEnv.message = reponse.Tables[0].Rows[0]["message"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                // Only the status is reset, so the message stays "Err unknow".
                sendEnv.status = "-1";
                logger.Info("Err:" + e.ToString());
            }
            logger.Info("Responase to web: " + sendEnv.ToString());
            return Ok(sendEnv);
        }
       }
 }
