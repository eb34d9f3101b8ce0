/*
 * Returns a page of news records for a parent ID, filtered by service, user, show flag, type, code
 * and channel. It first makes sure the shared Redis connection is live and verifies the caller's
 * token. Ten of the twelve procedure arguments get fixed defaults when missing; serviceId and
 * users pass through as given, even when empty. Paging totals come from the first result row, and
 * every row becomes an svNews entry in listNews. An empty result gives status "1".
 */
using System;
using System.Data;
using ApiProcess.Controllers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System.Text.Json;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    /// Lop dai dien cho quan tri tin tuc tren web
    public partial class newsWeb : ControllerBase
    {
        // #region newsGetByParentId lay danh sach tin tu csdl api/newsWeb/newsGetByParentId/data POST
        /// <summary>
        /// Lay danh sach tin theo ID cha
        /// </summary>
        [HttpPost]
        public IActionResult newsGetByParentId([FromBody] dynamic sendData)
        {
            // Stays "-1" if an exception is thrown before a result status is set.
            svNewsList _resML = new svNewsList();
            _resML.status = "-1"; _resML.message = "Err unknow";
            logger.Info("haha:");
            try
            {
                logger.Info("bat dau:");
                // A separate parse is used only for logging, so the token can be overwritten with
                // *** without changing the copy read below. The replacement happens only when the
                // key is present.
                JObject logBody = JObject.Parse(sendData.ToString());
                if (logBody["token"] != null) logBody["token"] = "***";
                logger.Info("New request income newsGetByParentId :" + logBody.ToString());
                logger.Info("ketthuc:");
                // sendData is dynamic, so the body is parsed again to a JObject. A missing key
                // then reads as an empty string through Convert.ToString.
                dynamic jsonBody = JObject.Parse(sendData.ToString());
                string ID = Convert.ToString(jsonBody["ID"]);
                string serviceId = Convert.ToString(jsonBody["serviceId"]);

                string usename = Convert.ToString(jsonBody["users"]);
                string rowsOnPage = Convert.ToString(jsonBody["rowsOnPage"]);
                string seqPage = Convert.ToString(jsonBody["seqPage"]);
                string isGetContet = Convert.ToString(jsonBody["isGetContet"]);
                string isShow = Convert.ToString(jsonBody["isShow"]);
                string type = Convert.ToString(jsonBody["type"]);
                string channel = Convert.ToString(jsonBody["channel"]);
                string code = Convert.ToString(jsonBody["code"]);
                string isGetChildById = Convert.ToString(jsonBody["isGetChildById"]);


                // Without paging input, the request asks for page 1 with a page size of 100000000.
                if (string.IsNullOrEmpty(rowsOnPage))
                {
                    rowsOnPage = "100000000";
                }

                if (string.IsNullOrEmpty(seqPage))
                {
                    seqPage = "1";
                }

                if (string.IsNullOrEmpty(isGetContet))
                {
                    isGetContet = "-1";
                }

                if (string.IsNullOrEmpty(isShow))
                {
                    isShow = "-1";
                }

                if (string.IsNullOrEmpty(type))
                {
                    type = "-1";
                }

                if (string.IsNullOrEmpty(code))
                {
                    code = "-1";
                }


                // An empty ID becomes "-1000" and is passed to the procedure as the parent ID.
                if (string.IsNullOrEmpty(ID))
                {
                    ID = "-1000";
                }

                // The "APP" default applies to both the token check and the procedure call, so a
                // request without a channel is authenticated as channel "APP".
                if (string.IsNullOrEmpty(channel))
                {
                    channel = "APP";
                }


                string language = Convert.ToString(jsonBody["language"]);
                string token = Convert.ToString(jsonBody["token"]);
                string redisIP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // language and isGetChildById both default to "0", and both are set before the
                // summary log below.
                if (string.IsNullOrEmpty(language)) language = "0";

                if (string.IsNullOrEmpty(isGetChildById)) isGetChildById = "0";

                // Logs the arguments after defaults are applied, so it shows the values actually
                // sent. Channel, code, language and isGetChildById are not included.
                logger.Info("ID=" + ID + " SV_ID=" + serviceId + " USERS=" + usename + " rowsOnPage=" + rowsOnPage + " seqPage=" + seqPage + " isGetContet=" + isGetContet + " isShow=" + isShow + " type=" + type);
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;

                // Uses the same "redis" cache entry as the other actions and creates a connection
                // only when none is found.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry expires after two minutes without access, or after twelve months
                    // at most. A request within every two minutes keeps it alive.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    redis = new redisConnection(redisIP, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }


                if (!redis.isConnet())
                {
                    // A single reconnect attempt is made; failure returns status "-2" and skips
                    // the token check and the query.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        _resML.status = "-2";
                        _resML.message = "System Update";
                        logger.Info("confirmTicket response : " + _resML.ToString());
                        return Ok(_resML);
                    }

                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetSize(1024);
                    // Storing the entry again after a reconnect restarts its expiration windows.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A rejected token returns status "35" before the database is queried.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    _resML.status = "35";
                    _resML.message = "Check Authen false";
                    return Ok(_resML);
                }

                // All twelve values are passed as strings, including the page size and page
                // number.
                DataSet ds = newsWebDataAccess.sv_news_getByParentId(ID, serviceId, usename, rowsOnPage, seqPage, isGetContet, isShow, type, channel, language, code, isGetChildById);
                logger.Info("Call database sv_news_getByParentId success:");
                // A null DataSet fails the && test and yields "No data" rather than an exception.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    _resML.status = "0";
                    _resML.message = "Success";
                    // The paging fields are copied from the first row only and are not computed
                    // here. For example, with rowsOnPage "10" and seqPage "2", the reply carries
                    // whatever ROW_ON_PAGE, SEQ_PAGE, TOTAL_PAGE, TOTAL_SUB and TOTAL_NOT_READ
                    // that row holds.
                    _resML.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _resML.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    _resML.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    _resML.totalSub = ds.Tables[0].Rows[0]["TOTAL_SUB"].ToString();
                    _resML.totalNotRead = ds.Tables[0].Rows[0]["TOTAL_NOT_READ"].ToString();

                    // The array has one slot per returned row, filled in row order.
                    _resML.listNews = new svNews[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        svNews localSV = new svNews();
                        // Each column is read with ToString, so DBNull values become empty
                        // strings.
                        localSV.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                        localSV.PARENT_ID = ds.Tables[0].Rows[i]["PARENT_ID"].ToString();
                        localSV.SV_ID = ds.Tables[0].Rows[i]["SV_ID"].ToString();
                        localSV.CODE = ds.Tables[0].Rows[i]["CODE"].ToString();
                        localSV.NAME = ds.Tables[0].Rows[i]["NAME"].ToString();
                        localSV.NAME_GLOBAL = ds.Tables[0].Rows[i]["NAME_GLOBAL"].ToString();
                        localSV.NAME_LOCAL = ds.Tables[0].Rows[i]["NAME_LOCAL"].ToString();
                        localSV.DESCRIPTION = ds.Tables[0].Rows[i]["DESCRIPTION"].ToString();
                        localSV.DESCRIPTION_GLOBAL = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL"].ToString();
                        localSV.DESCRIPTION_LOCAL = ds.Tables[0].Rows[i]["DESCRIPTION_LOCAL"].ToString();
                        localSV.INTRODUCTION = ds.Tables[0].Rows[i]["INTRODUCTION"].ToString();
                        localSV.INTRODUCTION_GLOBAL = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL"].ToString();
                        localSV.INTRODUCTION_LOCAL = ds.Tables[0].Rows[i]["INTRODUCTION_LOCAL"].ToString();
                        localSV.ICON = ds.Tables[0].Rows[i]["ICON"].ToString();
                        localSV.LOGO = ds.Tables[0].Rows[i]["LOGO"].ToString();
                        localSV.CONTENT = ds.Tables[0].Rows[i]["CONTENT"].ToString();
                        localSV.CONTENT_TYPE = ds.Tables[0].Rows[i]["CONTENT_TYPE"].ToString();
                        localSV.CREATED_DATE = ds.Tables[0].Rows[i]["CREATED_DATE"].ToString();
                        localSV.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                        // The LEVELS column fills LEVEL; the other properties take the column of
                        // the same name.
                        localSV.LEVEL = ds.Tables[0].Rows[i]["LEVELS"].ToString();
                        localSV.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                        localSV.IS_READ = ds.Tables[0].Rows[i]["IS_READ"].ToString();
                        localSV.PROVINCE_ID = ds.Tables[0].Rows[i]["PROVINCE_ID"].ToString();
                        localSV.TOPIC_ID = ds.Tables[0].Rows[i]["TOPIC_ID"].ToString();
                        localSV.FROM_DATE = ds.Tables[0].Rows[i]["FROM_DATE"].ToString();
                        localSV.TO_DATE = ds.Tables[0].Rows[i]["TO_DATE"].ToString();
                        localSV.IS_SHOW = ds.Tables[0].Rows[i]["IS_SHOW"].ToString();
                        localSV.TYPE = ds.Tables[0].Rows[i]["TYPE"].ToString();
                        localSV.STATUS = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        localSV.NOTE = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        localSV.NAME_GLOBAL1 = ds.Tables[0].Rows[i]["NAME_GLOBAL1"].ToString();
                        localSV.NAME_GLOBAL2 = ds.Tables[0].Rows[i]["NAME_GLOBAL2"].ToString();
                        localSV.DESCRIPTION_GLOBAL1 = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL1"].ToString();
                        localSV.DESCRIPTION_GLOBAL2 = ds.Tables[0].Rows[i]["DESCRIPTION_GLOBAL2"].ToString();
                        localSV.INTRODUCTION_GLOBAL1 = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL1"].ToString();
                        localSV.INTRODUCTION_GLOBAL2 = ds.Tables[0].Rows[i]["INTRODUCTION_GLOBAL2"].ToString();
                        localSV.CONTENT_GLOBAL = ds.Tables[0].Rows[i]["CONTENT_GLOBAL"].ToString();
                        localSV.CONTENT_GLOBAL1 = ds.Tables[0].Rows[i]["CONTENT_GLOBAL1"].ToString();
                        localSV.CONTENT_GLOBAL2 = ds.Tables[0].Rows[i]["CONTENT_GLOBAL2"].ToString();

                        _resML.listNews[i] = localSV;
                    }
                }
                else
                {
                    // Status "1" is returned with no paging fields or list when no rows come back.
                    _resML.status = "1";
                    _resML.message = "No data";
                }

            }
            catch (Exception ex)
            {
                // The exception is logged, and the method still returns 200 with the last status
                // set.
                logger.Info("Err: loi roi" + ex.ToString());
            }
            // The early returns for Redis and token failures skip this final log.
            logger.Info("Responase to web: " + _resML.ToString());
            return Ok(_resML);
        }
    }
}
