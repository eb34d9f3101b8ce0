/*
 * Creates a user on behalf of an admin caller. It reads the fields from the JSON body and encrypts
 * the pasword value. It then gets the Redis connection stored in the memory cache under "redis",
 * creating it or reconnecting it when needed. The caller's token must pass checkToken and be of
 * type "LOGIN_ADMIN" before balanceDataAccess.usersInsert runs with the token's user as the acting
 * user. The first result row's status and msg become the answer, and any exception is turned into
 * code "-2". maskPassword hides the password before the request is logged.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using log4net;
using CommonObj.model;
using Newtonsoft.Json;
using CommonObj.common;
using Newtonsoft.Json.Linq;
using ResfullApi.Models.balance;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// Every path returns HTTP 200, and the outcome is carried in responseCode. "-2" means a
        /// Redis or other failure and "35" means a token failure. Otherwise the code is the stored
        /// procedure's status, or the default "-1" when no row comes back.
        /// </summary>
        public IActionResult usersInsert([FromBody] Object sendData)
        {
            // The body is logged with the pasword value replaced; see maskPassword below.
            logger.Info("New request income balanceInsert :" + maskPassword(sendData));
            // These defaults stay in place when the database call returns an empty first table.
            Response resp = new Response()
            {
                responseCode = "-1",
                responseMessage = "Err unknow"
            };
            try
            {
                // Each field re-parses the whole body. Convert.ToString turns a missing key (null)
                // into an empty string, which the defaults below rely on.
                string userName = Convert.ToString(JObject.Parse(sendData.ToString())["userName"]);
                string token = Convert.ToString(JObject.Parse(sendData.ToString())["token"]);
                string isLock = Convert.ToString(JObject.Parse(sendData.ToString())["isLock"]);
                string timeLock = Convert.ToString(JObject.Parse(sendData.ToString())["timeLock"]);
                string role = Convert.ToString(JObject.Parse(sendData.ToString())["role"]);
                string contryCode = Convert.ToString(JObject.Parse(sendData.ToString())["contryCode"]);
                // Only the encrypted form of the password is passed to the database layer.
                string pasword = ResfullApi.Models.CustomEncryption.Encrypt(Convert.ToString(JObject.Parse(sendData.ToString())["pasword"]));

                string note = Convert.ToString(JObject.Parse(sendData.ToString())["note"]);
                string totalFalse = Convert.ToString(JObject.Parse(sendData.ToString())["totalFalse"]);
                string channel = Convert.ToString(JObject.Parse(sendData.ToString())["channel"]);
                string language = Convert.ToString(JObject.Parse(sendData.ToString())["language"]);

                //Kiểm tra tham số đầu vào
                if (string.IsNullOrEmpty(userName)) userName = "-1";
                
                // Fallbacks: userName "-1", isLock "0", language "-1". The other fields go to the
                // database as read, empty when absent.
                if (string.IsNullOrEmpty(isLock)) isLock = "0";
                if (string.IsNullOrEmpty(language)) language = "-1";



                // The Redis settings are read on every request but used only when a new connection
                // has to be built.
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPassword = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The remote address is one of the inputs checkToken uses to validate the token.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;

                // The entry lives at most 12 months, but the 2-minute sliding window evicts it
                // after two idle minutes, and a fresh connection is then built here. Size 1024
                // counts against the cache's SizeLimit when one is configured.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    // key does not exist, new up an instance of our CachedItem 
                    redis = new redisConnection(redisIp, redisPort, redisPassword);
                    // The result of connet is not checked here; the isConnet check below covers a
                    // failed first connect.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection may have dropped. One reconnect is tried, and if it fails
                // the request ends with "-2".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resp.responseCode = "-2";
                        resp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + resp.ToString());
                        return Ok(resp);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    // Storing the entry again after a successful reconnect restarts both
                    // expiration windows.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }


                // checkToken fills this through the ref parameter.
                tokenObj tokenObj = null;

                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resp.responseCode = "35";
                    // The error text comes from Redis, looked up by channel, code and language.
                    resp.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, language);
                    logger.Info("confirmTicket response : " + resp.ToString());
                    return Ok(resp);
                }
                // A valid token is not enough: only a token of type "LOGIN_ADMIN" may insert
                // users.
                if (tokenObj.type != "LOGIN_ADMIN")
                {
                    logger.Info("Authen token false");
                    resp.responseCode = "35";
                    resp.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, language);
                    logger.Info("confirmTicket response : " + resp.ToString());
                    return Ok(resp);
                }


                //Call usersInsert
                System.Data.DataSet result = balanceDataAccess.usersInsert(userName,pasword,role,contryCode,isLock,totalFalse,timeLock,note,tokenObj.users);
                logger.Info("Call database balInsert success:");

                // Only the first row of the first table is read. A DataSet with no tables throws
                // here, and the catch turns that into "-2".
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    resp.responseCode = result.Tables[0].Rows[0]["status"].ToString();
                    resp.responseMessage = result.Tables[0].Rows[0]["msg"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as invalid JSON, a missing setting or a database error, ends
                // up as "-2" with a fixed message.
                logger.Info("exception: " + ex.ToString());
                resp.responseCode = "-2";
                resp.responseMessage = "System upgrade";

            }
            logger.Info("Responase to web: " + resp.ToString());
            return Ok(resp);
        }

        /// <summary>
        /// Returns the body as indented JSON with "pasword" set to "***" when that key is present.
        /// For example, {"userName":"a","pasword":"x"} gives {"userName":"a","pasword":"***"}.
        /// Other keys are kept as sent.
        /// </summary>
        private static string maskPassword(Object sendData)
        {
            try
            {
                JObject data = JObject.Parse(sendData.ToString());
                if (data["pasword"] != null) data["pasword"] = "***";
                return data.ToString();
            }
            catch (JsonException)
            {
                // When the body is not valid JSON, the raw text is returned unchanged.
                return sendData.ToString();
            }
        }
    }
}
