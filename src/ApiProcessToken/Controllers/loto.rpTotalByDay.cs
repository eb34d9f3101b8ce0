/*
 * Returns per-date summary rows (players, tickets, money, winners, benefit and sharing) over a
 * date range, filtered by subscriber, game, isEvening flag and payment channel. The token is
 * masked in the logged request and blank fields are filled with defaults. The Redis connection
 * kept in the shared memory cache is then fetched or reopened, the token is validated against
 * Redis, and lotoDataAccess.reTotalByDay runs. Each row becomes an rpTotalByDayObj, and all
 * answers are HTTP 200 with responseCode "0", "35" or "-2".
 */
using CommonObj.lotoModel;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult rpTotalByDay([FromBody] object sendData)
        {
            rpTotalByDayListObj rp = new rpTotalByDayListObj();
            rp.responseCode = "-1";
            rp.responseMessage = "Err unknow";
            // The regex replaces the value of a quoted "token" string with ***, allowing spaces
            // around the colon: {"msisdn":"1","token" : "abc"} is logged as
            // {"msisdn":"1","token":"***"}.
            string requestText = Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\"");
            logger.Info("Request from UI getCurentTerm: " + requestText);
            try
            {
                JObject jObj = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(jObj["msisdn"]);
                string gameId = Convert.ToString(jObj["gameId"]);
                string gameType = Convert.ToString(jObj["gameType"]);
                string isEvening = Convert.ToString(jObj["isEvening"]);
                string channel = Convert.ToString(jObj["channel"]);
                string fromDate = Convert.ToString(jObj["fromDate"]);
                string toDate = Convert.ToString(jObj["toDate"]);
                string token = Convert.ToString(jObj["token"]);
                string language = Convert.ToString(jObj["language"]);
                string channelPayment = Convert.ToString(jObj["channelPayment"]);
                // Language defaults to "1" and each filter to "-1". A missing key reads as ""
                // through Convert.ToString and gets the same default.
                if (string.IsNullOrEmpty(language)) language = "1";

                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(gameId)) gameId = "-1";
                if (string.IsNullOrEmpty(gameType)) gameType = "-1";
                if (string.IsNullOrEmpty(isEvening)) isEvening = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(channelPayment)) channelPayment = "-1";

                string ip_redis = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port_redis = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass_redis = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // The connection under "redis" is shared with the other report endpoints. A null
                // here means none is cached yet, so one is built, connected once without checking
                // the outcome, and stored.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // Two idle minutes evict the entry and twelve months is the hard limit. Size
                    // 1024 counts against the cache's SizeLimit if one is set.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(ip_redis, port_redis, pass_redis);
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // One reconnect attempt is made. Failure answers "-2" "System Update"; success
                // re-stores the object so its expiry restarts.
                if (!redis.isConnet())
                {
                    bool success = redis.connet();
                    if (!success)
                    {
                        logger.Info("Connect to redis false");
                        rp.responseCode = "-2";
                        rp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + rp.ToString());
                        return Ok(rp);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                tokenObj tokenObj = null;
                // checkToken validates the token for this client IP and channel against Redis. A
                // false result answers "35" with a message looked up by channel, code and
                // language.
                bool resultAuthen = CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj);
                if (!resultAuthen)
                {
                    // An error occurred 
                    logger.Info("Authen token false");
                    rp.responseCode = "35";
                    rp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, rp.responseCode, language);
                    logger.Info("confirmTicket response : " + rp.ToString());
                    return Ok(rp);
                }

                // Filters are passed by position as strings, so the order msisdn, fromDate,
                // toDate, gameId, gameType, isEvening, channelPayment has to match reTotalByDay's
                // parameters.
                DataSet ds = lotoDataAccess.reTotalByDay(msisdn, fromDate, toDate, gameId, gameType, isEvening, channelPayment);

                // Success is set before the rows are inspected, so an empty result returns "0"
                // with no list through the final return.
                rp.responseCode = "0";
                rp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, rp.responseCode, language);
                // Tables[0] on a DataSet with no tables, or a column name missing from the result
                // in the loop, throws into the catch. DBNull cells turn into "".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    rp.list = new rpTotalByDayObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        var data = new rpTotalByDayObj();
                        data.date = ds.Tables[0].Rows[i]["ngay"].ToString();
                        data.player = ds.Tables[0].Rows[i]["player"].ToString();
                        data.ticket = ds.Tables[0].Rows[i]["ticket"].ToString();
                        data.money = ds.Tables[0].Rows[i]["money"].ToString();
                        data.palyerWin = ds.Tables[0].Rows[i]["player_win"].ToString();
                        data.ticketWin = ds.Tables[0].Rows[i]["ticket_win"].ToString();
                        data.moneyWin = ds.Tables[0].Rows[i]["money_win"].ToString();
                        data.benefit = ds.Tables[0].Rows[i]["benefit"].ToString();
                        data.sharing = ds.Tables[0].Rows[i]["sharing"].ToString();
                        rp.list[i] = data;
                    }
                    return Ok(rp);
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try is answered with "-2" "System upgrade"; the exception
                // text is only logged.
                logger.Info("sendOtp exception: " + ex.ToString());
                rp.responseCode = "-2";
                rp.responseMessage = "System upgrade";
            }
            logger.Info("sendOtp response : " + rp.ToString());
            return Ok(rp);
        }
    }
}
