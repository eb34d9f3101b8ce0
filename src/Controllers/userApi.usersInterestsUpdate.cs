/*
 * Updates a user's list of interests for a service. The JSON body is parsed once for its fields
 * and once more for a log copy with the token removed. A Redis connection, shared through the
 * memory cache under the key "redis", is then fetched or built, and the token is checked against
 * it together with the caller's IP and channel. Only after that check is USERS_INTERESTS_UPDATE
 * called, and the reply carries the status and message of its first result row.
 */
using System;
using System.Net.Http;
using System.Data;
using System.Net.Http.Headers;
using log4net;
using System.Net.Mail;
using ResfullApi.Models;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using CommonObj;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        public IActionResult usersInterestsUpdate([FromBody] dynamic sendData)
        {
            // These defaults stay in the reply when the database returns no DataSet or an empty
            // first table.
            var resMsg = new responseObjUtil();
            resMsg.status = "-1";
            resMsg.message = "Err unknow";
            try
            {
                dynamic resBodyObject = JObject.Parse(sendData.ToString());
                // Convert.ToString passes the listInterests token on as text, so an array value
                // reaches the database as its JSON text rather than being split here.
                string interestsId = Convert.ToString(resBodyObject["listInterests"]);
                string loginName = Convert.ToString(resBodyObject["users"]);
                string serviceId = Convert.ToString(resBodyObject["serviceId"]);
                string language = Convert.ToString(resBodyObject["language"]);
                if (String.IsNullOrEmpty(language))
                    language = "0";
                // A second parse gives an independent object, so removing token from it keeps the
                // token out of the log line while it stays readable from resBodyObject below.
                JObject logData = JObject.Parse(sendData.ToString());
                logData.Remove("token");
                logger.Info("New request income usersInterestsUpdate :" + logData.ToString());
                string token = Convert.ToString(resBodyObject["token"]);
                string channel = Convert.ToString(resBodyObject["channel"]);
                string REDIS_IP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string REDIS_PORT = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string REDIS_PASS = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If the connection has no remote address, this call throws and the catch answers
                // with status -1.
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // Every handler in this class reads and writes the same cache key, so a connection
                // built by one request serves later ones until the entry expires.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry expires after 2 minutes without access, or after 12 months at
                    // most, and counts 1024 toward any size limit set on the cache.
                    var options = new MemoryCacheEntryOptions()
                                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                        .SetPriority(CacheItemPriority.High)
                                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                        .SetSize(1024);
                    // The result of this first connet is not checked here; a failure is caught by
                    // the isConnet test below, which makes one more attempt.
                    redis = new common.redisConnection(REDIS_IP, REDIS_PORT, REDIS_PASS);
                    //Save data in cache.
                    redis.connet();
                    memoryCache.Set("redis", redis, options);
                }
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        // Status -2 tells the caller the backend is unavailable, and no token
                        // check or database call happens.
                        logger.Info("Connect to redis false");
                        resMsg.status = "-2";
                        resMsg.message = "System Update";
                        logger.Info("confirmTicket response : " + resMsg.ToString());
                        return Ok(resMsg);
                    }
                    var options = new MemoryCacheEntryOptions()
                                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                        .SetPriority(CacheItemPriority.High)
                                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                        .SetSize(1024);
                    // Storing the reconnected object again renews its cache entry with fresh
                    // expiry times.
                    memoryCache.Set("redis", redis, options);
                }

                // The database is reached only when the token is accepted for this IP and channel;
                // otherwise the reply carries status 35.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resMsg.status = "35";
                    resMsg.message = "Check Authen false";
                    return Ok(resMsg);
                }

                DataSet ds = usersDataAccess.USERS_INTERESTS_UPDATE(loginName, serviceId, interestsId);
                logger.Info("Call database USERS_INTERESTS_UPDATE success:");
                // If the DataSet holds no tables, Tables[0] throws and the catch sets status -1.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    resMsg.status = ds.Tables[0].Rows[0]["status"].ToString();
                    resMsg.message = ds.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Only status is reset here, so message keeps whatever value it had when the
                // exception was thrown.
                resMsg.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + resMsg.ToString());
            return Ok(resMsg);
        }
    }
}
