/*
 * Serves a POST request that returns a paged list of news items for a user. The JSON body is
 * parsed into string fields, and fields the caller leaves out get defaults. A Redis connection
 * shared through the in-memory cache under the key "redis" is reused or rebuilt, and the token is
 * checked against it. Only after the token check passes is the data-access call made, and each row
 * of its first table is copied into an svNews entry. Every path ends with HTTP 200, and the
 * outcome is carried in status: "0" rows found, "1" no rows, "35" token rejected, "-2" Redis
 * unreachable, "-1" any caught exception.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using log4net;
using Microsoft.Extensions.Logging;
using log4net.Config;
using ResfullApi.Models;
using log4net.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {

        /// <summary>
        /// The body binds as object, so any JSON shape is accepted; fields are read by name below,
        /// and the IsNullOrEmpty checks cover both null and empty results for missing keys.
        /// </summary>
        [HttpPost]
        public IActionResult newsGetByUsers([FromBody] object sendData)
        {
            // These defaults are what the client receives if anything below throws, because the
            // catch block only logs.
            svNewsList datareturn = new svNewsList();
            datareturn.status = "-1";
            datareturn.message = "Err unknow";
            try
            {
                // The raw body text goes through maskSecrets before it is written to the log.
                logger.Info("New request income newsGetByUsers :" + maskSecrets(sendData.ToString()));

                // The body is re-parsed from its string form so fields can be read by key through
                // a dynamic JObject.
                dynamic myObject = JObject.Parse(sendData.ToString());
                string serviceId = Convert.ToString(myObject["serviceId"]);
                string USERS = Convert.ToString(myObject["users"]);
                string rowsOnPage = Convert.ToString(myObject["rowsOnPage"]);
                string seqPage = Convert.ToString(myObject["seqPage"]);
                string isGetContet = Convert.ToString(myObject["isGetContet"]);
                string isShow = Convert.ToString(myObject["isShow"]);
                string type = Convert.ToString(myObject["type"]);


                // Defaults are passed on as strings. Example: a body with only serviceId, users
                // and token gives rowsOnPage "100000000", seqPage "1", isGetContet "-1", isShow
                // "-1" and language "0".
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "100000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                if (string.IsNullOrEmpty(isGetContet)) isGetContet = "-1";
                if (string.IsNullOrEmpty(isShow)) isShow = "-1";


                string language = Convert.ToString(myObject["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";

                logger.Info(" SV_ID=" + serviceId
                    + " USERS=" + USERS
                    + " rowsOnPage=" + rowsOnPage
                    + " seqPage=" + seqPage
                    + " isGetContet=" + isGetContet
                    + " isShow=" + isShow

                    );

                string token = Convert.ToString(myObject["token"]);
                string channel = Convert.ToString(myObject["channel"]);

                // Redis settings are read from the webConfig section on every request, but they
                // are used only when a new connection has to be built.
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");


                // The caller's address is one of the inputs to checkToken below, together with
                // token and channel.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = null;
                // One redisConnection is shared by all requests through the memory cache;
                // TryGetValue leaves redis null when the entry is absent or has expired.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry expires after 2 minutes without a read, or after 12 months at
                    // most, whichever comes first; Size 1024 is counted against the cache's
                    // SizeLimit if one is set.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
              .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
              .SetPriority(CacheItemPriority.High)
              .SetSlidingExpiration(TimeSpan.FromMinutes(2))
              .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connet is not checked here; a failed attempt is
                    // caught by the isConnet test below, which tries once more.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // Covers both a new connection whose first attempt failed and a cached one that
                // has dropped; one reconnect is tried before the request is refused.
                if (!redis.isConnet())

                {
                    if (!redis.connet()) //Try connect Redis
                    {
                        logger.Info("Connect to redis false");
                        // Status "-2" is returned before the token check, so neither the token nor
                        // the database is touched while Redis is unreachable.
                        datareturn.status = "-2";
                        datareturn.message = "System Update";
                        logger.Info("confirmTicket response : " + datareturn.ToString());
                        return Ok(datareturn);
                    }
                    else  //Connect to redis ok
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                  .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                  .SetPriority(CacheItemPriority.High)
                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                  .SetSize(1024);
                        // Storing the same object again after a successful reconnect resets the
                        // entry's expiry with fresh options.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }



                }


                // checkToken gets the client IP, token and channel plus the live Redis connection;
                // a false result stops the request with status "35" before any database call.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    datareturn.status = "35";
                    datareturn.message = "Check Authen false";
                    return Ok(datareturn);
                }


                // All arguments go to the data-access layer as strings, including the defaults set
                // above.
                DataSet ds = newsWebDataAccess.sv_news_getByUsers(serviceId, USERS, rowsOnPage, seqPage, isGetContet, isShow, language);
                logger.Info("Call database sv_news_getByUsers success:");
                if ((ds != null) & (ds.Tables[0].Rows.Count > 0))
                {
                    // Status "0" is set before the rows are copied, so it stays in place even if
                    // the copy loop fails partway.
                    datareturn.status = "0";
                    datareturn.message = "Success";
                    // Paging totals come from the first row only; values on later rows are not
                    // read.
                    datareturn.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    datareturn.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    datareturn.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    datareturn.totalSub = ds.Tables[0].Rows[0]["TOTAL_SUB"].ToString();
                    // The array is sized to the row count, so index i of listNews matches row i of
                    // the table.
                    datareturn.listNews = new svNews[ds.Tables[0].Rows.Count];

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        svNews svnew = new svNews();
                        // Each column is copied as its ToString text, so a DBNull value becomes an
                        // empty string; a column missing from the table throws, and the catch
                        // block below handles it.
                        svnew.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                        svnew.PARENT_ID = ds.Tables[0].Rows[i]["PARENT_ID"].ToString();
                        svnew.SV_ID = ds.Tables[0].Rows[i]["SV_ID"].ToString();
                        svnew.CODE = ds.Tables[0].Rows[i]["CODE"].ToString();
                        svnew.NAME = ds.Tables[0].Rows[i]["NAME"].ToString();
                        svnew.NAME_GLOBAL = ds.Tables[0].Rows[i]["NAME_GLOBAL"].ToString();
                        svnew.NAME_LOCAL = ds.Tables[0].Rows[i]["NAME_LOCAL"].ToString();
                        svnew.DESCRIPTION = ds.Tables[0].Rows[i]["DESCRIPTION"].ToString();
                        svnew.DESCRIPTION_GLOBAL = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL"].ToString();
                        svnew.DESCRIPTION_LOCAL = ds.Tables[0].Rows[i]["DESCRIPTION_LOCAL"].ToString();
                        svnew.INTRODUCTION = ds.Tables[0].Rows[i]["INTRODUCTION"].ToString();
                        svnew.INTRODUCTION_GLOBAL = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL"].ToString();
                        svnew.INTRODUCTION_LOCAL = ds.Tables[0].Rows[i]["INTRODUCTION_LOCAL"].ToString();
                        svnew.ICON = ds.Tables[0].Rows[i]["ICON"].ToString();
                        svnew.LOGO = ds.Tables[0].Rows[i]["LOGO"].ToString();
                        svnew.CONTENT = ds.Tables[0].Rows[i]["CONTENT"].ToString();
                        svnew.CONTENT_TYPE = ds.Tables[0].Rows[i]["CONTENT_TYPE"].ToString();
                        svnew.CREATED_DATE = ds.Tables[0].Rows[i]["CREATED_DATE"].ToString();
                        svnew.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                        // The LEVEL property is filled from the column named LEVELS.
                        svnew.LEVEL = ds.Tables[0].Rows[i]["LEVELS"].ToString();
                        svnew.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                        svnew.IS_READ = ds.Tables[0].Rows[i]["IS_READ"].ToString();
                        svnew.PROVINCE_ID = ds.Tables[0].Rows[i]["PROVINCE_ID"].ToString();
                        svnew.TOPIC_ID = ds.Tables[0].Rows[i]["TOPIC_ID"].ToString();
                        svnew.FROM_DATE = ds.Tables[0].Rows[i]["FROM_DATE"].ToString();
                        svnew.TO_DATE = ds.Tables[0].Rows[i]["TO_DATE"].ToString();
                        svnew.IS_SHOW = ds.Tables[0].Rows[i]["IS_SHOW"].ToString();
                        svnew.TYPE = ds.Tables[0].Rows[i]["TYPE"].ToString();
                        svnew.STATUS = ds.Tables[0].Rows[i]["STATUS"].ToString();

                        svnew.NOTE = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        svnew.NAME_GLOBAL1 = ds.Tables[0].Rows[i]["NAME_GLOBAL1"].ToString();
                        svnew.NAME_GLOBAL2 = ds.Tables[0].Rows[i]["NAME_GLOBAL2"].ToString();
                        svnew.DESCRIPTION_GLOBAL1 = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL1"].ToString();
                        svnew.DESCRIPTION_GLOBAL2 = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL2"].ToString();
                        svnew.INTRODUCTION_GLOBAL1 = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL1"].ToString();
                        svnew.INTRODUCTION_GLOBAL2 = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL2"].ToString();
                        svnew.CONTENT_GLOBAL = ds.Tables[0].Rows[i]["CONTENT_GLOBAL"].ToString();
                        svnew.CONTENT_GLOBAL1 = ds.Tables[0].Rows[i]["CONTENT_GLOBAL1"].ToString();
                        svnew.CONTENT_GLOBAL2 = ds.Tables[0].Rows[i]["CONTENT_GLOBAL2"].ToString();
                        datareturn.listNews[i] = svnew;
                    }
                }
                else
                {
                    // Reached when the first table has no rows.
                    datareturn.status = "1";
                    datareturn.message = "No data";
                }


            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level and swallowed; the response keeps whatever
                // was set before the failure, so an error during row mapping can return status "0"
                // with a partly filled listNews.
                logger.Info("Err:" + ex.ToString());

            }

            // Single exit for the normal and error paths, so every response is HTTP 200.
            logger.Info("Responase to web: " + datareturn.ToString());
            return Ok(datareturn);


        }

    }



}
