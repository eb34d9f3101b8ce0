/*
 * Creates a news item from a POST body. The body is read twice: as a typed request for the insert
 * fields, and as raw JSON for token, channel and language. Next the shared Redis connection in the
 * memory cache is made live, then the caller's token is checked, and only then is the insert
 * procedure called. Every outcome returns HTTP 200 with a status string in the body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {
        /// <summary>
        /// Shared by every action of this partial class; the entry under the key "redis" holds the
        /// one connection they all reuse.
        /// </summary>
        private Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache;
        /// <summary>
        /// Static, so one logger named after the declaring controller type serves all the partial
        /// files.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [HttpPost]
        public IActionResult Insert([FromBody] object sendData)
        {
            // Stays at "-1" unless a later step overwrites it. An exception, or a procedure result
            // with no rows, leaves this default in the reply.
            ResfullApi.Models.newsObjResponse res = new ResfullApi.Models.newsObjResponse
            {
                status = "-1",
                message = "Err unknow"
            };

            try
            {
                ResfullApi.Models.newsWebObjRequest dataClient = JsonConvert.DeserializeObject<ResfullApi.Models.newsWebObjRequest>(sendData.ToString());
                logger.Info("New request income news_insert :" + dataClient.ToString());

                // A missing key yields an empty string, because Convert.ToString turns a null
                // token into "". That is why an absent language falls back to "0".
                JObject json = JObject.Parse(sendData.ToString());
                string value, corpId, lang;
                value = System.Convert.ToString(json["token"]);
                corpId = System.Convert.ToString(json["channel"]);
                lang = System.Convert.ToString(json["language"]);
                if (string.IsNullOrEmpty(lang)) lang = "0";

                string TokenIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string TokenPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string TokenPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                //get ip conect

                CommonObj.common.redisConnection redis;
                // On a miss, redis stays null and a new connection is built below. The result of
                // that first connect is not checked there but by the isConnet test that follows.
                memoryCache.TryGetValue("redis", out redis);

                if (redis == null)
                {
                    // The entry expires after two minutes without a read or after twelve months,
                    // whichever comes first. For example, a connection read every minute survives,
                    // while one idle for three minutes is dropped and rebuilt on the next request.
                    Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions cacheEntryOptions =
                     new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(System.DateTimeOffset.Now.AddMonths(12))
                      .SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High)
                      .SetSlidingExpiration(System.TimeSpan.FromMinutes(2))
                      .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(TokenIp, TokenPort, TokenPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // One reconnect attempt is made; if it fails, the request ends with status "-2"
                // before any token check.
                if (!(redis.isConnet()))
                {
                    if (!(redis.connet()))
                    {
                        logger.Info("Connect to redis false");
                        res.status = "-2";
                        res.message = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }

                    Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions cacheEntryOptions =
                        new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions()
                         .SetAbsoluteExpiration(System.DateTimeOffset.Now.AddMonths(12))
                         .SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High)
                         .SetSlidingExpiration(System.TimeSpan.FromMinutes(2))
                         .SetSize(1024);

                    // Storing the entry again after a successful reconnect restarts its expiration
                    // windows.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // Needs the connected redis instance, which is why the connection steps come
                // first. A failed check returns status "35" and the insert never runs.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, value, corpId, redis, logger))
                {
                    logger.Info("Authen token false");
                    res.status = "35";
                    res.message = "Check Authen false";
                    return Ok(res);
                }

                DataSet ds = ResfullApi.Models.newsWebDataAccess.web_news_insert(dataClient.title, dataClient.serviceid, dataClient.content, dataClient.description, dataClient.urlPicture);
                logger.Info("Call database news_insert success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Status, message and the new newsId come from the first row of the first
                    // table only.
                    res.status = ds.Tables[0].Rows[0]["status"].ToString();
                    res.message = ds.Tables[0].Rows[0]["message"].ToString();
                    res.newsId=ds.Tables[0].Rows[0]["newsId"].ToString();
                }
            }
            catch (System.Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + res.ToString());
            return Ok(res);
        }
    }
}
