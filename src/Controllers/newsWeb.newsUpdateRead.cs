/*
 * Handles a POST that passes a user, service and news id to the data layer's sv_news_up_read call,
 * and returns the status and message it produces. The body is read through a dynamic JObject and
 * logged with the token masked by maskTokenForLog. The data layer is called only after the Redis
 * connection cached under "redis" is ready and the token check has passed.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using log4net;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {
        
        [HttpPost]
        public IActionResult newsUpdateRead([FromBody] dynamic sendData)
        {
            CommonObj.common.redisConnection redis;
            // Status "-1" is returned when any exception is thrown and when the result is empty.
            var responese = new ResfullApi.Models.responseObjUtil();
            responese.status = "-1";
            responese.message = "Err unknow";
            try
            {
                logger.Info("New request income newsUpdateRead :" + maskTokenForLog(sendData.ToString()));
                // jsonV is dynamic, so lookups such as jsonV.users are resolved by the JObject at
                // run time against those exact key names.
                dynamic jsonV = JObject.Parse(sendData.ToString());
                String userName = Convert.ToString(jsonV.users);
                String serviceId = Convert.ToString(jsonV.serviceId);
                String newsID = Convert.ToString(jsonV.NEWS_ID);
                String language = Convert.ToString(jsonV.language);
                if (string.IsNullOrEmpty(language))
                    language = "0";
                String token = Convert.ToString(jsonV.token);
                String channel = Convert.ToString(jsonV.channel);
                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // A null RemoteIpAddress makes the ToString call below throw, and the request ends
                // in the catch with status "-1".
                var clientIp = HttpContext.Connection.RemoteIpAddress;
                String clientIPAddress = clientIp.ToString();
                // On a cache miss a new connection is created, connected and stored, and its first
                // connect result is settled by the isConnet check below.
                if(!memoryCache.TryGetValue("redis", out redis))
                {
                    var cacheEntryOptions = new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions()
                          .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                          .SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024).SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect attempt; failure returns status "-2",
                // and success stores the entry again with fresh expiry timers.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responese.status = "-2";
                        responese.message = "System Update";
                        logger.Info("confirmTicket response : " + responese.ToString());
                        return Ok(responese);
                    }
                    else
                    {
                        var cacheEntryOptions = new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions()
                         .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                         .SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024).SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                // The token is checked against Redis before the database is called; a failed check
                // returns status "35".
                if (!CommonObj.common.CommonFunction.checkToken(clientIPAddress, token, channel, redis, logger))
                {

                    logger.Info("Authen token false");
                    responese.status = "35";
                    responese.message = "Check Authen false";
                    return Ok(responese);
                }
                DataSet ds = ResfullApi.Models.newsWebDataAccess.sv_news_up_read(userName, serviceId, newsID);
                logger.Info("Call database sv_news_up_read success:");
                // Status and message come from the first row of the first table; a null or empty
                // result leaves the preset "-1".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    responese.status = ds.Tables[0].Rows[0]["status"].ToString();
                    responese.message = ds.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch(Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + responese.ToString());
            return Ok(responese);
        }

        /// <summary>
        /// Masks the token with a regex on the raw text, so it also works on bodies that are not
        /// valid JSON, and null or empty input is returned as is. Spacing around the colon is
        /// dropped in the output, so "token" : "abc" becomes "token":"***".
        /// </summary>
        private static string maskTokenForLog(string requestText)
        {
            if (string.IsNullOrEmpty(requestText))
                return requestText;
            return Regex.Replace(requestText, "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\"");
        }
    }

}
