/*
 * A web API controller with three POST actions that insert, update and list SMS news records. Each
 * action reads the raw JSON body twice, once into a typed request object and once as a JObject for
 * token, channel and language. It then takes a shared Redis connection from the in-memory cache
 * under the key "redis", creating or reconnecting it as needed, and checks the token against it.
 * Only after that does it call newsSmsDataAccess and copy the first table of the returned DataSet
 * into the response. Every path returns HTTP 200, and the outcome is carried in the body's status
 * field: "-1" for unknown errors and exceptions, "-2" when Redis cannot be reached, "35" when the
 * token is rejected.
 */
#pragma warning disable 1591

using CommonObj;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Data;

namespace ApiProcess.Controllers
{ //namespace ApiProcess.Controllers
    /// <summary>
    /// The [controller] and [action] tokens take the class and method names, so the routes are
    /// api/newsSms/Insert/data, api/newsSms/Update/data and api/newsSms/GetList/data.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public class newsSms : ControllerBase
    {
        /// <summary>
        /// Cache that holds the Redis connection object under the key "redis"; all three actions
        /// read it and write it back, so they share one connection for as long as the entry lives
        /// in this cache.
        /// </summary>
        private IMemoryCache memoryCache;
        public newsSms(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }

        /// <summary>
        /// Static, so one logger is shared by every controller instance created per request.
        /// </summary>
        static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(newsSms));

        /// <summary>
        /// Authenticates the caller, then inserts one news record and returns the status, message
        /// and newsId from the first row the database sends back.
        /// </summary>
        [HttpPost]
        public IActionResult Insert([FromBody] object sendData)
        {
            // These defaults are what the caller receives if an exception is thrown or the
            // database returns no rows.
            newsObjResponse response = new newsObjResponse();
            response.status = "-1";
            response.message = "Err unknow";
            try
            {
                // objResponse holds the deserialized request body; its title, serviceid, content
                // and dateSend fields feed the insert below.
                newsSmsObjRequest objResponse = JsonConvert.DeserializeObject<newsSmsObjRequest>(sendData.ToString());

                logger.Info("New request income news_insert :" + objResponse.ToString());

                //Check token authen
                JObject pparams = JObject.Parse(sendData.ToString());
                // Convert.ToString turns a missing key (a null token) into an empty string rather
                // than throwing, so an absent token reaches checkToken as "".
                String token = Convert.ToString(pparams["token"]);
                String channel = Convert.ToString(pparams["channel"]);
                String lang = Convert.ToString(pparams["language"]);
                // A missing or empty language falls back to "0".
                if (String.IsNullOrEmpty(lang)) lang = "0";
                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //Connect to redis
                common.redisConnection redis;
                // TryGetValue leaves redis null when the entry was never set or has been evicted,
                // which sends control into the creation branch.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry is dropped after 2 minutes without access and after 12 months at
                    // most; SetSize(1024) only matters if the cache was configured with a size
                    // limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);

                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked here; the isConnet test
                    // right below retries once if it failed.
                    redis.connet();

                    // The connection is cached even when the connect failed, so the next request
                    // reuses the object and tries to reconnect it instead of building a new one.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // Covers both a fresh object whose first connect failed and a cached connection
                // that has dropped since it was stored.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        // A second failed connect ends the request with status "-2" before any
                        // token check or database call.
                        logger.Info("Connect to redis false");
                        response.status = "-2";
                        response.message = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                        // Setting the same object again renews the entry and restarts its sliding
                        // and absolute expiration after a successful reconnect.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                // The token is checked against Redis together with the client IP and channel; a
                // rejection ends the request with status "35" and no database call.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }

                DataSet result = newsSmsDataAccess.sms_news_insert(objResponse.title, objResponse.serviceid, objResponse.content,objResponse.dateSend);
                logger.Info("Call database news_insert success:");

                // Only the first row of the first table is read. A DataSet with no tables makes
                // Tables[0] throw, and the catch below leaves the default "-1" in place.
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    // Status and message come straight from the database row, so what they mean is
                    // defined by the insert procedure and not by this controller.
                    response.status = result.Tables[0].Rows[0]["status"].ToString();
                    response.message = result.Tables[0].Rows[0]["message"].ToString();
                    response.newsId = result.Tables[0].Rows[0]["newsId"].ToString();
                }
            }
            catch (Exception ex)
            {

                // Any failure, including bad JSON or a missing column, is only logged; the
                // response keeps whatever fields were set before the throw.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }

        /// <summary>
        /// Same flow as Insert, but it passes the record id and type to the update call and returns
        /// only status and message, with no newsId.
        /// </summary>
        [HttpPost]
        public IActionResult Update([FromBody] object sendData)
        {
            responseObjUtil response = new responseObjUtil();
            response.status = "-1";
            response.message = "Err unknow";
            try
            {
                newsSmsObjUpdateRequest objResponse = JsonConvert.DeserializeObject<newsSmsObjUpdateRequest>(sendData.ToString());

                logger.Info("New request income Update :" + objResponse.ToString());

                //Check token authen
                JObject pparams = JObject.Parse(sendData.ToString());
                String token = Convert.ToString(pparams["token"]);
                String channel = Convert.ToString(pparams["channel"]);
                String lang = Convert.ToString(pparams["language"]);
                if (String.IsNullOrEmpty(lang)) lang = "0";
                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //Connect to redis
                common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);

                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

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
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }

                // id selects the record to change, and type is passed through to the data layer
                // with the other fields.
                DataSet result = newsSmsDataAccess.sms_news_update(objResponse.id,objResponse.title, objResponse.serviceid, objResponse.content, objResponse.dateSend, objResponse.type);
                logger.Info("Call database Update success:");

                // As in Insert, the database row decides the status; if no row comes back, the
                // default "-1" is what the caller receives.
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    response.status = result.Tables[0].Rows[0]["status"].ToString();
                    response.message = result.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception ex)
            {

                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }

