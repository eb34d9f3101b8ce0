/*
 * Handles a POST that searches news items by service, user, province, topic, date range and name,
 * and returns one page of results. The JSON body is parsed into strings and blank filters get
 * default values. A Redis connection is then taken from the shared memory cache under the key
 * "redis", or created and stored there, and the token is checked against it before the data layer
 * is queried. Each row of the first result table becomes an svNews, while the paging totals are
 * read from the first row. Every path answers with HTTP 200, and the status field in the body
 * carries the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj.common;
using ResfullApi.Models;
using ApiProcess.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {
        /// <summary>
        /// The body is bound as a plain object and re-parsed with JObject, so any JSON shape is
        /// accepted; keys that are absent come through Convert.ToString as empty strings.
        /// </summary>
        [HttpPost]
        public IActionResult newsSearchProTopDate([FromBody] object sendData)
        {


            // Status "-1" with "Err unknow" is the preset answer, and it is what the caller gets
            // when a step throws, because the catch block only logs and leaves these values
            // unchanged.
            svNewsList responase = new svNewsList();
            responase.status = "-1";
            responase.message = "Err unknow";
            try
            {
                JObject junks = JObject.Parse(sendData.ToString());
                // The token is removed from a deep copy rather than from junks, so the log line
                // hides it while the token can still be read from the original further down.
                JObject logData = (JObject)junks.DeepClone();
                logData.Remove("token");
                logger.Info("New request income newsSearchProTopDate :" + logData.ToString());
                string serviceId = Convert.ToString(junks["serviceId"]);
                string usersgetajun = Convert.ToString(junks["users"]);
                // The province filter is read from the key "proviceId", so clients must send
                // exactly that key for it to take effect.
                string provinceIdgetajun = Convert.ToString(junks["proviceId"]);
                string topicIdgetajun = Convert.ToString(junks["topicId"]);
                string fromDategetajun = Convert.ToString(junks["fromDate"]);
                string toDategetajun = Convert.ToString(junks["toDate"]);
                string namegetajun = Convert.ToString(junks["name"]);
                string rowsOnPagegetajun = Convert.ToString(junks["rowsOnPage"]);
                string page = Convert.ToString(junks["seqPage"]);
                string isGetContet = Convert.ToString(junks["isGetContet"]);
                string language = Convert.ToString(junks["language"]);
                String token = Convert.ToString(junks["token"]);
                string channel = Convert.ToString(junks["channel"]);



                // Blank inputs are replaced so the data layer always receives a value: "-1" for
                // the province, topic, name and isGetContet filters, wide default date bounds, a
                // very large rows-per-page value, page 1 and language 0.
                if (string.IsNullOrEmpty(provinceIdgetajun)) provinceIdgetajun = "-1";
                if (string.IsNullOrEmpty(topicIdgetajun)) topicIdgetajun = "-1";
                if (string.IsNullOrEmpty(fromDategetajun)) fromDategetajun = "01/01/1990";
                if (string.IsNullOrEmpty(toDategetajun)) toDategetajun = "01/01/5050";
                if (string.IsNullOrEmpty(rowsOnPagegetajun)) rowsOnPagegetajun = "100000000";
                if (string.IsNullOrEmpty(page)) page = "1";
                if (string.IsNullOrEmpty(page)) page = "1";
                if (string.IsNullOrEmpty(isGetContet)) isGetContet = "-1";
                if (string.IsNullOrEmpty(namegetajun)) namegetajun = "-1";
                if (string.IsNullOrEmpty(language)) language = "0";


                // The Redis settings are read on every request, but they are only used when a new
                // connection has to be built.
                string IP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string Port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string Pass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null, ToString throws here and the request ends in the
                // catch with status "-1".
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // The connection object is shared through memoryCache under "redis", and every
                // action shown here uses the same key, so they reuse one connection between them.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // The two-minute sliding expiry removes the entry after two idle minutes, and
                    // the twelve-month absolute expiry is an upper bound; SetSize gives the entry
                    // a size, which a MemoryCache with a size limit requires.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetSize(1024);
                    redis = new redisConnection(IP, Port, Pass);
                    // The result of this first connect is not checked here; the isConnet test just
                    // below catches a failed attempt and tries once more.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection may have dropped since it was stored, so it is tested on
                // each request and reconnected before use; if that retry also fails, the caller
                // gets status "-2".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responase.status = "-2";
                        responase.message = "System Update";
                        logger.Info("confirmTicket response : " + responase.ToString());
                        return Ok(responase);
                    }
                    else
                    {
                        // Storing the same object again after a successful reconnect restarts its
                        // expiry timers.
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                         .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                         .SetPriority(CacheItemPriority.High)
                         .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                         .SetSize(1024);

                        // Save data in cache.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                // checkToken needs the live Redis connection, which is why it runs after the
                // connection steps; a failed check returns status "35" without touching the
                // database.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    responase.status = "35";
                    responase.message = "Check Authen false";
                    return Ok(responase);
                }
                // Arguments are positional, and rowsOnPage and page are placed before isGetContet,
                // name and language, so any reordering here must follow the data layer's parameter
                // list.
                DataSet ds = newsWebDataAccess.newsSearchProTopDate(serviceId,
                                                                    usersgetajun,
                                                                    provinceIdgetajun,
                                                                    topicIdgetajun,
                                                                    fromDategetajun,
                                                                    toDategetajun,
                                                                    rowsOnPagegetajun,
                                                                    page,
                                                                    isGetContet,
                                                                    namegetajun,
                                                                    language
                                                                    );
                logger.Info("Call database newsSearchProTopDate success:");
                // A null DataSet or an empty first table gives status "1"; a DataSet with no
                // tables at all throws on Tables[0] and ends with "-1".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    responase.status = "0";
                    responase.message = "Success";
                    // Paging values are read from row 0 only; for example, a result of 3 rows
                    // gives a 3-element listNews, while rowsOnPage, seqPage and totalPage all come
                    // from the first row.
                    responase.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    responase.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    responase.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    responase.listNews = new svNews[ds.Tables[0].Rows.Count];

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        svNews svNew = new svNews();

                        // Each column is copied in its string form, so a DBNull becomes an empty
                        // string; a column missing from the table throws and ends the request in
                        // the catch.
                        svNew.ID = (ds.Tables[0].Rows[i]["ID"].ToString());
                        svNew.PARENT_ID = (ds.Tables[0].Rows[i]["PARENT_ID"].ToString());
                        svNew.SV_ID = (ds.Tables[0].Rows[i]["SV_ID"].ToString());
                        svNew.CODE = (ds.Tables[0].Rows[i]["CODE"].ToString());
                        svNew.NAME = (ds.Tables[0].Rows[i]["NAME"].ToString());
                        svNew.DESCRIPTION = (ds.Tables[0].Rows[i]["DESCRIPTION"].ToString());
                        svNew.INTRODUCTION = (ds.Tables[0].Rows[i]["INTRODUCTION"].ToString());
                        svNew.ICON = (ds.Tables[0].Rows[i]["ICON"].ToString());
                        svNew.LOGO = (ds.Tables[0].Rows[i]["LOGO"].ToString());
                        svNew.CONTENT = (ds.Tables[0].Rows[i]["CONTENT"].ToString());
                        svNew.CONTENT_TYPE = (ds.Tables[0].Rows[i]["CONTENT_TYPE"].ToString());
                        svNew.CREATED_DATE = (ds.Tables[0].Rows[i]["CREATED_DATE"].ToString());
                        svNew.UPDATE_DATE = (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString());
                        svNew.LEVEL = (ds.Tables[0].Rows[i]["LEVELS"].ToString());
                        svNew.UPDATE_DATE = (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString());
                        svNew.IS_READ = (ds.Tables[0].Rows[i]["IS_READ"].ToString());
                        svNew.PROVINCE_ID = (ds.Tables[0].Rows[i]["PROVINCE_ID"].ToString());
                        svNew.TOPIC_ID = (ds.Tables[0].Rows[i]["TOPIC_ID"].ToString());
                        svNew.FROM_DATE = (ds.Tables[0].Rows[i]["FROM_DATE"].ToString());
                        svNew.TO_DATE = (ds.Tables[0].Rows[i]["TO_DATE"].ToString());
                        svNew.IS_SHOW = (ds.Tables[0].Rows[i]["IS_SHOW"].ToString());
                        svNew.TYPE = (ds.Tables[0].Rows[i]["TYPE"].ToString());
                        svNew.STATUS = (ds.Tables[0].Rows[i]["STATUS"].ToString());
                        svNew.NOTE = (ds.Tables[0].Rows[i]["NOTE"].ToString());

                        svNew.NAME_GLOBAL1 = (ds.Tables[0].Rows[i]["NAME_GLOBAL1"].ToString());
                        svNew.NAME_GLOBAL2 = (ds.Tables[0].Rows[i]["NAME_GLOBAL2"].ToString());
                        svNew.DESCRIPTION_GLOBAL1 = (ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL1"].ToString());
                        svNew.DESCRIPTION_GLOBAL2 = (ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL2"].ToString());
                        svNew.INTRODUCTION_GLOBAL1 = (ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL1"].ToString());
                        svNew.INTRODUCTION_GLOBAL2 = (ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL2"].ToString());
                        svNew.CONTENT_GLOBAL = (ds.Tables[0].Rows[i]["CONTENT_GLOBAL"].ToString());
                        svNew.CONTENT_GLOBAL1 = (ds.Tables[0].Rows[i]["CONTENT_GLOBAL1"].ToString());
                        svNew.CONTENT_GLOBAL2 = (ds.Tables[0].Rows[i]["CONTENT_GLOBAL2"].ToString());
                        responase.listNews[i] = svNew;
                    }



                }
                else
                {
                    responase.status = "1";
                    responase.message = "No data";
                }

            }
            catch (Exception ex)
            {
                // Because status "0" is set before the loop, an exception thrown while filling
                // listNews returns status "0" with the remaining entries left null.
                logger.Info("Err:" + ex.ToString());
            }

            logger.Info("Responase to web: " + responase.ToString());
            return Ok(responase);
        }



    }
}
