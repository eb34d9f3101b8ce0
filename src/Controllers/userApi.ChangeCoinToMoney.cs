/*
 * Converts a user's coins into money through usersDataAccess.ChangeCoinToMoney once the caller's
 * token passes. The body is read twice: deserialized into usersObjChangeCoinRequest for userId,
 * serviceid and money, and parsed as a JObject for token, channel and language. A Redis connection
 * is shared between requests through memoryCache under the key "redis". It is created and cached
 * when absent, and reconnected and stored again when the cached one has dropped. The reply carries
 * "-2" if Redis cannot be reached, "35" on a failed token, the database row's status on success,
 * and "-1" on any exception.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;
using CommonObj;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult ChangeCoinToMoney([FromBody] dynamic sendData)
        {
            // No starting status is set here, so a database call that returns no rows leaves
            // status and message as responseObjUtil's constructor made them.
            responseObjUtil response = new responseObjUtil();
            try
            {
                // The dynamic body's JSON text is deserialized into the typed request; only
                // properties whose names match are filled.
                usersObjChangeCoinRequest request = JsonConvert.DeserializeObject<usersObjChangeCoinRequest>(sendData.ToString());
                logger.Info("New request income ChangeCoinToMoney :" + request.ToString());

                dynamic requestHead = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(requestHead["token"]);
                string channel = Convert.ToString(requestHead["channel"]);
                string language = Convert.ToString(requestHead["language"]); if (String.IsNullOrEmpty(language)) language = "0";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //connect redis
                common.redisConnection redis;
                // TryGetValue leaves redis null when the entry is missing or has expired; the
                // other userApi handlers read and write the same "redis" key.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry expires after two minutes without a read, even though the absolute
                    // limit is twelve months. Size 1024 is the amount it counts against the
                    // cache's size limit, if one is configured.
                    var cacheExpirationOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };

                    // The result of connet() is ignored here; the isConnet() check just below
                    // catches a failed first connect and tries once more.
                    redis = new common.redisConnection(redisIp, redisPort, redisPass); redis.connet();
                    memoryCache.Set("redis", redis, cacheExpirationOptions);
                }

                // Both a newly created and a cached connection pass through this check. A dropped
                // connection gets exactly one reconnect attempt before the request is refused with
                // "-2".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.status = "-2";
                        response.message = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else
                    {
                        var cacheExpirationOptions = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024
                        };
                        // Storing the object again replaces the entry, so its expiration timers
                        // start over.
                        memoryCache.Set("redis", redis, cacheExpirationOptions);
                    }
                }

                // This is the five-argument checkToken overload; the blacklist handlers use the
                // overload that also returns a tokenObj by ref.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }

                // The typed request supplies the three values; language, token and channel are not
                // passed to the database.
                DataSet returnData = usersDataAccess.ChangeCoinToMoney(request.userId, request.serviceid, request.money);

                logger.Info("Call database ChangeCoinToMoney success:");
                // Only the first row of the first table is read for status and message.
                if ((returnData != null) && (returnData.Tables[0].Rows.Count > 0))
                {
                    response.status = returnData.Tables[0].Rows[0]["status"].ToString();
                    response.message = returnData.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception e) {
                // Any exception, including bad JSON or a failed deserialize, becomes status "-1"
                // with message "Unknow".
                response.status = "-1";
                response.message = "Unknow"; 
                logger.Info("Err:"+e.ToString()); 
            }
            logger.Info("Responase to web: " + response.ToString());

            return Ok(response);
        }


    }
}
