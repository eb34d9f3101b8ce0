/*
 * Serves a POST action that returns per-day totals of players, tickets, money, winnings, benefit
 * and sharing, filtered by phone number, date range and payment channel. The request JSON is read
 * field by field, and blank fields are replaced by "-1". A redisConnection is then taken from the
 * shared memory cache, or created or reconnected if needed, and the token is checked against it
 * before the database is queried. Each row of the first result table becomes one rpTotalByDayObj
 * in res.list. The response code is -2 when Redis is unavailable or any exception occurs, 35 for a
 * rejected token, and 0 once the query returns.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        //api trả thông tin thống kê thu chi theo ngày
        [HttpPost]
        public IActionResult rpTotalByDayLkps([FromBody] dynamic sendData)
        {
            // Code -1 "Err unknow" is only a starting value; every path below overwrites it before
            // returning.
            CommonObj.lotoModel.rpTotalByDayListObj res = new CommonObj.lotoModel.rpTotalByDayListObj();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {
                // A missing key gives a null JToken, which Convert.ToString turns into an empty
                // string, so the IsNullOrEmpty checks below catch both absent and blank fields.
                // Invalid JSON throws here and ends in the -2 catch.
                var json = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(json["msisdn"]);
                string channel = Convert.ToString(json["channel"]);
                string txtDate = Convert.ToString(json["fromDate"]);
                string txtEndDdate = Convert.ToString(json["toDate"]);
                string token = Convert.ToString(json["token"]);
                string language = Convert.ToString(json["language"]);
                // Example: {"msisdn":"","channel":"APP"} leaves msisdn, both dates and
                // channelPayment as "-1" and language as "1", so the data layer receives the
                // string "-1" rather than an empty value.
                if (String.IsNullOrEmpty(language)) language = "1";

                if (String.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (String.IsNullOrEmpty(txtDate)) txtDate = "-1";
                if (String.IsNullOrEmpty(txtEndDdate)) txtEndDdate = "-1";
                if (String.IsNullOrEmpty(channel)) channel = "-1";
                if (String.IsNullOrEmpty(txtEndDdate)) txtEndDdate = "-1";

                string channelPayment = Convert.ToString(json["channelPayment"]);
                if (String.IsNullOrEmpty(channelPayment)) channelPayment = "-1";

                // The Redis settings are read on every call but are used only when a new
                // connection has to be built.
                var redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // The connection is shared through the memory cache under the key "redis". A miss
                // leaves redis null, which triggers the creation branch.
                memoryCache.TryGetValue<CommonObj.common.redisConnection>("redis", out redis);
                if (redis == null)
                {
                    // The entry is removed after 2 minutes without a read or after 12 months,
                    // whichever comes first. Its size of 1024 counts toward any size limit the
                    // cache is configured with.
                    var cacheOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked here; the isConnet test
                    // below covers a failed attempt.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                // A cached connection may have dropped, so one reconnect is tried. If it fails,
                // the request ends with -2 before any token check.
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

                        var cacheOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        // Storing the connection again after a successful reconnect replaces the
                        // cache entry and restarts its expiration.
                        memoryCache.Set("redis", redis, cacheOptions);
                    }
                }
                CommonObj.model.tokenObj tokenObj = null;
                // checkToken works from the client IP, token and channel through the Redis
                // connection. The tokenObj it fills is not used further in this action.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    // The error text is looked up in Redis by channel, response code and language.
                    res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }

                // This query runs only after the token has passed. Code 0 and its message are set
                // before the rows are inspected.
                DataSet ds = ResfullApi.Models.bet.lotoDataAccess.reTotalByDayLkps(msisdn, txtDate, txtEndDdate, channelPayment);
                res.responseCode = "0";
                res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                // With a null DataSet or no rows, the method falls through to the final return
                // with code 0 and no list. A DataSet with no tables makes Tables[0] throw, which
                // ends in the catch.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {

                    res.list = new  CommonObj.lotoModel.rpTotalByDayObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        CommonObj.lotoModel.rpTotalByDayObj obj = new  CommonObj.lotoModel.rpTotalByDayObj();
                        // Every column is copied as text, and the "ngay" column supplies the date.
                        obj.date = ds.Tables[0].Rows[i]["ngay"].ToString();
                        obj.player = ds.Tables[0].Rows[i]["player"].ToString();
                        obj.ticket = ds.Tables[0].Rows[i]["ticket"].ToString();
                        obj.money = ds.Tables[0].Rows[i]["money"].ToString();
                        obj.palyerWin = ds.Tables[0].Rows[i]["player_win"].ToString();
                        obj.ticketWin = ds.Tables[0].Rows[i]["ticket_win"].ToString();
                        obj.moneyWin = ds.Tables[0].Rows[i]["money_win"].ToString();
                        obj.benefit = ds.Tables[0].Rows[i]["benefit"].ToString();
                        obj.sharing = ds.Tables[0].Rows[i]["sharing"].ToString();
                        res.list[i] = obj;
                    }
                    return Ok(res);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a JSON parse error or a database error, becomes -2
                // "System upgrade".
                logger.Info("sendOtp exception: " + ex.ToString());
                res.responseCode = "-2";
                res.responseMessage = "System upgrade";
            }
            logger.Info("sendOtp response : " + res.ToString());
            return Ok(res);
        }
    }
}
