/*
 * Answers a POST with ticket detail rows for one subscriber over a date range, optionally narrowed
 * by win status and payment channel. The JSON body is reparsed and read field by field, and blank
 * fields get defaults. A Redis connection held in the shared memory cache is then fetched, created
 * or reopened, and the token is checked against it before lotoDataAccess.reSearDeatailBetLkps
 * runs. Each result row is copied into a reSearchDetailBetObj, and every outcome goes back as HTTP
 * 200 with responseCode "0", "35" or "-2".
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ResfullApi;
using ResfullApi.Models.bet;
using log4net;
using log4net.Config;
using Newtonsoft.Json.Linq;
using CommonObj.model;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using CommonObj.common;
using Newtonsoft.Json.Converters;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using Microsoft.Extensions.Configuration;
using CommonObj.lotoModel;
using Microsoft.AspNetCore.Cors;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult rpSearchDetailTicketLkps([FromBody] dynamic sendData)
        {

            reSearchDetailBetListObj response = new reSearchDetailBetListObj();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {
                JObject jsonObj = JObject.Parse(sendData.ToString());
                // A key absent from the body yields a null JToken, and Convert.ToString(null)
                // returns an empty string, so missing and empty fields reach the defaults below in
                // the same form.
                string msisdn = Convert.ToString(jsonObj["msisdn"]);
                string channel = Convert.ToString(jsonObj["channel"]);
                string token = Convert.ToString(jsonObj["token"]);
                string language = Convert.ToString(jsonObj["language"]);
                string fromDate = Convert.ToString(jsonObj["fromDate"]);
                string toDate = Convert.ToString(jsonObj["toDate"]);


                string isWin = Convert.ToString(jsonObj["isWin"]);
                string channelPayment = Convert.ToString(jsonObj["channelPayment"]);

                // Language falls back to "1" and every filter to "-1". For example,
                // {"msisdn":"","isWin":"1"} ends with msisdn "-1", isWin "1", and fromDate,
                // toDate, channel and channelPayment all "-1".
                if (string.IsNullOrEmpty(language)) language = "1";
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(isWin)) isWin = "-1";
                if (string.IsNullOrEmpty(channelPayment)) channelPayment = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis = null;
                // One redisConnection is kept under the cache key "redis" and reused by every
                // request. The other report endpoints of this controller read and write the same
                // key, so whichever runs first creates it.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The 2-minute sliding window drops the cached connection after two minutes
                    // with no request, and 12 months is the hard limit. The size of 1024 counts
                    // against the cache's SizeLimit when one is configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    // Keep in cache for this time, reset time if accessed.
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))

                    // Remove from cache after this time, regardless of sliding expiration
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))

                    // Cache size
                    .SetSize(1024)

                    // Priority on removing when reaching size limit (memory pressure)
                    .SetPriority(CacheItemPriority.High);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // The connet result above is not checked, so this test catches a failed first
                // attempt as well as a dropped link. One reconnect is tried. On success the same
                // object is stored again so its expiry starts over; on failure the request ends
                // with "-2" before any token check.
                if (!redis.isConnet())
                {
                    if (redis.connet()) {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        // Keep in cache for this time, reset time if accessed.
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))

                        // Remove from cache after this time, regardless of sliding expiration
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))

                        // Cache size
                        .SetSize(1024)

                        // Priority on removing when reaching size limit (memory pressure)
                        .SetPriority(CacheItemPriority.High);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    } else {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    
                }
                tokenObj tokenObj = null;
                // checkToken validates the token for this client IP and channel using Redis and
                // fills tokenObj through ref. On failure the code is "35" and the message text is
                // looked up in Redis by channel, code and language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                // A "USER" token may only query its own number. A token for "111" asking about
                // "222" gets "35", and so does a request that omits msisdn, since it became "-1".
                // Other roles may query any msisdn.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.msisdn != msisdn)
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }

                DataSet ds = lotoDataAccess.reSearDeatailBetLkps(msisdn, fromDate, toDate, channelPayment, isWin);
                // Success is set before the rows are examined, so a query with no rows still
                // answers "0", with list left unset, through the final return.
                response.responseCode = "0";
                response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                // Tables[0] throws on a DataSet with no tables, and a column name missing from the
                // result throws inside the loop; both end in the catch as "-2". DBNull cells
                // become empty strings through ToString.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.list = new reSearchDetailBetObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) // Loop qua tung danh sách tra dc(123,123,..)
                    {
                        reSearchDetailBetObj tmp = new reSearchDetailBetObj();
                        tmp.msisdn = ds.Tables[0].Rows[i]["USERS"].ToString();
                        tmp.channel = ds.Tables[0].Rows[i]["CHANNEL"].ToString();
                        tmp.ticketId = ds.Tables[0].Rows[i]["ticketID"].ToString();
                        tmp.ticketCode = ds.Tables[0].Rows[i]["ticketCode"].ToString();
                        tmp.buyTime = ds.Tables[0].Rows[i]["vsysdate"].ToString();
                        tmp.drawTime = ds.Tables[0].Rows[i]["DATE_RANDOM"].ToString();
                        tmp.money = ds.Tables[0].Rows[i]["MONEY"].ToString();
                        tmp.moneyWin = ds.Tables[0].Rows[i]["MONEY_WIN"].ToString();
                        tmp.result = ds.Tables[0].Rows[i]["str"].ToString();

                        response.list[i] = tmp;
                    }

                    return Ok(response);
                }

            }
            catch (Exception ex)
            {
                // Any exception from parsing, Redis, the token check, the query or row mapping is
                // reported to the caller only as "-2" "System upgrade"; the exception text goes to
                // the log.
                logger.Info("sendOtp exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("sendOtp response : " + response.ToString());
            return Ok(response);
        }
    }
}
