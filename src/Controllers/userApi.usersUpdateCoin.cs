/*
 * Changes a user's coins. The body is read twice: once as a typed usersObjCoin for userId, coin,
 * type and tranCode, and once as a JObject for token and channel. The shared Redis connection is
 * taken from the memory cache, or created or reconnected. checkToken then validates the caller and
 * also hands back the token's tokenObj, which drives an ownership check for USER-role callers.
 * Only after both checks does USERS_UPDATE_COIN run, and the first row of its result supplies
 * status and message. Status "-2" means Redis was unreachable, "35" a rejected token or ownership,
 * and "-1" an error or empty result. Every path answers HTTP 200.
 */
using System;
using System.Net.Http;
using Microsoft.AspNetCore.Mvc;
using CommonObj;
using log4net;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersUpdateCoin([FromBody] dynamic sendData)
        {
            // This stays the reply when the procedure yields no row or an exception is caught.
            responseObjUtil rs = new responseObjUtil();
            rs.status = "-1";
            rs.message = "Err unknow";
            try
            {
                // A body that cannot be deserialized into usersObjCoin throws here and is answered
                // with "-1".
                usersObjCoin obj = JsonConvert.DeserializeObject<usersObjCoin>(sendData.ToString());
                logger.Info("New request income usersUpdateCoin :" + obj.ToString());
                JObject objSend = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(objSend["token"]);
                string channel = Convert.ToString(objSend["channel"]);
                string language = Convert.ToString(objSend["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                string redisIP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string remoteIp = Request.HttpContext.Connection.RemoteIpAddress.ToString();
                common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                // The first request creates the connection and caches it under "redis". The entry
                // slides out after two minutes without use, within a twelve-month cap.
                if (redis == null)
                {
                    // Key not in cache, so get data.
                    MemoryCacheEntryOptions cacheEntryOptions;
                    cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                      // Keep in cache for this time, reset time if accessed.
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      // Set cache entry size by extension method.
                      .SetSize(1024)
                      // Set cache item priority
                      .SetPriority(CacheItemPriority.High);

                    redis = new common.redisConnection(redisIP, redisPort, redisPass);
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                
                // A dropped cached connection gets one reconnect attempt. Failure answers "-2"
                // before the token is checked.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        rs.status = "-2";
                        rs.message = "System Update";
                        logger.Info("confirmTicket response : " + rs.ToString());
                        return Ok(rs);
                    }
                    else
                    {
                        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                          .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                          // Keep in cache for this time, reset time if accessed.
                          .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                          // Set cache entry size by extension method.
                          .SetSize(1024)
                          // Set cache item priority
                          .SetPriority(CacheItemPriority.High);
                        // Save data in cache.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;
                // This overload fills tokenObj through ref. If checkToken leaves it null, the
                // ownership check below is skipped.
                if (!common.CommonFunction.checkToken(remoteIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    rs.status = "35";
                    rs.message = "Check Authen false";
                    return Ok(rs);
                }
                // a user's token moves only its own coins: userId is its login or its id
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.users != obj.userId)
                {
                    // The token's login is looked up with "-1" as the second argument, and the
                    // caller passes only when the first row's id equals obj.userId. For example, a
                    // token for login "u1" whose id is "42" may send userId "u1" (matched above)
                    // or "42" (matched here), but "43" is refused with "35".
                    DataSet owner = usersDataAccess.USERS_GET_STATUS(tokenObj.users, "-1");
                    // A null DataSet or a missing row counts as a failed check, just like a
                    // different id.
                    if (owner == null || owner.Tables[0].Rows.Count == 0 || owner.Tables[0].Rows[0]["id"].ToString() != obj.userId)
                    {
                        logger.Info("Authen token false");
                        rs.status = "35";
                        rs.message = "Check Authen false";
                        return Ok(rs);
                    }
                }
                // coin, type and tranCode are passed exactly as they came in the body; how they
                // change the balance is decided by the procedure.
                DataSet ds = usersDataAccess.USERS_UPDATE_COIN(obj.userId, obj.coin, obj.type, obj.tranCode);
                logger.Info("Call database USERS_UPDATE_COIN success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    rs.status = ds.Tables[0].Rows[0]["status"].ToString();
                    rs.message = ds.Tables[0].Rows[0]["message"].ToString();
                }

            }
            catch (Exception e)
            {
                // The exception text is only logged; the reply keeps its last message.
                rs.status = "-1";
                logger.Info("Err:"+ e.ToString());
            }
            logger.Info("Responase to web: " + rs.ToString());
            return Ok(rs);
        }
    }
}
