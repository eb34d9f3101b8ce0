/*
 * Handles a reload request carrying type and users, and holds the state shared by every balance
 * action. memoryCache is where each action keeps the Redis connection under "redis". logger is the
 * common log4net logger. The action fills type, users and language with "-1" when empty, gets or
 * reconnects Redis, checks the token, and then calls balanceDataAccess.reload. The reply reports
 * success whenever that call returns without throwing.
 */
using System;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj.model;
using log4net;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// Every balance action reads and writes the cached Redis connection through this field.
        /// </summary>
        private IMemoryCache memoryCache;
        /// <summary>
        /// A static logger is created once for the balance type and is shared by all its actions
        /// and requests.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [HttpPost]
        public IActionResult reload([FromBody] dynamic sendData )
        {
            // Unlike the other actions, only a fixed message is logged here, not the request body.
            logger.Info("New request income reload");
            Response res = new Response();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            try
            {
                 // A body that is not a JSON object makes Parse throw, and the catch block returns
                 // -2.
                 var res4 = JObject.Parse(sendData.ToString());
                 string type = Convert.ToString(res4["type"]);
                 string users = Convert.ToString(res4["users"]);
                string token = Convert.ToString(res4["token"]);
                string channel = Convert.ToString(res4["channel"]);
                 string language = Convert.ToString(res4["language"]);
                // Empty type, users and language become "-1". Token and channel stay as sent for
                // checkToken.
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";
                string URL = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null, ToString throws and the request ends with -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                    // A cache miss leaves redis null, so the block below builds and stores a new
                    // connection.
                    redisConnection redis; memoryCache.TryGetValue("redis", out redis);
                    if (redis == null)
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                     .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                     .SetPriority(CacheItemPriority.High)
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                     .SetSize(1024);
                     redis =  new redisConnection(URL, port, pass);
                     // The first connect's result is not checked here; isConnet below decides
                     // whether to retry.
                     redis.connet();
                     memoryCache.Set("redis", redis, cacheEntryOptions);
                 }
                 if (!redis.isConnet())
                 {
                     // One reconnect attempt. On failure, the request returns -2 before the token
                     // is checked.
                     if (!redis.connet())
                     {
                    logger.Info("Connect to redis false");
                    res.responseCode = "-2";
                    res.responseMessage = "System Update";
                    logger.Info("confirmTicket response : " + res);
                    return Ok(res);
                 }
                 var cacheEntryOptions = new MemoryCacheEntryOptions()
                  .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                  .SetPriority(CacheItemPriority.High)
                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                  .SetSize(1024);
                 // Re-storing the reconnected object restarts its 2-minute sliding expiration.
                 memoryCache.Set("redis", redis, cacheEntryOptions);

             }
                 tokenObj tokenObj = null;
                 if ( ! CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj)
                  )
             {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    // The code 35 message comes from Redis for this channel and language.
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res);
                    return Ok(res);
             }
             
                 // ds is not examined. Success is reported whenever reload returns without an
                 // exception, whatever rows it gives back.
                 DataSet ds = ResfullApi.Models.balance.balanceDataAccess.reload(type, users);
                logger.Info("Call database reload success:");
                res.responseCode = "0";
                res.responseMessage = "Success";
            }
            catch (Exception ex) {
                // Exceptions are logged and answered as -2 with HTTP 200.
                logger.Info("exception: " + ex);
                res.responseCode = "-2";
                res.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + res);
            return Ok(res);
        }
    }
}
