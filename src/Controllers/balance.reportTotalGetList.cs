/*
 * Handles a POST that returns, for each day in an inclusive date range, the campaign calendar
 * entries for that day, filtered by user and status. The JSON body is parsed and empty filters
 * become "-1". A Redis connection kept in the controller's memory cache under the key "redis" is
 * then reused or created, and the caller's token is checked through it before any data is read.
 * Every outcome is returned with HTTP 200 and told apart by responseCode: "0" success, "35"
 * rejected token, "-2" for Redis, date or unexpected errors.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using CommonObj.common;
using CommonObj.model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using ResfullApi.Models;
using ApiProcessToken.Models.banlance;
using System.Collections.Generic;
using ApiProcess.Models.balance;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult reportTotalGetList([FromBody] object sendData)
        {
            logger.Info("New request income reportTotalGetList :" + maskRequestToken(sendData));
            campaignCalebdarResponse res = new campaignCalebdarResponse();
            // These defaults act only as a fallback; each branch below overwrites responseCode and
            // responseMessage before returning.
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            try
            {
                // JObject.Parse throws on a body that is not a JSON object, and the outer catch
                // turns that into responseCode "-2".
                dynamic revData = JObject.Parse(sendData.ToString());
                string trxDateFrom = Convert.ToString(revData["fromDate"]);
                string trxDateTo = Convert.ToString(revData["toDate"]);
                string username = Convert.ToString(revData["users"]);
                string statement = Convert.ToString(revData["status"]);
                string isDefault = Convert.ToString(revData["isDefault"]);
                // An empty field is replaced with "-1". For the two dates this means a missing
                // fromDate or toDate later fails ParseExact and ends in responseCode "-2".
                if (String.IsNullOrEmpty(trxDateFrom)) trxDateFrom = "-1";
                if (String.IsNullOrEmpty(trxDateTo)) trxDateTo = "-1";
                if (String.IsNullOrEmpty(username)) username = "-1";
                if (String.IsNullOrEmpty(statement)) statement = "-1";
                if (String.IsNullOrEmpty(isDefault)) isDefault = "-1";
                string token = Convert.ToString(revData["token"]);
                string channel = Convert.ToString(revData["channel"]);
                string language = Convert.ToString(revData["language"]);
                if (String.IsNullOrEmpty(language)) language = "-1";
                // The Redis settings are read on every request but are only used when no cached
                // connection exists yet.
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                //Redis
                redisConnection redis;
                // The connection is shared by all requests through memoryCache. TryGetValue leaves
                // redis null when the key is absent, which is what the next check tests.
                memoryCache.TryGetValue("redis", out redis);
                // The entry is evicted after 2 minutes without access, and after 12 months at the
                // latest. SetSize is given because a size-limited MemoryCache rejects entries
                // without a size.
                if (redis == null)
                {
                    // Key not in cache, so get data.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSize(1024)
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12));
                    // Save data in cache
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked here; the isConnet test
                    // below covers a failed attempt.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets exactly one reconnect attempt. If that fails, the
                // request ends with "-2" before the token check.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    else
                    {
                        // Storing the reconnected object again resets both expirations for the
                        // shared entry.
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetSize(1024)
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12));
                        // Save data in cache
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                //Check token
                tokenObj tokenObj = null;
                // The token is validated against Redis using the client IP and channel. On
                // rejection the message text is fetched from Redis by channel, code "35" and
                // language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }
                DateTime firstDay = new DateTime();
                DateTime lastDay = new DateTime();
                // The inner try separates date-format failures from other errors in the log; the
                // response code is "-2" either way.
                try
                {
                    // Both dates must be exactly day/month/four-digit year with slashes. Because
                    // no time part is parsed, both values sit at midnight.
                    firstDay = DateTime.ParseExact(trxDateFrom, "dd/MM/yyyy", null);
                    lastDay = DateTime.ParseExact(trxDateTo, "dd/MM/yyyy", null);
                }
                catch (Exception e)
                {
                    logger.Info("exception convert date: " + e.ToString());
                    res.responseCode = "-2";
                    res.responseMessage = "System upgrade";
                    return Ok(res);
                }

                TimeSpan t = lastDay - firstDay;
                // Because both dates are at midnight, TotalDays is a whole number. From the 1st to
                // the 3rd of a month it gives 2, so the loop runs for i = 0, 1, 2: three days,
                // both ends included. If toDate is earlier than fromDate, the count is negative,
                // the loop never runs, and an empty list is returned as success.
                int NrOfDays = (int)t.TotalDays;
                List<campaignCalebdarObj> campaignCalebdarList = new List<campaignCalebdarObj>();
                for (int i = 0; i <= NrOfDays; i++)
                {
                    string date = firstDay.AddDays(i).ToString("dd/MM/yyyy");
                    // One data call is made per day, passing the same day as start and end, so a
                    // 31-day range makes 31 calls.
                    List<campaignObj> listItem = getListCommon.getListCamCalendar(username, date, date, statement);
                    campaignCalebdarObj campaignObj = new campaignCalebdarObj();
                    campaignObj.date = date;
                    campaignObj.list = listItem;
                    campaignCalebdarList.Add(campaignObj);
                }
                logger.Info("Call database balGetList success:");
                //return to web
                res.responseCode = "0";
                res.responseMessage = "Success";
                res.list = campaignCalebdarList;
            }
            catch (Exception e)
            {
                // Any exception from parsing, Redis, token lookup or the data calls lands here and
                // is reported as "-2".
                logger.Info("exception: " + e.ToString());
                res.responseCode = "-2";
                res.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + res.ToString());

            return Ok(res);
        }
    }
}
