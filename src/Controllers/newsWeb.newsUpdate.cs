/*
 * Handles a POST that sends a full news record to the data layer's sv_news_update call and returns
 * the resulting status, message and newsId. The record includes local fields and several global
 * variants of the name, description, introduction and content. The body is logged through
 * hideToken, parsed with JObject, and blank optional fields are given defaults. A Redis connection
 * cached under "redis" is reused or rebuilt before the token is checked, and the private helper
 * hideToken masks the token in logged request bodies.
 */
using CommonObj;
using CommonObj.common;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {
        [HttpPost]
        public IActionResult newsUpdate([FromBody] dynamic sendData)
        {
            // Status "-1" is the answer whenever a step throws, since the catch block only logs.
            newsObjResponse resp = new newsObjResponse();
            resp.status = "-1";
            resp.message = "Err unknow";
            try
            {
                // sendData is dynamic, so ToString is bound at run time; a null body throws before
                // parsing and the request ends with status "-1".
                logger.Info("New request income newsUpdate :" + hideToken(sendData.ToString()));
                var body = JObject.Parse(sendData.ToString());
                string serviceId = Convert.ToString(body["serviceId"]);
                string parentID = Convert.ToString(body["PARENT_ID"]);
                string code = Convert.ToString(body["CODE"]);
                string nameGlobal = Convert.ToString(body["NAME_GLOBAL"]);
                string nameLocal = Convert.ToString(body["NAME_LOCAL"]);
                string descGlobal = Convert.ToString(body["DESCRIPTION_GLOBAL"]);
                string descLocal = Convert.ToString(body["DESCRIPTION_LOCAL"]);
                string introGlobal = Convert.ToString(body["INTRODUCTION_GLOBAL"]);
                string introLocal = Convert.ToString(body["INTRODUCTION_LOCAL"]);
                string icon = Convert.ToString(body["ICON"]);
                string logo = Convert.ToString(body["LOGO"]);
                string content = Convert.ToString(body["CONTENT"]);
                string contnetType = Convert.ToString(body["CONTENT_TYPE"]);
                string provenceId = Convert.ToString(body["PROVINCE_ID"]);
                string topicId = Convert.ToString(body["TOPIC_ID"]);
                string fromDate = Convert.ToString(body["FROM_DATE"]);
                string toDate = Convert.ToString(body["TO_DATE"]);
                string isShow = Convert.ToString(body["IS_SHOW"]);
                string type = Convert.ToString(body["TYPE"]);
                string Id = Convert.ToString(body["ID"]);
                string note = Convert.ToString(body["NOTE"]);
                string nameGlobal1 = Convert.ToString(body["NAME_GLOBAL1"]);
                string nameGlobal2 = Convert.ToString(body["NAME_GLOBAL2"]);
                string descGlobal1 = Convert.ToString(body["DESCRIPTION_GLOBAL1"]);
                string descGlobal2 = Convert.ToString(body["DESCRIPTION_GLOBAL2"]);
                string introGlobal1 = Convert.ToString(body["INTRODUCTION_GLOBAL1"]);
                string introGlobal2 = Convert.ToString(body["INTRODUCTION_GLOBAL2"]);
                string contentGlobal = Convert.ToString(body["CONTENT_GLOBAL"]);
                // introGlobal2b and introGlobal2c hold the CONTENT_GLOBAL1 and CONTENT_GLOBAL2
                // fields, and they are passed to the data layer in that role.
                string introGlobal2b = Convert.ToString(body["CONTENT_GLOBAL1"]);
                string introGlobal2c = Convert.ToString(body["CONTENT_GLOBAL2"]);
                // Blank parent, province, topic and isShow values become "-1", and both dates
                // default to the same fixed timestamp, so an omitted range is sent as a range that
                // starts and ends at that instant.
                if (String.IsNullOrEmpty(parentID)) parentID = "-1";
                if (String.IsNullOrEmpty(provenceId)) provenceId = "-1";
                if (String.IsNullOrEmpty(topicId)) topicId = "-1";
                if (String.IsNullOrEmpty(fromDate)) fromDate = "01/01/1900 00:00:00";
                if (String.IsNullOrEmpty(toDate)) toDate = "01/01/1900 00:00:00";
                if (String.IsNullOrEmpty(isShow)) isShow = "-1";
                string language = Convert.ToString(body["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                string token = Convert.ToString(body["token"]);
                string channel = Convert.ToString(body["channel"]);
                //lay thong tin redis 
                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // TryGetValue leaves redis null when the key is absent or holds another type, and
                // the null test below treats that case as a cache miss.
                memoryCache.TryGetValue<redisConnection>("redis", out redis);
                if (redis == null)
                {
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is ignored; a failure is caught by the
                    // isConnet check that comes next.
                    redis.connet();
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                          .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                          .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                          .SetPriority(CacheItemPriority.High)
                          .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // Since the failed-reconnect branch returns, the code after it runs only when the
                // reconnect succeeds, and it stores the entry again with fresh expiry timers.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resp.status = "-2";
                        resp.message = "System Update";
                        logger.Info("confirmTicket response : " + resp.ToString());
                        return Ok(resp);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                          .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                          .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                          .SetPriority(CacheItemPriority.High)
                          .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // The token check needs the ready Redis connection; a false result returns status
                // "35" and skips the update.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resp.status = "35";
                    resp.message = "Check Authen false";
                    return Ok(resp);
                }
                // Arguments are positional, and their order differs from the order the fields were
                // read: type and Id follow contnetType, and the three content-global values come
                // before introGlobal1 and introGlobal2.
                DataSet rspdata = newsWebDataAccess.sv_news_update(serviceId, parentID, code, nameGlobal, nameLocal, descGlobal, descLocal, introGlobal, introLocal, icon,
                logo, content, contnetType, type, Id, provenceId, topicId, fromDate, toDate, isShow, note, nameGlobal1, nameGlobal2, descGlobal1, descGlobal2,
                contentGlobal, introGlobal2b, introGlobal2c, introGlobal1, introGlobal2);
                logger.Info("Call database sv_news_update success:");
                // newsId is read after status and message, so a missing newsId column throws once
                // those two are already copied, and that partial response is what gets returned.
                if (rspdata != null && rspdata.Tables[0].Rows.Count > 0)
                {
                    resp.status = rspdata.Tables[0].Rows[0]["status"].ToString();
                    resp.message = rspdata.Tables[0].Rows[0]["message"].ToString();
                    resp.newsId = rspdata.Tables[0].Rows[0]["newsId"].ToString();
                }
            }
            catch (Exception e)
            {
                logger.Info("Err:" + e.ToString());
            }
            logger.Info("Responase to web: " + resp.ToString());
            return Ok(resp);
        }

        /// <summary>
        /// Masks the token by editing the parsed JSON rather than the raw text, so the logged body
        /// follows JObject formatting. Input that is not a JSON object returns a fixed placeholder,
        /// which keeps the logging call itself from throwing.
        /// </summary>
        private static string hideToken(string rawBody)
        {
            try
            {
                JObject logBody = JObject.Parse(rawBody);
                // Only an existing token key is replaced; a body without one is logged with only
                // its formatting changed.
                if (logBody["token"] != null) logBody["token"] = "***";
                return logBody.ToString();
            }
            catch (Exception)
            {
                return "(unparsed body)";
            }
        }
    }
}
