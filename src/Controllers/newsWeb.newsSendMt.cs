/*
 * Handles a POST that passes a user, service and news id to the data layer's sv_news_sendMT call,
 * and returns the status and message it produces. Like the other newsWeb actions, it masks the
 * token in the log, reuses or rebuilds the Redis connection cached under "redis", and checks the
 * token before any database work. Every outcome, including an exception, is returned as HTTP 200
 * with the status in the body.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using log4net;

using ResfullApi.Models;
using CommonObj;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {

        [HttpPost]
        public IActionResult newsSendMt([FromBody] object sendData)
        {
            // Status "-1" stays in place if anything throws or if the data layer returns no rows.
            responseObjUtil res = new responseObjUtil();
            res.status = "-1";
            res.message = "Err unknow";
            try
            {
                // The regex keeps the captured "token":" prefix and replaces only the value, so
                // "token": "abc" is logged as "token": "***"; the unmasked text is still parsed
                // below.
                logger.Info("New request income newsUpdateRead :" + System.Text.RegularExpressions.Regex.Replace(sendData.ToString(), "(\"token\"\\s*:\\s*\")[^\"]*\"", "$1***\""));

                Newtonsoft.Json.Linq.JObject requestData = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                String userId = Convert.ToString(requestData["users"]);
                String serviceId = Convert.ToString(requestData["serviceId"]);
                String id = Convert.ToString(requestData["NEWS_ID"]);
                String language = Convert.ToString(requestData["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                String token = Convert.ToString(requestData["token"]);

                String redConnectionString = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                String redPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String channel = Convert.ToString(requestData["channel"]);
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;

                // On a cache miss a fresh connection is built and stored; whether its first
                // connect succeeded is settled by the isConnet check that follows.
                if (memoryCache.TryGetValue("redis", out redis) == false)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetSize(1024)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High);
                    redis = new common.redisConnection(redConnectionString, redPort, redPass);
                    redis.connet();
                    
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A cached connection that has dropped gets one reconnect attempt; on failure the
                // caller gets status "-2", and on success the entry is stored again with fresh
                // timers.
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        res.status = "-2";
                        res.message = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                           .SetSize(1024)
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetPriority(CacheItemPriority.High);

                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                // The check uses the client IP, token, channel and the Redis connection; a false
                // result returns status "35" before the database is called.
                Boolean checkT = common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                if (checkT == false)
                {
                    logger.Info("Authen token false");

                    res.status = "35";
                    res.message = "Check Authen false";
                    return Ok(res);
                }

                DataSet ds = newsWebDataAccess.sv_news_sendMT(userId, serviceId, id);
                logger.Info("Call database sv_news_up_read success:");
                // Status and message are copied from the first row of the first table, so the
                // caller receives whatever values the database procedure returns.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    res.status = ds.Tables[0].Rows[0]["status"].ToString();
                    res.message = ds.Tables[0].Rows[0]["message"].ToString();

                }

            }
            catch (Exception e)
            {
                logger.Info("Err:" + e.ToString());
            }

            logger.Info("Responase to web: " + res.ToString());
            return Ok(res);
        }

        
    }
}
