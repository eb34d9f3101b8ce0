/*
 * Returns one page of messages in a chat, filtered by chatId, users and serviceId, through
 * usersDataAccess.USERS_CHAT_DETAIL_GET. Missing paging values fall back to a page size of
 * 100000000 and page 1. The request is logged from a clone with the token value replaced by "***".
 * The shared Redis connection from memoryCache is used for the token check. Paging totals come
 * from the first result row, every row becomes a usersChatDetail entry, and the reply is "1" "No
 * data" for an empty result or "-2" on an exception.
 */
using CommonObj;
using CommonObj.common;
using log4net.Config;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using ResfullApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Xml.Serialization;
using log4net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http.Headers;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {

        /// <summary>
        /// List usersChatDetail
        /// </summary>
        /// <param name="sendData"></param>
        /// <returns>status code.</returns>
        [HttpPost]
        public IActionResult usersChatDetailGet([FromBody] object sendData)
        {

            // No default status is set because every path below assigns both status and message.
            usersChatDetailList resp = new usersChatDetailList();
            try
            {
                // A malformed body throws here, before logging, and the reply becomes "-2" "System
                // Update".
                var req = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(req["token"]);
                string channel = Convert.ToString(req["channel"]);
                string chatId = Convert.ToString(req["chatId"]);
                string users = Convert.ToString(req["users"]);
                string serviceId = Convert.ToString(req["serviceId"]);
                string rowsOnPage = Convert.ToString(req["rowsOnPage"]);
                string seqPage = Convert.ToString(req["seqPage"]);
                string language = Convert.ToString(req["language"]);
                // With no page size, one page can hold up to 100000000 rows. For example, a
                // request with only chatId asks for page 1 of that size.
                if (string.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "100000000";

                if (string.IsNullOrEmpty(seqPage))
                    seqPage = "1";

                if (string.IsNullOrEmpty(language))
                    language = "0";


                // The clone keeps the "token" key but replaces its value with "***". The
                // ContainsKey check prevents adding a token key to a request that had none.
                JObject logReq = (JObject)req.DeepClone();
                if (logReq.ContainsKey("token"))
                    logReq["token"] = "***";
                logger.Info("New request income usersChatDetailGet :" + logReq.ToString());
                // Check redis connection
                string RedisHost = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // An absent or expired "redis" entry leaves redis null, which leads to a new
                // connection being built and cached.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    redis = new common.redisConnection(RedisHost, RedisPort, RedisPass);
                    // The connect result is ignored here; the isConnet() check below retries once
                    // if it failed.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A connection that is down gets one reconnect; if that fails too the reply is
                // "-2".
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
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetPriority(CacheItemPriority.High)
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetSize(1024);
                        // Storing the reconnected object again resets its expiration timers.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                // The token check runs only after Redis is available, and a failure returns "35"
                // with a fixed message.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resp.status = "35";
                    resp.message = "Check Authen false";
                    return Ok(resp);
                }
                // The argument order is chatId, rowsOnPage, seqPage, users, serviceId.
                DataSet dsUsersChatDetail = usersDataAccess.USERS_CHAT_DETAIL_GET(chatId, rowsOnPage, seqPage, users,serviceId)
;
                logger.Info("Call database USERS_CHAT_DETAIL_GET success:");
                // An empty or null result is answered as "1" "No data" rather than as an error.
                if (dsUsersChatDetail != null && dsUsersChatDetail.Tables[0].Rows.Count > 0)
                {
                    resp.status = "0";
                    resp.message = "Success";
                    // ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE are read from row 0 only, so the result
                    // is expected to repeat them on its first row.
                    resp.rowsOnPage = dsUsersChatDetail.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    resp.seqPage = dsUsersChatDetail.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    resp.totalPage = dsUsersChatDetail.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count, so every index is filled by the loop.
                    resp.listUsersChatDetail = new usersChatDetail[dsUsersChatDetail.Tables[0].Rows.Count];
                    for (int i = 0; i < dsUsersChatDetail.Tables[0].Rows.Count; i++)
                    {
                        usersChatDetail p = new usersChatDetail();
                        // Columns are renamed on the way out: vsysdate becomes createdDate, and
                        // USER_NAME_SEND and USER_NAME_RECEIVED become fullNamSend and
                        // fullNamReceived. A missing column throws and gives "-2".
                        p.seq = dsUsersChatDetail.Tables[0].Rows[i]["SEQ"].ToString();
                        p.id = dsUsersChatDetail.Tables[0].Rows[i]["ID"].ToString();
                        p.message = dsUsersChatDetail.Tables[0].Rows[i]["MESSAGE"].ToString();
                        p.chatId = dsUsersChatDetail.Tables[0].Rows[i]["CHAT_ID"].ToString();
                        p.isCheck = dsUsersChatDetail.Tables[0].Rows[i]["IS_CHECK"].ToString();
                        p.createdDate = dsUsersChatDetail.Tables[0].Rows[i]["vsysdate"].ToString();
                        p.userIdSend = dsUsersChatDetail.Tables[0].Rows[i]["USER_ID_SEND"].ToString();
                        p.fullNamSend = dsUsersChatDetail.Tables[0].Rows[i]["USER_NAME_SEND"].ToString();
                        p.userIdReceived = dsUsersChatDetail.Tables[0].Rows[i]["USER_ID_RECEIVED"].ToString();
                        p.fullNamReceived = dsUsersChatDetail.Tables[0].Rows[i]["USER_NAME_RECEIVED"].ToString();
                        resp.listUsersChatDetail[i] = p;
                    }

                }
                else
                {
                    // "1" separates an empty page from a failure, which is "-2".
                    resp.status = "1";
                    resp.message = "No data";
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, the failure here is logged at Error level.
                logger.Error("usersChatDetailGet error: " + ex.ToString());
                resp.status = "-2";
                resp.message = "System Update";
            }
            logger.Info("Responase to web: " + resp.ToString());
            // The reply is always HTTP 200, with the real outcome in resp.status.
            return Ok(resp);
        }



    }
}
