/*
 * Serves the topic list. It reads language and serviceId from the JSON body and logs a copy of the
 * request with the token removed. It then makes sure the shared Redis connection is cached and
 * connected, checks the token, and maps the rows of USERS_GET_TOPIC into usersTopic entries. The
 * file also declares the memoryCache and logger fields that the other userApi endpoints in this
 * partial class use. Status values follow the scheme of "0" for rows, "1" for none, "35" for a
 * rejected token and "-2" for Redis failure or an exception.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System.Data;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Hosting;
using System.IO.Compression;
using Microsoft.Net.Http.Headers;
using System.Text.Encodings.Web;
using System.Security.Claims;
using System.Net.Http;
using Microsoft.Extensions.Caching.Memory;
using CommonObj;
using System.Collections.Generic;
using log4net;

namespace ApiProcess.Controllers
{
    public partial class userApi : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// Every userApi endpoint reads and stores the "redis" connection entry through this one
        /// field.
        /// </summary>
        private IMemoryCache memoryCache;
        /// <summary>
        /// Static, so one log4net logger, named after the declaring type, is shared by all requests
        /// and by every partial file of userApi.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Here the body is bound as dynamic; ToString still yields the JSON text, which is parsed
        /// again into a JObject.
        /// </summary>
        public IActionResult usersGetTopic([Microsoft.AspNetCore.Mvc.FromBody] dynamic sendData)
        {
            ResfullApi.Models.usersTopicList json = new ResfullApi.Models.usersTopicList();

            try
            {
                dynamic obj = JObject.Parse(sendData.ToString());

                string language = Convert.ToString(obj["language"]);
                string serviceId = Convert.ToString(obj["serviceId"]);

                if (string.IsNullOrEmpty(language)) language = "0";

                // The log copy is a deep clone, so removing "token" from it leaves obj intact for
                // the token read just below.
                JObject logData = (JObject)obj.DeepClone();
                logData.Remove("token");
                logger.Info("New request income usersGetTopic :" + logData.ToString());

                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);

                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;

                // A cache miss leaves redis null, which is what the next test checks.
                memoryCache.TryGetValue("redis", out redis);

                if (redis == null)
                {
                    // Fluent setters giving the same options the other endpoints use: high
                    // priority, two-minute sliding expiry, twelve-month absolute expiry and size
                    // 1024.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetPriority(CacheItemPriority.High)
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    redis = new common.redisConnection(RedisIp, RedisPort, RedisPass);

                    redis.connet();

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // One reconnect attempt is made; if it fails, the request ends with "-2" without
                // reaching the token check or the database.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");

                        json.status = "-2";
                        json.message = "System Update";

                        logger.Info("confirmTicket response : " + json.ToString());

                        return Ok(json);

                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetPriority(CacheItemPriority.High)
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                        // Storing the object again after reconnecting renews its cache entry.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                // checkToken uses the Redis connection verified just above, so this check must
                // stay after the connection block; a failure answers "35".
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");

                    json.status = "35";
                    json.message = "Check Authen false";

                    return Ok(json);
                }

                DataSet getData;

                getData = ResfullApi.Models.usersDataAccess.USERS_GET_TOPIC(language, serviceId);

                logger.Info("Call database usersGetProvice success:");

                // Testing for null first keeps Tables[0] from being read on a null DataSet; an
                // empty first table is reported as "1".
                if (getData != null && getData.Tables[0].Rows.Count > 0)
                {
                    json.status = "0";
                    json.message = "Success";
                    json.listTopic = new ResfullApi.Models.usersTopic[getData.Tables[0].Rows.Count];

                    // Each row's id, code and name are copied with ToString, so a DBNull value
                    // becomes an empty string rather than an error.
                    for (int i = 0; i < getData.Tables[0].Rows.Count; i++)
                    {
                        ResfullApi.Models.usersTopic json1 = new ResfullApi.Models.usersTopic();

                        json1.id = getData.Tables[0].Rows[i]["id"].ToString();
                        json1.code = getData.Tables[0].Rows[i]["code"].ToString();
                        json1.name = getData.Tables[0].Rows[i]["name"].ToString();

                        json.listTopic[i] = json1;
                    }

                }
                else
                {
                    json.status = "1";
                    json.message = "No data";

                }
            }
            catch (Exception ex)
            {
                // The full exception text is logged and status becomes "-2"; any listTopic entries
                // already filled before the failure stay in the response.
                logger.Error("usersGetTopic error: " + ex.ToString());

                json.status = "-2";
                json.message = "System Update";
            }
            // Reached on the success, no-data and exception paths; the early returns for Redis or
            // token failure skip this log.
            logger.Info("Responase to web: " + json.ToString());

            return Ok(json);
        }
    }
}
