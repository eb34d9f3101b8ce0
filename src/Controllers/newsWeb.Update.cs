/*
 * Updates an existing news item in the same order as the insert action. It parses the body, makes
 * sure the shared Redis connection in the memory cache is live, and verifies the token for the
 * caller's IP and channel. Then it calls the update procedure and returns only the status and
 * message from the procedure's first row.
 */
using CommonObj;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {


        [HttpPost]
        public IActionResult Update([FromBody] object sendData)
        {
            // "-1" remains the answer when an exception is thrown or the procedure returns no
            // rows.
            var responseObj = new responseObjUtil();
            responseObj.status = "-1";
            responseObj.message = "Err unknow";

            try
            {
                // The typed request supplies id, title, serviceid, content, description,
                // urlPicture and type for the update call.
                newsWebObjUpdateRequest request = JsonConvert.DeserializeObject<newsWebObjUpdateRequest>(sendData.ToString());
                logger.Info("New request income Update :" + request.ToString());

                var sendDataObj = JObject.Parse(sendData.ToString());

                // A missing key yields an empty string here, since Convert.ToString turns a null
                // token into "".
                string token = Convert.ToString(sendDataObj["token"]);
                string channel = Convert.ToString(sendDataObj["channel"]);
                string language = Convert.ToString(sendDataObj["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // Shares the "redis" entry with the other actions, so a connection built by any of
                // them is reused here.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // With a two-minute sliding and twelve-month absolute expiration, an idle
                    // connection leaves the cache after two minutes and is rebuilt on the next
                    // call.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12)).SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);

                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // A failed reconnect ends the request with status "-2" and skips both
                    // authentication and the update.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseObj.status = "-2";
                        responseObj.message = "System Update";
                        logger.Info("confirmTicket response : " + responseObj.ToString());
                        return Ok(responseObj);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12)).SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);

                        // Storing the reconnected object again restarts its expiration windows.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                // A rejected token returns status "35" without touching the database.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis,logger))
                {
                    logger.Info("Authen token false");
                    responseObj.status = "35";
                    responseObj.message = "Check Authen false";
                    return Ok(responseObj);
                }


                var res = newsWebDataAccess.web_news_update(request.id, request.title, request.serviceid, request.content, request.description, request.urlPicture,request.type  );
                logger.Info("Call database Update success:" );
                if (res != null & res.Tables[0].Rows.Count > 0)
                {
                    // Unlike the insert action, no id is copied back; the reply carries only
                    // status and message.
                    responseObj.status = res.Tables[0].Rows[0]["status"].ToString();
                    responseObj.message = res.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the client still gets a 200 with the
                // last status set.
                logger.Info("Err:" + ex.ToString());
            }

            logger.Info("Responase to web: " + responseObj.ToString());
            return Ok(responseObj);
        }

       
    }
}
