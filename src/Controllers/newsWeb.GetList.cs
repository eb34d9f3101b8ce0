/*
 * Serves a list of news items for a POST body. The body is deserialized into newsObjGetRequest for
 * the query filters and also parsed as a JObject for token, channel and language. Before querying,
 * it takes a Redis connection kept in the memory cache under the key redis, reconnects it if it
 * has dropped, and checks the caller with CommonFunction.checkToken. Only then does
 * newsWebDataAccess.web_news_get run, and each row is copied into a newsWebObj. GetLotteryList in
 * the same class uses the same redis cache entry, so a connection made by either one serves both.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System.Data;
using ResfullApi.Models;
using ResfullApi;
using Newtonsoft.Json;
using System.Net.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using log4net;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {

        [HttpPost]
        public IActionResult GetList([FromBody] dynamic sendData)
        {
            // These defaults stay in the reply if an exception is thrown before another status is
            // set, because the catch block only logs.
            newsWebObjGetResponse objresponse = new newsWebObjGetResponse();
            objresponse.status = "-1";
            objresponse.message = "Err unknow";
            // top defaults to -1 and is replaced only when the request carries a non-empty top.
            string top = "-1";
            try
            {
                // The body is read twice: the filters come from the typed object, while token,
                // channel and language come from the JObject.
                newsObjGetRequest obj = JsonConvert.DeserializeObject<newsObjGetRequest>(sendData.ToString()); //newsObjGetRequest
                logger.Info("New request income Get :" + obj.ToString());
                if (!String.IsNullOrEmpty(obj.top)) top = obj.top;
                dynamic json = JObject.Parse(sendData.ToString());
                
                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);
                string language = Convert.ToString(json["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                
                CommonObj.common.redisConnection redis;
                // On a miss a connection is created, one connect attempt is made with its result
                // ignored, and the object is cached; the isConnet check below retries if that
                // attempt failed.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // The entry lives at most 12 months but is evicted after 2 minutes without a
                    // read, and the next request then builds a new connection.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(new DateTimeOffset(DateTime.Now.AddMonths(12)))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection that has dropped gets one reconnect attempt. Failure returns
                // -2 System Update, and success stores the same object again, which restarts its
                // expiration.
                if (redis.isConnet() == false)
                {

                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        objresponse.status = "-2";
                        objresponse.message = "System Update";
                        logger.Info("confirmTicket response : " + objresponse.ToString());
                        return Ok(objresponse);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(new DateTimeOffset(DateTime.Now.AddMonths(12)))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }

                }

                // A failed token check returns 35 before any database access.
                if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {
                    logger.Info("Authen token false");
                    objresponse.status = "35";
                    objresponse.message = "Check Authen false";
                    return Ok(objresponse);
                }

                // All filters come from the typed request, and top is the only one given a default
                // here.
                DataSet dsR = newsWebDataAccess.web_news_get(obj.serviceid, obj.status, obj.date, obj.id, top, obj.isGetContent);

                logger.Info("Call database Get success:");

                // Tables[0] is read only when dsR is not null. A DataSet without tables throws
                // here, and the caught exception leaves status -1 in the reply.
                if (dsR != null && dsR.Tables[0].Rows.Count > 0)
                {
                    objresponse.status = "0";
                    objresponse.message = "Success";
                    objresponse.listNewsWeb = new newsWebObj[dsR.Tables[0].Rows.Count];
                    for (int i = 0; i < dsR.Tables[0].Rows.Count; i++)
                    {
                        newsWebObj newObj = new newsWebObj();
                        newObj.id = dsR.Tables[0].Rows[i]["id"].ToString();
                        newObj.serviceid = dsR.Tables[0].Rows[i]["serviceid"].ToString();
                        // The newsStatus column fills status. A database NULL in any column
                        // becomes an empty string.
                        newObj.status = dsR.Tables[0].Rows[i]["newsStatus"].ToString();
                        newObj.title = dsR.Tables[0].Rows[i]["title"].ToString();
                        newObj.content = dsR.Tables[0].Rows[i]["content"].ToString();
                        newObj.description = dsR.Tables[0].Rows[i]["description"].ToString();
                        newObj.urlPicture = dsR.Tables[0].Rows[i]["urlPicture"].ToString();
                        newObj.sysdate = dsR.Tables[0].Rows[i]["vsysdate"].ToString();
                        objresponse.listNewsWeb[i] = newObj;
                    }
                }
                else
                {
                    objresponse.status = "1";
                    objresponse.message = "No data";
                }

            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            // The success, no-data and exception paths all log here; the early returns above skip
            // this line.
            logger.Info("Responase to web: " + objresponse.ToString());
            return Ok(objresponse);
        }
    }
}