        /// <summary>
        /// Same authentication flow, then reads news filtered by serviceid, status, date, id and
        /// top, and returns them as an array.
        /// </summary>
        [HttpPost]
        public IActionResult GetList([FromBody] object sendData)
        {
            newsSmsObjGetResponse response = new newsSmsObjGetResponse();
            response.status = "-1";
            response.message = "Err unknow";
            try
            {
                newsObjGetRequest objResponse = JsonConvert.DeserializeObject<newsObjGetRequest>(sendData.ToString());

                logger.Info("New request income Get :" + objResponse.ToString());

                //Check token authen
                JObject pparams = JObject.Parse(sendData.ToString());
                String token = Convert.ToString(pparams["token"]);
                String channel = Convert.ToString(pparams["channel"]);
                String lang = Convert.ToString(pparams["language"]);
                if (String.IsNullOrEmpty(lang)) lang = "0";
                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //Connect to redis
                common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);

                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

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
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }

                // All five filters are passed as received; how empty values or top are treated is
                // up to the data layer.
                DataSet result = newsSmsDataAccess.sms_news_get(objResponse.serviceid, objResponse.status, objResponse.date, objResponse.id, objResponse.top);
                logger.Info("Call database Get success:");

                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    // Here the controller sets success itself instead of reading it from the row:
                    // any non-empty result gives "0".
                    response.status = "0";
                    response.message = "Success";
                    // The array is sized to the row count, so its slots line up one to one with
                    // the rows filled by the loop.
                    response.listNewsSms = new newsSmsObj[result.Tables[0].Rows.Count];
                    for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                    {
                        newsSmsObj newsSmsObj = new newsSmsObj();
                        // DBNull.ToString() returns an empty string, so a NULL column becomes ""
                        // in the response rather than null.
                        newsSmsObj.id = result.Tables[0].Rows[i]["id"].ToString();
                        newsSmsObj.serviceid = result.Tables[0].Rows[i]["serviceid"].ToString();
                        // The database column newsStatus fills the object's status field, and
                        // vsysdate below fills sysdate.
                        newsSmsObj.status = result.Tables[0].Rows[i]["newsStatus"].ToString();
                        newsSmsObj.title = result.Tables[0].Rows[i]["title"].ToString();
                        newsSmsObj.content = result.Tables[0].Rows[i]["content"].ToString();
                        newsSmsObj.dateSend = result.Tables[0].Rows[i]["dateSend"].ToString();
                        newsSmsObj.sysdate = result.Tables[0].Rows[i]["vsysdate"].ToString();
                        response.listNewsSms[i] = newsSmsObj;
                    }
                }
                else
                {
                    // A null DataSet or an empty first table both give status "1" with listNewsSms
                    // left unset.
                    response.status = "1";
                    response.message = "No data";
                }
            }
            catch (Exception ex)
            {

                // On an exception the response keeps "-1" unless success was already set before a
                // later row failed to map.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }//class
}
