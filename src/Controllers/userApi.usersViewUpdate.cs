/*
 * Passes two users, users and users_receved, together with serviceId to USERS_VIEW_UPDATE once the
 * caller's token is accepted. The Redis connection used by checkToken is shared with the other
 * userApi endpoints through the memory-cache key "redis"; it is created when missing and
 * reconnected once when dropped. The first row of the procedure's result supplies status and
 * message. Otherwise the reply is "-2" when Redis is unreachable, "35" for a rejected token, and
 * "-1" on error or no row, always with HTTP 200.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {

        [HttpPost]
        public IActionResult usersViewUpdate([FromBody] dynamic sendData)
        {

            // These defaults stay in place if the procedure returns no row or an exception is
            // caught.
            var response = new ResfullApi.Models.responseObjUtil();
            response.status = "-1";
            response.message = "Err unknow";

            try
            {

                var data = JObject.Parse(sendData.ToString());
                var users = Convert.ToString(data["users"]);
                var serviceId = Convert.ToString(data["serviceId"]);
                // The value of users_receved, under that spelling, becomes the third procedure
                // argument.
                var id = Convert.ToString(data["users_receved"]);

                var language = Convert.ToString(data["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";

                // Logging uses a deep copy with the token removed. data still holds the token for
                // the read below; removing it from data itself would leave token empty for
                // checkToken.
                JObject logData = data.DeepClone();
                logData.Remove("token");
                logger.Info("New request income usersViewUpdate :" + logData.ToString());

                var token = Convert.ToString(data["token"]);
                var channel = Convert.ToString(data["channel"]);

                var redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = null;
                memoryCache.TryGetValue<CommonObj.common.redisConnection>("redis", out redis);
                // A new connection is made and cached only when no entry exists or it has expired.
                if (redis == null)
                {
                    // Key not in cache, so get data.
                    var cacheOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                // One reconnect attempt for a dropped connection; failure ends the request with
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
                        var cacheOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheOptions);
                    }
                }



                // A rejected token ends the request with "35", and USERS_VIEW_UPDATE is not
                // called.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }


                DataSet dsResult = ResfullApi.Models.usersDataAccess.USERS_VIEW_UPDATE(users, serviceId, id);
                logger.Info("Call database USERS_VIEW_UPDATE success:");
                // A null DataSet or an empty first table leaves the "-1" defaults.
                if (dsResult != null && dsResult.Tables[0].Rows.Count > 0)
                {
                    response.status = dsResult.Tables[0].Rows[0]["status"].ToString();
                    response.message = dsResult.Tables[0].Rows[0]["message"].ToString();
                }

            }
            catch (Exception err)
            {
                // The exception text is logged only; the reply keeps its message.
                response.status = "-1";
                logger.Info("Err:" + err.ToString());
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }

    }
}
