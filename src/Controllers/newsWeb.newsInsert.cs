/*
 * Inserts a news item from a JSON body after the same Redis-backed token check the read handlers
 * use. Body fields are read by their column names, several optional ones get fixed defaults, and
 * everything is passed as strings to sv_news_insert in the data-access layer. The response's
 * status, message and newsId are taken from the first row the insert returns; if it returns no
 * rows or anything throws, status stays "-1". Redis trouble gives status "-2" and a rejected token
 * gives "35", both before the insert is attempted.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using log4net;
using ResfullApi.Models;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {

        /// <summary>
        /// Like the other handlers, it always answers HTTP 200 and reports the outcome in status.
        /// </summary>
        [HttpPost]
        public IActionResult newsInsert([FromBody] dynamic sendData)
        {
            // "-1" remains the status when the insert returns no rows or an exception is caught.
            var restultResponse = new ResfullApi.Models.newsObjResponse();
            restultResponse.status = "-1";
            restultResponse.message = "Err unknow";
            try
            {
                // A separate copy of the body is parsed so the token field can be removed before
                // logging, while obj below still holds the token.
                JObject logData = JObject.Parse(sendData.ToString());
                logData.Remove("token");
                logger.Info("New request income newsInsert :" + logData.ToString());
                dynamic obj = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(obj["users"]);
                string serviceId = Convert.ToString(obj["serviceId"]);
                // id holds PARENT_ID and env holds PROVINCE_ID; both default to "-1" below.
                string id = Convert.ToString(obj["PARENT_ID"]);
                string code = Convert.ToString(obj["CODE"]);
                string name_global = Convert.ToString(obj["NAME_GLOBAL"]);
                string name_local = Convert.ToString(obj["NAME_LOCAL"]);
                string des_global = Convert.ToString(obj["DESCRIPTION_GLOBAL"]);
                string des_local = Convert.ToString(obj["DESCRIPTION_LOCAL"]);
                string introducsion_global = Convert.ToString(obj["INTRODUCTION_GLOBAL"]);
                string introducsion_local = Convert.ToString(obj["INTRODUCTION_LOCAL"]);
                string icon = Convert.ToString(obj["ICON"]);
                string logo = Convert.ToString(obj["LOGO"]);
                string content = Convert.ToString(obj["CONTENT"]);
                string content_type = Convert.ToString(obj["CONTENT_TYPE"]);
                string env = Convert.ToString(obj["PROVINCE_ID"]);
                string topicId = Convert.ToString(obj["TOPIC_ID"]);
                string fromDate = Convert.ToString(obj["FROM_DATE"]);
                string toDate = Convert.ToString(obj["TO_DATE"]);
                string is_show = Convert.ToString(obj["IS_SHOW"]);
                string type = Convert.ToString(obj["TYPE"]);
                string note = Convert.ToString(obj["NOTE"]);

                // Example: a body with no dates, IS_SHOW, TYPE, users or NOTE sends fromDate and
                // toDate "01/01/1900 00:00:00", is_show "0", type "0", users "0", and note as the
                // four-letter text "null" rather than a null value.
                if (string.IsNullOrEmpty(id)) id = "-1";
                if (string.IsNullOrEmpty(env)) env = "-1";
                if (string.IsNullOrEmpty(topicId)) topicId = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "01/01/1900 00:00:00";
                if (string.IsNullOrEmpty(toDate)) toDate = "01/01/1900 00:00:00";
                if (string.IsNullOrEmpty(is_show)) is_show = "0";
                if (string.IsNullOrEmpty(type)) type = "0";
                if (string.IsNullOrEmpty(users)) users = "0";
                if (string.IsNullOrEmpty(note)) note = "null";

                // These fields get no defaults and go to the insert as read.
                string name_global1 = Convert.ToString(obj["NAME_GLOBAL1"]);
                string name_global2 = Convert.ToString(obj["NAME_GLOBAL2"]);
                string des_global1 = Convert.ToString(obj["DESCRIPTION_GLOBAL1"]);
                string des_global2 = Convert.ToString(obj["DESCRIPTION_GLOBAL2"]);
                string introducsion_global1 = Convert.ToString(obj["INTRODUCTION_GLOBAL1"]);
                string introducsion_global2 = Convert.ToString(obj["INTRODUCTION_GLOBAL2"]);
                string content_global = Convert.ToString(obj["CONTENT_GLOBAL"]);
                // introducsion_global2b and introducsion_global2c hold the CONTENT_GLOBAL1 and
                // CONTENT_GLOBAL2 fields.
                string introducsion_global2b = Convert.ToString(obj["CONTENT_GLOBAL1"]);
                string introducsion_global2c = Convert.ToString(obj["CONTENT_GLOBAL2"]);
                string language = Convert.ToString(obj["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);

                // Used only if the cache holds no usable connection.
                string ipRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string portRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string passRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // The connection is shared under the cache key "redis"; redis is null when the
                // entry is absent or expired.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // 2 minute sliding and 12 month absolute expiry; Size counts against the
                    // cache's SizeLimit if one is set.
                    var cacheOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };

                    redis = new redisConnection(ipRedis, portRedis, passRedis);
                    // The result is ignored; the isConnet check below retries once if this attempt
                    // failed.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                if (!redis.isConnet())
                {
                    bool isconnectRedis = redis.connet();
                    if (!isconnectRedis)
                    {
                        logger.Info("Connect to redis false");
                        restultResponse.status = "-2";
                        restultResponse.message = "System Update";
                        logger.Info("confirmTicket response : " + restultResponse.ToString());
                        return Ok(restultResponse);
                    }
                    // Reached only after a successful reconnect, which refreshes the cache entry's
                    // expiry.
                    var cacheOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                // A rejected token stops the request with "35" before anything is written.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    restultResponse.status = "35";
                    restultResponse.message = "Check Authen false";
                    return Ok(restultResponse);
                }
                // Call sp
                logger.Info("SV_ID=" + serviceId + " PARENT_ID=" + id + " CODE=" + code + " PROVINCE_ID=" + env + " TOPIC_ID=" + topicId + " IS_SHOW=" + is_show + " TYPE=" + type);
                // Arguments are positional and must follow sv_news_insert's parameter order: the
                // three CONTENT_GLOBAL values come before INTRODUCTION_GLOBAL1 and
                // INTRODUCTION_GLOBAL2 at the end.
                DataSet dtSP = ResfullApi.Models.newsWebDataAccess.sv_news_insert(serviceId, id, code, name_global, name_local, des_global, des_local, introducsion_global, introducsion_local, icon, logo, content, content_type, env, topicId, fromDate, toDate, is_show, type, users, note, name_global1, name_global2, des_global1, des_global2, content_global, introducsion_global2b, introducsion_global2c, introducsion_global1, introducsion_global2);
                logger.Info("Call database sv_news_insert success:");
                // The stored procedure's own status and message columns become the response, so
                // its result codes pass through unchanged.
                if (dtSP != null && dtSP.Tables[0].Rows.Count > 0)
                {
                    restultResponse.status = dtSP.Tables[0].Rows[0]["status"].ToString();
                    restultResponse.message = dtSP.Tables[0].Rows[0]["message"].ToString();
                    restultResponse.newsId = dtSP.Tables[0].Rows[0]["newsId"].ToString();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the response keeps the values set so far.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + restultResponse.ToString());
            return Ok(restultResponse);
        }
    }
}
