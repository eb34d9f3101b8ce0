/*
 * Updates a user's profile. The body is deserialized into usersObjProfile for the profile values
 * and parsed as a JObject for token and channel. The Redis connection shared under the
 * memory-cache key "redis" is reused, created or reconnected, and then checkToken validates the
 * caller. USERS_UPDATE_PROFILE receives seventeen values in one call, starting with users, and the
 * first row of its result becomes the reply's status and message. Outcomes are "-2" when Redis is
 * unreachable, "35" for a rejected token, and "-1" on error or no row; every return is HTTP 200.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using ResfullApi.Models;
using CommonObj;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        /// <summary>
        /// cập nhật thông tin user
        /// </summary>
        [HttpPost]
      
        public IActionResult usersUpdateProfile([FromBody] dynamic sendData)
        {
            
            // These defaults are returned when nothing below replaces them.
            responseObjUtil outObj = new responseObjUtil();
            outObj.status = "-1";
            outObj.message = "Err unknow";

            try
            {

                // A body that does not deserialize into usersObjProfile throws here and ends in
                // the catch with "-1".
                usersObjProfile bodyObj = JsonConvert.DeserializeObject<usersObjProfile>(sendData.ToString());
                logger.Info("New request income usersUpdateProfile :" + bodyObj.ToString());
                JObject jObjectBody = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(jObjectBody["token"]);
                string channel = Convert.ToString(jObjectBody["channel"]);
                string language = Convert.ToString(jObjectBody["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "0";
                string redis_ip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redis_port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redis_pass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                
                common.redisConnection redis;
               
                
                memoryCache.TryGetValue("redis", out redis);
                // A missing cache entry means a new connection, which is cached for two minutes of
                // sliding inactivity within a twelve-month limit.
                if (redis == null)
                {
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                  .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                  .SetPriority(CacheItemPriority.High)
                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                  .SetSize(1024);
                    redis = new common.redisConnection(redis_ip, redis_port, redis_pass);
                    redis.connet();

                    memoryCache.Set<common.redisConnection>("redis", redis, cacheEntryOptions);

                }
                // One reconnect attempt for a dropped connection. If it fails, the request stops
                // with "-2" before the token is checked.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        outObj.status = "-2";
                        outObj.message = "System Update";
                        logger.Info("confirmTicket response : " + outObj.ToString());
                        return Ok(outObj);
                    }
                    else
                    {
                        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetPriority(CacheItemPriority.High)
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetSize(1024);


                        memoryCache.Set<common.redisConnection>("redis", redis, cacheEntryOptions);
                    }
                }

                // A rejected token ends the request with "35" before the database is called.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    outObj.status = "35";
                    outObj.message = "Check Authen false";
                    return Ok(outObj);
                }
              
                // The row to update is chosen by bodyObj.users. Arguments are positional, so their
                // order must match the USERS_UPDATE_PROFILE signature or values land in the wrong
                // fields.
                DataSet dsCheckUser = usersDataAccess.USERS_UPDATE_PROFILE(bodyObj.users,bodyObj.fullName, bodyObj.sex, bodyObj.address, bodyObj.provinceId, bodyObj.cardNumber, bodyObj.email, bodyObj.company, bodyObj.description, bodyObj.picture,
                    bodyObj.sexNeed, bodyObj.birthday, bodyObj.height, bodyObj.weight, bodyObj.work, bodyObj.serviceid, bodyObj.lookingFor);
                logger.Info("Call database USERS_UPDATE_PROFILE success:");
                // Only the first row of the first table is read; a null DataSet or an empty result
                // keeps "-1".
                if (dsCheckUser != null && dsCheckUser.Tables[0].Rows.Count > 0)
                {
                    outObj.status = dsCheckUser.Tables[0].Rows[0]["status"].ToString();
                    outObj.message = dsCheckUser.Tables[0].Rows[0]["message"].ToString();
                }

            }
            catch (Exception e)
            {
                // The exception detail goes only to the log.
                outObj.status = "-1";
                logger.Info("Err:" + e.ToString());
            }
            logger.Info("Responase to web: " + outObj.ToString());
            return Ok(outObj);
        }

    }
}
