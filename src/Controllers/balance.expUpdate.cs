/*
 * Handles a JSON update request. It reads id, code, name, totalDay, min, max, note, type and
 * users, and replaces blank values with placeholders. It then reuses or reopens the Redis
 * connection cached in memoryCache under "redis" and validates the token for the client IP and
 * channel. The fields go to balanceDataAccess.expUpdate, and responseCode and responseMessage are
 * taken from the status and msg of the first result row. Each return statement sends HTTP 200, so
 * failures appear only as codes: -2 for Redis or exceptions, 35 for the token and -1 for an empty
 * result.
 */
using System;
using System.Data;
using CommonObj.common;
using CommonObj.model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using ResfullApi.Models.balance;
using static CommonObj.common.CommonFunction;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// sendData is bound as dynamic. Its ToString gives the JSON text of the body, which is
        /// parsed again below.
        /// </summary>
        public IActionResult expUpdate([FromBody] dynamic sendData)
        {
            logger.Info("New request income companyGetList :" + maskRequestToken(sendData));
            // The response stays -1 "Err unknow" unless a later branch decides the outcome.
            Response respon = new Response
            {
                responseCode = "-1",
                responseMessage = "Err unknow"
            };
            try
            {
                JObject jsonObj = JObject.Parse(sendData.ToString());
                // JSON keys land in differently named locals: id goes to transactionId, code to
                // portfolio and name to errorCode. The data call receives them in that order as
                // its first three arguments.
                string transactionId = Convert.ToString(jsonObj["id"]);
                string portfolio = Convert.ToString(jsonObj["code"]);
                string errorCode = Convert.ToString(jsonObj["name"]);
                string totalDay = Convert.ToString(jsonObj["totalDay"]);
                string min = Convert.ToString(jsonObj["min"]);
                string max = Convert.ToString(jsonObj["max"]);
                string note = Convert.ToString(jsonObj["note"]);
                string type = Convert.ToString(jsonObj["type"]);
                string users = Convert.ToString(jsonObj["users"]);
                // Each missing or empty field becomes -1, except min and max, which fall back to
                // the range 0 to 100000.
                if (string.IsNullOrEmpty(transactionId))
                    transactionId = "-1";
                if (string.IsNullOrEmpty(portfolio))
                    portfolio = "-1";
                if (string.IsNullOrEmpty(errorCode))
                    errorCode = "-1";
                if (string.IsNullOrEmpty(totalDay))
                    totalDay = "-1";
                if (string.IsNullOrEmpty(min))
                    min = "0";
                if (string.IsNullOrEmpty(max))
                    max = "100000";
                if (string.IsNullOrEmpty(note))
                    note = "-1";
                // type is read only by this update and is passed to the data layer between users
                // and min.
                if (string.IsNullOrEmpty(type))
                    type = "-1";
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                string token = Convert.ToString(jsonObj["token"]);
                string channel = Convert.ToString(jsonObj["channel"]);
                string language = Convert.ToString(jsonObj["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "-1";
                // The Redis settings come from the webConfig section. They are used only if no
                // cached connection exists yet.
                string redisip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisport = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redispass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // The cached connection is shared with the other balance actions, so reconnecting
                // here also affects them.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry expires after 2 minutes without use or after 12 months in total.
                    // Size 1024 counts against any size limit set on the cache.
                    var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                                         .SetPriority(CacheItemPriority.High)
                                                         .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                                         .SetSize(1024);
                    redis = new redisConnection(redisip, redisport, redispass);
                    // A failed first connect is not handled here. It is caught by the isConnet
                    // check that follows.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A connection that is down gets one retry. Success re-stores it in the cache, and
                // failure returns -2 "System Update" without touching the database.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        respon.responseCode = "-2";
                        respon.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + respon.ToString());
                        return Ok(respon);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                                         .SetPriority(CacheItemPriority.High)
                                                         .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                                         .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                tokenObj tokenObj = null;
                // The token must pass checkToken for this client IP and channel. If it does not,
                // code 35 is returned with a message read from Redis for the channel and language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {

                    logger.Info("Authen token false");
                    respon.responseCode = "35";
                    respon.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, respon.responseCode, language);
                    logger.Info("confirmTicket response : " + respon.ToString());
                    return Ok(respon);
                }

                // Argument order is id, code, name, totalDay, note, users, type, min, max, so
                // note, users and type come before the range.
                DataSet ds = balanceDataAccess.expUpdate(transactionId, portfolio, errorCode, totalDay, note, users, type, min, max);

                logger.Info("Call database expUpdate success:");
                // Only the first row is read: its status and msg columns become the response. A
                // null DataSet or no rows resets the response to -1 "Err unknow".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {

                    logger.Info("Call database success expUpdate not null");
                    respon.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    respon.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }

                else
                {
                    logger.Info("Call database success expUpdate is null");
                    respon.responseCode = "-1";
                    respon.responseMessage = "Err unknow";

                }

            }
            catch (Exception e)
            {
                // Exceptions from any step, including a body that fails to parse, are logged with
                // their stack trace and mapped to -2 "System upgrade".
                logger.Info("exception: " + e.ToString());
                respon.responseCode = "-2";
                respon.responseMessage = "System upgrade";

            }

            logger.Info("Responase to web: " + respon.ToString());
            return Ok(respon);
        }
    }
}
