/*
 * Returns the catalogue of interests for one language. It parses the JSON body, reuses the Redis
 * connection cached in memory under "redis" (or creates it), checks the caller's token against it,
 * then maps each row of USERS_GET_INTERESTS into the response list. Every outcome comes back as
 * HTTP 200, with the result in the body's status: "0" for rows found, "1" for no rows, "35" when
 * the token is rejected, and "-2" when Redis is unreachable or an exception occurs.
 */
using System;
using CommonObj;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        public IActionResult usersGetInterests([FromBody] dynamic sendData)

        {
            // Created before the try so that the catch block and the final return fill and send
            // the same object.
            usersInterestsList respone = new usersInterestsList();

            try
            {
                // The body is turned back into text and parsed as a JObject; a body that is not a
                // JSON object makes Parse throw, which ends in the catch as "-2".
                dynamic data = JObject.Parse(sendData.ToString());
                String language = Convert.ToString(data["language"]);
                // A missing or empty language falls back to "0" before it is logged and passed to
                // the query.
                if (String.IsNullOrEmpty(language))
                {
                    language = "0";
                }
                logger.Info("New request income usersGetInterests, language :" + language);
                String token = Convert.ToString(data["token"]);
                String channel = Convert.ToString(data["channel"]);

                String iIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String iPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String iPass = Common.GetValuesAppSetting("webConfig", "RedisPass");


                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // The cache entry "redis" is shared with the other userApi actions that cache
                // their connection; redis stays null when the entry is absent or has expired.
                memoryCache.TryGetValue("redis", out redis);


                if (redis == null)
                {
                    // The connection is evicted after two idle minutes and is kept for twelve
                    // months at most; Size counts against the cache's SizeLimit if one is
                    // configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                        Priority = CacheItemPriority.High
                    };
                    redis = new common.redisConnection(iIp, iPort, iPass);

                    // The result of this first connect is not checked here; the isConnet test
                    // below gives it one more attempt and reports the failure.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                if (!redis.isConnet())
                {
                    // A dropped connection gets one reconnect; if that fails, the request ends
                    // with "-2" and neither the token nor the database is touched.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        respone.status = "-2";
                        respone.message = "System Update";
                        logger.Info("confirmTicket response : " + respone);
                        return Ok(respone);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024,
                            Priority = CacheItemPriority.High
                        };
                        // Storing the entry again after a successful reconnect renews its
                        // expiration.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }




                // Token validation needs a live Redis connection, so it runs only after the
                // connection checks above.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                      logger.Info("Authen token false");
                        respone.status = "35";
                        respone.message = "Check Authen false";
                        return Ok(respone);

                }
                var ds = usersDataAccess.USERS_GET_INTERESTS(language);
                logger.Info("Call database USERS_GET_INTERESTS success:");
                // A null DataSet or an empty first table both give "1"; a DataSet with no tables
                // makes Tables[0] throw and ends as "-2".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    respone.status = "0";
                    respone.message = "Success";
                    // The array is sized to the row count, so element i matches row i; DBNull
                    // column values become empty strings through ToString.
                    respone.listInterests = new usersInterests[ds.Tables[0].Rows.Count];
                    
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        usersInterests interest = new usersInterests();
                        interest.id = ds.Tables[0].Rows[i]["id"].ToString();
                        interest.code = ds.Tables[0].Rows[i]["code"].ToString();
                        interest.name = ds.Tables[0].Rows[i]["name"].ToString();
                        interest.picture = ds.Tables[0].Rows[i]["PICTURE"].ToString();
                        respone.listInterests[i] = interest;
                    }
                }
                else
                {
                    respone.status = "1";
                    respone.message = "No data";
                }


            }
            catch (Exception ex)
            {
                // Any exception, including a missing column name, is logged at Info level and
                // reported as "-2" instead of being rethrown.
                logger.Info("usersGetInterests exception : " + ex.ToString());
                respone.status = "-2";
                respone.message = "System Update";
            }
            
            logger.Info("Responase to web: " + respone.ToString());
            return Ok(respone);
        }
    }
}
