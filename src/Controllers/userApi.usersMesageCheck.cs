/*
 * Answers a check on a single message identified by messageId, after authenticating the caller.
 * The request body is logged through common.CommonFunction.maskSecrets, and the token and channel
 * are read from it. The Redis connection is then taken from the shared memory cache or created,
 * with one reconnect attempt, and passed to CommonFunction.checkToken along with the client IP.
 * Only an accepted token leads to the USERS_MSG_CHECK call, whose first row supplies the reply's
 * status and message.
 */
using System;
using System.Security.Cryptography;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using ResfullApi.Models;
using CommonObj.common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Caching.Memory;


namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {

        [HttpPost]
        public IActionResult usersMesageCheck([FromBody] object sendData)
        {
            // Until the database answers, the reply holds status -1 and a generic error text.
            responseObjUtil objRes = new responseObjUtil();
            objRes.status = "-1";
            objRes.message = "Err unknow";

            try
            {

                var jobj = JObject.Parse(sendData.ToString());
                // messageId is the only body field passed to the database; the others serve
                // logging and authentication.
                string messageId = Convert.ToString(jobj["messageId"]);
                string language = Convert.ToString(jobj["language"]);
                if (string.IsNullOrEmpty(language)) { language="0"; };

                // Unlike the other handlers, this one does not build a copy with token removed;
                // the raw body text goes through maskSecrets before logging.
                logger.Info("New request income usersMesageCheck :" + common.CommonFunction.maskSecrets(sendData.ToString()));

                //get token atuhen
                string token = Convert.ToString(jobj["token"]);
                string channel = Convert.ToString(jobj["channel"]);

                //Get infomation redis
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                // A null remote address makes this line throw, which the catch turns into status
                // -1.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //Get Redis from memmory
                CommonObj.common.redisConnection redis;
                // The connection lives under the key "redis" shared with the other handlers of
                // this controller, so it is created at most once per cache lifetime.
                memoryCache.TryGetValue("redis", out redis);

                if (redis == null)
                {
                    // The sliding expiry of 2 * 60 seconds equals the 2 minutes used elsewhere,
                    // and the absolute limit is 12 months.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromSeconds(2 * 60))
                        .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // Connection failure is not reported here; the isConnet test below tries again
                    // and only then gives up with status -2.
                    redis.connet();

                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        objRes.status = "-2";
                        objRes.message = "System Update";
                        logger.Info("confirmTicket response : " + objRes.ToString());
                        return Ok(objRes);
                    }

                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromSeconds(2 * 60))
                        .SetSize(1024);

                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                // A rejected token stops the request with status 35, so USERS_MSG_CHECK never runs
                // for an unauthenticated caller.
                if(!CommonFunction.checkToken(clientIp, token, channel, redis,logger))
                {
                    logger.Info("Authen token false");
                    objRes.status = "35";
                    objRes.message = "Check Authen false";
                    return Ok(objRes);
                }



                DataSet dtResults = usersDataAccess.USERS_MSG_CHECK(messageId);
                logger.Info("Call database USERS_MSG_CHECK success:");
                // A DataSet without tables would throw at Tables[0] and end in the catch; an empty
                // table leaves the -1 defaults.
                if (dtResults != null && dtResults.Tables[0].Rows.Count > 0)
                {                  
                    objRes.status = dtResults.Tables[0].Rows[0]["status"].ToString();
                    objRes.message = dtResults.Tables[0].Rows[0]["message"].ToString();
                }



            }
            catch (Exception ex)
            {

                // The message is not changed in the catch, so it keeps its value from before the
                // exception.
                objRes.status = "-1";
                logger.Info(("Err:" + ex.ToString()));
            }

            logger.Info("Responase to web: " + objRes.ToString());
            return Ok(objRes);
        }
    }
}
