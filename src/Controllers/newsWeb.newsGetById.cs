/*
 * Returns news records looked up by an ID field for one service and user. It first makes sure the
 * shared Redis connection is live and verifies the caller's token. Each row of the procedure's
 * first table becomes one svNews entry, with every column copied as a string, and the list goes
 * back with status "0". An empty or null result gives status "1".
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using ResfullApi.Models;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {
        [HttpPost]
        public IActionResult newsGetById([FromBody] dynamic sendData)
        {
            // Starts at "-1", so an exception thrown anywhere in the try returns this default.
            svNewsList rs = new svNewsList();
            rs.status = "-1";
            rs.message = "Err unknow";
            try
            {
                // Logging goes through maskSecrets, so token and otp string values are hidden.
                logger.Info("New request income newsGetById :" + maskSecrets(sendData.ToString()));
                // sendData is dynamic, so the body is re-parsed to a JObject for key lookups. A
                // missing key then reads as an empty string.
                dynamic data = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                // The value of the ID key is held in lang and becomes the procedure's first
                // argument; an empty value becomes "-1".
                string lang = Convert.ToString(data["ID"]);
                string serviceId = Convert.ToString(data["serviceId"]);
                string user = Convert.ToString(data["users"]);
                if (String.IsNullOrEmpty(lang))
                    lang = "-1";
                // language is passed to the procedure and defaults to "0" when absent.
                string language = Convert.ToString(data["language"]);
                if (String.IsNullOrEmpty(language))
                    language = "0";
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                //Get ip of remote machine
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                string redisServerIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                CommonObj.common.redisConnection redis;
                //Get Connection To Redis
                memoryCache.TryGetValue("redis", out redis);
                // A connection is built and cached under the key shared with the other actions
                // only when none is cached. Its connect result is verified by the check that
                // follows.
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisServerIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                //Check connection
                if (!redis.isConnet())
                {
                    // One reconnect attempt is made; failure returns status "-2" before any token
                    // check or query.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        rs.status = "-2";
                        rs.message = "System Update";
                        logger.Info("confirmTicket response : " + rs.ToString());
                        return Ok(rs);
                    }
                    // The entry leaves the cache after two minutes without access or after twelve
                    // months, whichever comes first.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    // Storing the entry again after a successful reconnect restarts both
                    // expiration windows.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }


                // The token is checked against the caller's IP and channel using the live Redis
                // connection; a rejection returns status "35".
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    rs.status = "35";
                    rs.message = "Check Authen false";
                    return Ok(rs);
                }


                DataSet result = newsWebDataAccess.sv_news_getById(lang, serviceId, user, language);
                logger.Info("Call database sv_news_getById success:");
                // Because of the &&, a null DataSet falls to the "No data" branch instead of
                // throwing.
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    rs.status = "0";
                    rs.message = "Success";

                    // The array is sized to the row count, so listNews keeps the procedure's row
                    // order, with index i holding row i.
                    rs.listNews = new svNews[result.Tables[0].Rows.Count];

                    for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                    {
                        svNews news = new svNews();

                        // Each column is read with ToString, so a DBNull value becomes an empty
                        // string rather than null.
                        news.ID = result.Tables[0].Rows[i]["ID"].ToString();

                        news.PARENT_ID = result.Tables[0].Rows[i]["PARENT_ID"].ToString();

                        news.SV_ID = result.Tables[0].Rows[i]["SV_ID"].ToString();

                        news.CODE = result.Tables[0].Rows[i]["CODE"].ToString();

                        news.NAME = result.Tables[0].Rows[i]["NAME"].ToString();

                        news.NAME_GLOBAL = result.Tables[0].Rows[i]["NAME_GLOBAL"].ToString();

                        news.NAME_LOCAL = result.Tables[0].Rows[i]["NAME_LOCAL"].ToString();

                        news.DESCRIPTION = result.Tables[0].Rows[i]["DESCRIPTION"].ToString();

                        news.DESCRIPTION_GLOBAL = result.Tables[0].Rows[i]["DESCRIPTION_GLOBAL"].ToString();

                        news.DESCRIPTION_LOCAL = result.Tables[0].Rows[i]["DESCRIPTION_LOCAL"].ToString();

                        news.INTRODUCTION = result.Tables[0].Rows[i]["INTRODUCTION"].ToString();

                        news.INTRODUCTION_GLOBAL = result.Tables[0].Rows[i]["INTRODUCTION_GLOBAL"].ToString();

                        news.INTRODUCTION_LOCAL = result.Tables[0].Rows[i]["INTRODUCTION_LOCAL"].ToString();

                        news.ICON = result.Tables[0].Rows[i]["ICON"].ToString();

                        news.LOGO = result.Tables[0].Rows[i]["LOGO"].ToString();

                        news.CONTENT = result.Tables[0].Rows[i]["CONTENT"].ToString();

                        news.CONTENT_TYPE = result.Tables[0].Rows[i]["CONTENT_TYPE"].ToString();

                        news.CREATED_DATE = result.Tables[0].Rows[i]["CREATED_DATE"].ToString();

                        news.UPDATE_DATE = result.Tables[0].Rows[i]["UPDATE_DATE"].ToString();

                        // The LEVELS column fills the LEVEL property; every other property takes
                        // the column of the same name.
                        news.LEVEL = result.Tables[0].Rows[i]["LEVELS"].ToString();

                        news.IS_READ = result.Tables[0].Rows[i]["IS_READ"].ToString();

                        news.PROVINCE_ID = result.Tables[0].Rows[i]["PROVINCE_ID"].ToString();

                        news.TOPIC_ID = result.Tables[0].Rows[i]["TOPIC_ID"].ToString();

                        news.FROM_DATE = result.Tables[0].Rows[i]["FROM_DATE"].ToString();

                        news.TO_DATE = result.Tables[0].Rows[i]["TO_DATE"].ToString();

                        news.IS_SHOW = result.Tables[0].Rows[i]["IS_SHOW"].ToString();

                        news.TYPE = result.Tables[0].Rows[i]["TYPE"].ToString();

                        news.STATUS = result.Tables[0].Rows[i]["STATUS"].ToString();

                        news.NOTE = result.Tables[0].Rows[i]["NOTE"].ToString();

                        news.NAME_GLOBAL1 = result.Tables[0].Rows[i]["NAME_GLOBAL1"].ToString();

                        news.NAME_GLOBAL2 = result.Tables[0].Rows[i]["NAME_GLOBAL2"].ToString();

                        news.DESCRIPTION_GLOBAL1 = result.Tables[0].Rows[i]["DESCRIPTION_GLOBAL1"].ToString();

                        news.DESCRIPTION_GLOBAL2 = result.Tables[0].Rows[i]["DESCRIPTION_GLOBAL2"].ToString();

                        news.INTRODUCTION_GLOBAL1 = result.Tables[0].Rows[i]["INTRODUCTION_GLOBAL1"].ToString();

                        news.INTRODUCTION_GLOBAL2 = result.Tables[0].Rows[i]["INTRODUCTION_GLOBAL2"].ToString();

                        news.CONTENT_GLOBAL = result.Tables[0].Rows[i]["CONTENT_GLOBAL"].ToString();

                        news.CONTENT_GLOBAL1 = result.Tables[0].Rows[i]["CONTENT_GLOBAL1"].ToString();

                        news.CONTENT_GLOBAL2 = result.Tables[0].Rows[i]["CONTENT_GLOBAL2"].ToString();

                        rs.listNews[i] = news;
                    }
                }
                else
                {
                    // Status "1" with no listNews is returned when the procedure gives no DataSet
                    // or no rows.
                    rs.status = "1";
                    rs.message = "No data";
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the client receives the last status
                // set.
                logger.Info("Err:" + ex.ToString());
            }
            // The early returns for Redis and token failures skip this final log.
            logger.Info("Responase to web: " + rs.ToString());
            return Ok(rs);
        }
    }
}
