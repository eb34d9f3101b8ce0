/*
 * Builds a day-by-day calendar of campaigns between two dates after verifying the caller's token,
 * and also holds the helper that hides the token in request logs. calendarGetList parses the body,
 * gets or rebuilds the Redis connection cached under key "redis" in memory, and checks the token.
 * It then parses both dates as dd/MM/yyyy and calls the campaign lookup once for each day in the
 * range. Each day becomes one entry with its date string and that day's campaigns.
 * maskRequestToken is also called by the caShortCodeGetList and camAddInsert actions.
 */
using ApiProcess.Models.balance;
using CommonObj;
using CommonObj.common;
using log4net;
using ApiProcess.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        //Get CampaignList
        [HttpPost]
        public IActionResult calendarGetList([FromBody] Object sendData)
        {
            logger.Info("New request income calendarGetList :" + maskRequestToken(sendData));
            campaignCalebdarResponse result = new campaignCalebdarResponse();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";
            try
            {
                dynamic dynObj = JObject.Parse(sendData.ToString());
                String users = Convert.ToString(dynObj["users"]);
                String status = Convert.ToString(dynObj["status"]);
                String fromDate = Convert.ToString(dynObj["fromDate"]);
                String toDate = Convert.ToString(dynObj["toDate"]);
                // Blank dates, user and status become "-1". A "-1" date cannot parse as
                // dd/MM/yyyy, so in practice both dates are required.
                if (String.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (String.IsNullOrEmpty(toDate)) toDate = "-1";
                if (String.IsNullOrEmpty(users)) users = "-1";
                if (String.IsNullOrEmpty(status)) status = "-1";
                String token = Convert.ToString(dynObj["token"]);
                String channel = Convert.ToString(dynObj["channel"]);
                String language = Convert.ToString(dynObj["language"]);
                if (String.IsNullOrEmpty(language)) language = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = null;
                // The connection is rebuilt on a miss or when the cached value is null. The new
                // connection is stored even if its first connect fails, because the check below
                // retries once.
                if (!memoryCache.TryGetValue("redis", out redis) || redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, cacheEntryOptions);
                }
                // A failed reconnect returns -2 before the token is looked at. A successful one
                // stores the handle again, renewing its two-minute sliding expiry.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        result.responseCode = "-2";
                        result.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + result.ToString());
                        return Ok(result);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                        memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;
                // The token is validated against the client IP and channel through Redis. On
                // failure, code 35 gets its message from Redis in the requested language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }

                DateTime date1 = new DateTime();
                DateTime date2 = new DateTime();
                // Date parsing has its own catch, so a bad date is logged and answered with -2
                // right here rather than through the outer handler.
                try
                {
                    // With a null provider, the current culture supplies the date separator that
                    // the / in the pattern stands for.
                    date1 = DateTime.ParseExact(fromDate, "dd/MM/yyyy", null);
                    date2 = DateTime.ParseExact(toDate, "dd/MM/yyyy", null);
                }
                catch (Exception e)
                {
                    logger.Info("exception convert date: " + e.ToString());
                    result.responseCode = "-2";
                    result.responseMessage = "System upgrade";
                    logger.Info("Responase to web: " + result.ToString());
                    return Ok(result);
                }

                // Both dates parse to midnight, so TotalDays is a whole number. For example, a
                // from-date two days before the to-date gives totalDays 2, and the loop runs for i
                // = 0, 1 and 2, producing three entries with both ends included. If the to-date is
                // earlier, totalDays is negative, the loop does not run, and an empty list is
                // returned as a success.
                TimeSpan t = date2 - date1;
                int totalDays = (int)t.TotalDays;
                List<campaignCalebdarObj> listCamCa = new List<campaignCalebdarObj>();
                for (int i = 0; i <= totalDays; i++)
                {
                    var currentDate = date1.AddDays(i).ToString("dd/MM/yyyy");
                    // The lookup gets the same date as both bounds, so the range costs one
                    // database call per day.
                    var listCam = ApiProcessToken.Models.banlance.getListCommon.getListCamCalendar(users, currentDate, currentDate, status);

                    campaignCalebdarObj inf = new campaignCalebdarObj();
                    inf.date = currentDate;
                    inf.list = listCam;
                    listCamCa.Add(inf);
                }
                logger.Info("Call database balGetList success:");
                // Success is set only after every day's lookup has returned without throwing.
                result.responseCode = "0";
                result.responseMessage = "Success";
                result.list = listCamCa;
            }
            catch (Exception e)
            {
                // Any other exception, including a body that is not valid JSON, ends with -2.
                logger.Info("exception: " + e.ToString());
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + result.ToString());
            return Ok(result);
        }

        /// <summary>
        /// Returns the body as single-line JSON with any token value replaced by ***, so tokens
        /// stay out of the logs. A body that fails to parse as a JSON object is not logged at all;
        /// a fixed placeholder is returned instead, so the logging call itself cannot throw.
        /// </summary>
        private static string maskRequestToken(Object sendData)
        {
            try
            {
                JObject obj = JObject.Parse(sendData.ToString());
                // The key is replaced only when it is present, so a body without a token is logged
                // unchanged apart from formatting.
                if (obj["token"] != null) obj["token"] = "***";
                return obj.ToString(Formatting.None);
            }
            catch (Exception)
            {
                return "<unparsed request>";
            }
        }
    }
}
