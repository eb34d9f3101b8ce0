/*
 * Returns up to a requested number ("top") of news items for a user, with the same request flow as
 * newsGetByUsers. The handler parses the JSON body, defaults missing fields, reuses or rebuilds
 * the cached Redis connection, checks the token, calls newsGetTop in the data-access layer and
 * copies each row of the first table into an svNews entry. No paging is done, so the response's
 * paging fields are fixed at "-1". Every path returns HTTP 200, with status "0", "1", "35", "-2"
 * or "-1" describing the outcome.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using log4net;
using log4net.Config;
using Microsoft.Extensions.Primitives;
using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;
using System.Text.Json;
using Newtonsoft.Json.Bson;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// The body binds as dynamic; its string form is parsed again as a JObject below, so fields
        /// are read through the JObject indexer.
        /// </summary>
        [HttpPost]
        public IActionResult newsGetTop([FromBody] dynamic sendData)
        {
            // These values survive only when an exception is thrown, since the catch block only
            // logs.
            svNewsList response = new svNewsList();
            response.status = "-1";
            response.message = "Err unknow";

            try
            {
                // maskSecrets is applied to the body text before it is logged.
                logger.Info("New request income newsGetTop :" + maskSecrets(sendData.ToString()));

                JObject inputJson = JObject.Parse(sendData.ToString());

                // The JObject indexer returns null for a missing key, and Convert.ToString turns
                // that null into an empty string, which the defaults below then catch.
                string serviceId = Convert.ToString(inputJson["serviceId"]);

                // The "users" field is passed to the data layer as psUser.
                string psUser = Convert.ToString(inputJson["users"]);
                string psTop = Convert.ToString(inputJson["top"]);

                string psLevel = Convert.ToString(inputJson["level"]);

                string channel = Convert.ToString(inputJson["channel"]);
                string psIsGetContent = Convert.ToString(inputJson["isGetContet"]);
                string language = Convert.ToString(inputJson["language"]);
                string token = Convert.ToString(inputJson["token"]);

                // Example: with only serviceId, users and token sent, the call gets top "100",
                // isGetContet "-1", level "-1" and language "0".
                if (string.IsNullOrEmpty(psTop)) psTop = "100";
                if (string.IsNullOrEmpty(psIsGetContent)) psIsGetContent = "-1";
                if (string.IsNullOrEmpty(psLevel)) psLevel = "-1";

                if (string.IsNullOrEmpty(language)) language = "0";


                // Read on every request, but used only when a new connection must be built.
                string redisIpAddr = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                // Client IP, token and channel are the values passed to checkToken below.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // The shared connection lives in the memory cache under "redis"; redis stays null
                // if the entry is missing or expired.
                memoryCache.TryGetValue("redis", out redis);


                if (redis == null)
                {
                    // Same options as the other handlers: 2 minute sliding and 12 month absolute
                    // expiry, high priority, and size 1024 counted against the cache's SizeLimit
                    // if one is set.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                    .SetPriority(CacheItemPriority.High)
                                    .SetSize(1024);

                    redis = new redisConnection(redisIpAddr, redisPort, redisPass);
                    // The outcome is not checked here; the isConnet test right after retries once
                    // if this attempt failed.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                // Handles both a new connection that failed and a cached one that has dropped.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        // Status "-2" means the request stops before any token or database access.
                        response.status = "-2";
                        response.message = "System Update";

                        logger.Info("confirmTicket response : " + response.ToString());

                        return Ok(response);
                    }
                    else
                    {
                        // A successful reconnect is stored again so the entry gets fresh expiry
                        // times.
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                              .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                              .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                              .SetPriority(CacheItemPriority.High)
                              .SetSize(1024);

                        // Save data in cache.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                // A rejected token returns status "35" without any database call.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }


                // The argument order follows the data-access signature: service, user, top,
                // isGetContent, level, language.
                DataSet ds = ResfullApi.Models.newsWebDataAccess.newsGetTop(serviceId, psUser, psTop, psIsGetContent, psLevel, language);

                logger.Info("Call database newsGetTop success:");

                // With &&, a null DataSet goes to the "No data" branch without reading Tables.
                if ((ds != null) && (ds.Tables[0].Rows.Count > 0))
                {
                    response.status = "0";
                    response.message = "Success";
                    // There is no paging here, so these three are fixed at "-1", and totalSub is
                    // not set.
                    response.rowsOnPage = "-1";
                    response.seqPage = "-1";
                    response.totalPage = "-1";



                    // One array slot per row, in table order.
                    response.listNews = new svNews[ds.Tables[0].Rows.Count];

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        svNews svsNewsList = new svNews();

                        // ToString turns DBNull into an empty string; a column absent from the
                        // table throws, which is logged, leaving status "0" with a partly filled
                        // list.
                        svsNewsList.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                        svsNewsList.PARENT_ID = ds.Tables[0].Rows[i]["PARENT_ID"].ToString();
                        svsNewsList.SV_ID = ds.Tables[0].Rows[i]["SV_ID"].ToString();
                        svsNewsList.CODE = ds.Tables[0].Rows[i]["CODE"].ToString();
                        svsNewsList.NAME = ds.Tables[0].Rows[i]["NAME"].ToString();
                        // Unlike newsGetByUsers, the NAME, DESCRIPTION and INTRODUCTION _GLOBAL
                        // and _LOCAL columns are not copied here, so those svNews properties are
                        // left unset.
                        svsNewsList.DESCRIPTION = ds.Tables[0].Rows[i]["DESCRIPTION"].ToString();
                        svsNewsList.INTRODUCTION = ds.Tables[0].Rows[i]["INTRODUCTION"].ToString();
                        svsNewsList.ICON = ds.Tables[0].Rows[i]["ICON"].ToString();
                        svsNewsList.LOGO = ds.Tables[0].Rows[i]["LOGO"].ToString();
                        svsNewsList.CONTENT = ds.Tables[0].Rows[i]["CONTENT"].ToString();
                        svsNewsList.CONTENT_TYPE = ds.Tables[0].Rows[i]["CONTENT_TYPE"].ToString();
                        svsNewsList.CREATED_DATE = ds.Tables[0].Rows[i]["CREATED_DATE"].ToString();
                        svsNewsList.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                        // The LEVEL property comes from the LEVELS column.
                        svsNewsList.LEVEL = ds.Tables[0].Rows[i]["LEVELS"].ToString();
                        svsNewsList.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                        svsNewsList.IS_READ = ds.Tables[0].Rows[i]["IS_READ"].ToString();
                        svsNewsList.PROVINCE_ID = ds.Tables[0].Rows[i]["PROVINCE_ID"].ToString();
                        svsNewsList.TOPIC_ID = ds.Tables[0].Rows[i]["TOPIC_ID"].ToString();
                        svsNewsList.FROM_DATE = ds.Tables[0].Rows[i]["FROM_DATE"].ToString();
                        svsNewsList.TO_DATE = ds.Tables[0].Rows[i]["TO_DATE"].ToString();
                        svsNewsList.IS_SHOW = ds.Tables[0].Rows[i]["IS_SHOW"].ToString();
                        svsNewsList.TYPE = ds.Tables[0].Rows[i]["TYPE"].ToString();
                        svsNewsList.STATUS = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        svsNewsList.NOTE = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        svsNewsList.NAME_GLOBAL1 = ds.Tables[0].Rows[i]["NAME_GLOBAL1"].ToString();
                        svsNewsList.NAME_GLOBAL2 = ds.Tables[0].Rows[i]["NAME_GLOBAL2"].ToString();
                        svsNewsList.DESCRIPTION_GLOBAL1 = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL1"].ToString();
                        svsNewsList.DESCRIPTION_GLOBAL2 = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL2"].ToString();
                        svsNewsList.INTRODUCTION_GLOBAL1 = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL1"].ToString();
                        svsNewsList.INTRODUCTION_GLOBAL2 = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL2"].ToString();
                        svsNewsList.CONTENT_GLOBAL = ds.Tables[0].Rows[i]["CONTENT_GLOBAL"].ToString();
                        svsNewsList.CONTENT_GLOBAL1 = ds.Tables[0].Rows[i]["CONTENT_GLOBAL1"].ToString();
                        svsNewsList.CONTENT_GLOBAL2 = ds.Tables[0].Rows[i]["CONTENT_GLOBAL2"].ToString();

                        response.listNews[i] = svsNewsList;
                    }

                }
                else
                {
                    // Reached when the first table has no rows or the DataSet is null.
                    response.status = "1";
                    response.message = "No data";

                }

            }
            catch (Exception ex)
            {
                // The exception is logged at Info level and not rethrown, so the response below
                // still goes out.
                logger.Info("Err:" + ex.ToString());
            }



            // Same exit for success and failure, so the response is always HTTP 200.
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }


    }


}
