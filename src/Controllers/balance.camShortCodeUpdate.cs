/*
 * Updates a campaign short-code record from a JSON request. The body is read into string fields,
 * and missing values are replaced with "-1". Before any database work, the method makes sure there
 * is a live Redis connection and validates the caller's token through it. It then calls
 * balanceDataAccess.camScUpdate and returns the status and msg of the first row that comes back.
 * The Redis connection object is kept in the memory cache under the key "redis", so every request
 * and the other balance endpoints reading that key reuse one connection.
 */
using System;
using System.Diagnostics.Contracts;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using ResfullApi.Models.balance;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// Every exit returns HTTP 200, so callers tell success from failure only by responseCode
        /// and responseMessage in the body.
        /// </summary>
        public IActionResult camShortCodeUpdate([FromBody] dynamic sendData)
        {

            logger.Info("New request income camShortCodeUpdate :" + maskRequestToken(sendData));
            // The response starts as -1 / Err unknow, so any path that sets nothing else still
            // returns a defined error.
            CommonObj.model.Response response = new CommonObj.model.Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            try
            {
                // The body's text is parsed again so fields can be read by name. A body that is
                // not a JSON object throws here and ends in the catch with -2.
                var dataJson = JObject.Parse(sendData.ToString());

                string type = Convert.ToString(dataJson["type"]);
                string id = Convert.ToString(dataJson["id"]);
                string campaignId = Convert.ToString(dataJson["campaignId"]);
                string shortCodeId = Convert.ToString(dataJson["shortCodeId"]);
                string note = Convert.ToString(dataJson["note"]);
                string users = Convert.ToString(dataJson["users"]);

                // Empty or missing ids become "-1" before they reach the database, while note,
                // token and channel keep what was sent. For example, a body carrying only id 5
                // sends campaignId, shortCodeId, type and users as "-1".
                if (campaignId == null || campaignId == "") campaignId = "-1";   
                if (shortCodeId == null || shortCodeId == "") shortCodeId = "-1";
                if (id == null || id == "") id = "-1";
                if (type == null || type == "") type = "-1";
                if (users == null || users == "") users = "-1";

                string token = Convert.ToString(dataJson["token"]);
                string channel = Convert.ToString(dataJson["channel"]);
                string language = Convert.ToString(dataJson["language"]);

                if (language == null || language == "") language = "-1";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");          
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;

                // When no entry exists, TryGetValue leaves redis null, which sends control into
                // the creation branch.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry is evicted after two minutes without access, and after twelve
                    // months at most. The size is required when the cache has a size limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                     .SetSize(1024)
                                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                    .SetPriority(CacheItemPriority.High);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is ignored here. The isConnet check below
                    // gives a failed fresh connection one more attempt.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                // This test covers both a cached connection that has dropped since it was stored
                // and a new one whose first connect failed.
                if (!redis.isConnet())
                {

                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        // Without Redis the token cannot be checked, so the request stops with -2
                        // before touching the database.
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                         .SetSize(1024)
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetPriority(CacheItemPriority.High);                      

                        // Storing the reconnected object again renews its expiry timing.
                        memoryCache.Set("redis", redis , cacheEntryOptions);

                    }
                }
                CommonObj.model.tokenObj tokenObj = null;

                // checkToken needs the live redis object, so the connection steps must come first.
                // tokenObj is filled by reference but not read afterwards.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // For code 35 the message text is looked up in Redis by channel and language,
                    // so "-1" is passed when no language was sent.
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }


                // All eight arguments are strings, so their order must match camScUpdate's
                // parameters exactly; the compiler cannot catch a swap.
                DataSet ds = balanceDataAccess.camScUpdate(campaignId, shortCodeId, note, users, channel, language, id, type);
                logger.Info("Call database camShortCodeUpdate success:");
                // Only row 0 of the first table is read; its status and msg columns become the
                // response as text.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success camShortCodeUpdate not null");
                    response.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    // A null DataSet or an empty first table falls back to the initial -1 result.
                    logger.Info("Call database success camShortCodeUpdate is null");
                    response.responseCode = "-1";
                    response.responseMessage = "Err unknow";
                }

            }
            catch (Exception ex)
            {
                // Any failure in parsing, Redis setup or the database call ends here with -2, and
                // the full exception is logged.
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);


        }
    }


}
