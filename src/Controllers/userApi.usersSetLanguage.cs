/*
 * Sets a user's language for a service. It reads users, serviceId, language, token and channel
 * from the JSON body, checks the token against Redis, and then stores the change through
 * USERS_UPDATE_LANGUAGE. The Redis connection is shared with the other userApi endpoints through
 * the memory-cache key "redis". It is created on first use and reconnected once when it has
 * dropped. Every return is HTTP 200, and the outcome is in status: "-1" for an error or no
 * database row, "-2" when Redis cannot be reached, "35" for a rejected token, and otherwise the
 * procedure's own status and message.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using ResfullApi.Models;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;
using log4net;
using System.Data;
using Newtonsoft.Json;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersSetLanguage([FromBody] object sendData){

            // The caller gets these defaults if the procedure returns no row, or if anything
            // throws before the result is read.
            ResfullApi.Models.responseObjUtil response = new responseObjUtil();
            response.status = "-1";
            response.message = "Err unknow";
            try{

                dynamic jsonObj = JObject.Parse(sendData.ToString());
                string request_by = Convert.ToString(jsonObj["users"]);
                string serviceId =  Convert.ToString(jsonObj["serviceId"]);
                string language =  Convert.ToString(jsonObj["language"]);
                
                // An absent or empty language is stored as "0".
                if(String.IsNullOrEmpty(language)) language = "0";

                // The raw body carries the token, so it goes through maskSecrets before it is
                // logged.
                logger.Info("New request income usersSetLanguage :" + common.CommonFunction.maskSecrets(sendData.ToString()));

                string token =  Convert.ToString(jsonObj["token"]);
                string channel =  Convert.ToString(jsonObj["channel"]);

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = Request.HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry is dropped after two minutes in which no request reads it, and in
                    // any case after twelve months. Size 1024 only counts if the cache has a
                    // SizeLimit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked here; the isConnet test
                    // below retries once and reports the failure.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection that has dropped gets one reconnect attempt. If that fails,
                // the request ends with "-2" before any token check or database call.
                if(!redis.isConnet())
                {
                    if(!redis.connet()){
                        logger.Info("Connect to redis false");
                        response.status = "-2";
                        response.message = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    // Storing the entry again with fresh options restarts both expiry windows.
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                // checkToken gets the caller's IP, token, channel and the Redis connection. False
                // ends the request with "35" before the database is touched.
                if(!CommonObj.common.CommonFunction.checkToken(clientIp,token,channel, redis, logger)){
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }

               

                DataSet ds = usersDataAccess.USERS_UPDATE_LANGUAGE(request_by, serviceId, language);
                logger.Info("Call database USERS_UPDATE_LANGUAGE success:");

                // Only the first row of the first table is read. A null DataSet or an empty table
                // leaves the "-1" defaults in place.
                if(ds!=null && ds.Tables[0].Rows.Count > 0){
                    response.status = ds.Tables[0].Rows[0]["status"].ToString();
                    response.message = ds.Tables[0].Rows[0]["message"].ToString();
                }   
                
                
            }
            catch(Exception e){
                // The message keeps whatever it held, normally "Err unknow"; the exception text
                // goes only to the log.
                response.status = "-1";
                logger.Info("Err:"+  e.ToString());
            }

            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
