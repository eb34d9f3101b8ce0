/*
 * Returns revenue totals per day for a date range, buying channel and pack. The endpoint reads
 * token, channel, fromDate, toDate, channelBuy and pack from the JSON body, and empty filters
 * become "-1". It gets the Redis connection shared through the memory cache under "redis",
 * reconnecting once if it has dropped, and checks the token. It then calls
 * THAILAN_CMS_TOTAL_REVENUE and maps each row of the first table into a totalRevenueObj with user,
 * transaction, ticket, money, win and profit figures as text. Every return goes through Ok;
 * responseCode "0", "-2", "35" or "-1" tells the caller what happened.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using CommonObj.lotoModel;
using CommonObj.model;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
using log4net;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {

        [HttpPost]

        public IActionResult cmsTotalRevenue([FromBody] dynamic sendData)
        {
            // The response starts at "-1"/"Err unknow", which is returned if an exception is
            // caught before the query succeeds.
            CommonObj.lotoModel.totalRevenueList b = new CommonObj.lotoModel.totalRevenueList();
            b.responseCode = "-1";
            b.responseMessage = "Err unknow";
            logger.Info("Request from UI cmsTotalRevenue: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            String fromDate = String.Empty;
            String toDate = String.Empty;
            String channelBuy = String.Empty;
            String token = String.Empty;
            String channel = String.Empty;
            String pack = String.Empty;
            String domain = String.Empty;
            try
            {
                // The body's text is parsed as JSON; malformed input throws and falls into the
                // catch with the default code.
                JObject str = JObject.Parse(sendData.ToString());
                token = Convert.ToString(str["token"]);
                channel = Convert.ToString(str["channel"]);
                fromDate = Convert.ToString(str["fromDate"]);
                toDate = Convert.ToString(str["toDate"]);
                channelBuy = Convert.ToString(str["channelBuy"]);
                pack = Convert.ToString(str["pack"]);

                // Each empty or missing filter, pack included, is replaced with "-1" so the
                // data-access call gets non-empty strings; token is not defaulted.
                if (String.IsNullOrEmpty(channel))
                {
                    channel = "-1";
                }

                if (String.IsNullOrEmpty(fromDate))
                {
                    fromDate = "-1";
                }

                if (String.IsNullOrEmpty(toDate))
                {
                    toDate = "-1";
                }

                if (String.IsNullOrEmpty(channelBuy))
                {
                    channelBuy = "-1";
                }

                if (String.IsNullOrEmpty(pack))
                {
                    pack = "-1";
                }

                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPost = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The client's address is sent to checkToken along with the token and channel.
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // A cache miss or an evicted entry leaves redis null, and a new connection is
                // built and stored for all requests.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // A two-minute sliding window evicts an idle entry long before the
                    // twelve-month absolute limit; Size matters only under a configured size
                    // limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                                .SetSize(1024)
                                                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                                .SetPriority(CacheItemPriority.High);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPost, redisPass);
                    // This first connect result is not checked, because the isConnet test right
                    // below retries it.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A dropped connection gets one retry; failure returns "-2", and success stores
                // the instance again with renewed expiry.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        b.responseCode = "-2";
                        b.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + b.ToString());
                        return Ok(b);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                                    .SetSize(1024)
                                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                    .SetPriority(CacheItemPriority.High);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    b.responseCode = "35";
                    // The text for code "35" is looked up in Redis for this channel.
                    b.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, b.responseCode, "0");
                    logger.Info("cmsTotalRevenue response : " + b.ToString());
                    return Ok(b);
                }
                // fromDate, toDate, channelBuy and pack are passed as strings, with "-1" standing
                // for any field that was empty.
                DataSet getBy = ResfullApi.Models.bet.lotoDataAccess.THAILAN_CMS_TOTAL_REVENUE(fromDate, toDate, channelBuy, pack);



                // "0" is set before the rows are read, so an empty or null DataSet still returns
                // success with list unassigned.
                b.responseCode = "0";
                b.responseMessage = "Success";
                logger.Info("Call database THAILAN_CMS_TOTAL_REVENUE success:");
                if (getBy != null && getBy.Tables[0].Rows.Count > 0)
                {
                    b.list = new CommonObj.lotoModel.totalRevenueObj[getBy.Tables[0].Rows.Count];
                    for (int i = 0; i < getBy.Tables[0].Rows.Count; i++)
                    {
                        CommonObj.lotoModel.totalRevenueObj obj = new CommonObj.lotoModel.totalRevenueObj();
                        obj.stt = getBy.Tables[0].Rows[i]["stt"].ToString();
                        // The ngay column fills date, and total_tran fills totalTrans; NULL values
                        // become empty strings.
                        obj.date = getBy.Tables[0].Rows[i]["ngay"].ToString();
                        obj.totalUser = getBy.Tables[0].Rows[i]["total_users"].ToString();
                        obj.totalTrans = getBy.Tables[0].Rows[i]["total_tran"].ToString();
                        obj.totalTicket = getBy.Tables[0].Rows[i]["total_ticket"].ToString();                        
                        obj.totalMoney = getBy.Tables[0].Rows[i]["total_money"].ToString();
                        obj.totalWin = getBy.Tables[0].Rows[i]["total_win"].ToString();
                        obj.moneyWin = getBy.Tables[0].Rows[i]["money_win"].ToString();
                        obj.profit = getBy.Tables[0].Rows[i]["profit"].ToString();
                        b.list[i] = obj;
                    }

                }

                



                return Ok(b);
            }
            catch (Exception ex)
            {
                // The exception is only logged, and the method falls through to return the
                // prepared response.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }

            logger.Info("confirmTicket response : " + b.ToString());
            return Ok(b);
        }

     
    }
}
