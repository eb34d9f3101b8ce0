/*
 * Serves a POST action that returns per-day totals for a phone number, game type, evening flag,
 * date range and payment channel. Along with overall winnings, it reports ticket and money counts
 * for three winning lots. It logs a copy of the request with the token replaced, fills absent
 * fields with "-1", and gets or reconnects the shared Redis connection from the memory cache. It
 * then checks the token and maps each row of the first result table into responseObj.list. The
 * response code is -2 on Redis failure or an exception, 35 for a rejected token, and 0 once the
 * query returns.
 */
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System;
using System.Linq;
using CommonObj.model;
using CommonObj.common;
namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult rpTotalByPrizeBolet([FromBody] object sendData)
        {
            CommonObj.lotoModel.rpTotalByDayPrizwBoletListObj responseObj = new CommonObj.lotoModel.rpTotalByDayPrizwBoletListObj();
            responseObj.responseCode = "-1";
            responseObj.responseMessage = "Err unknow";
            // sendData is bound as object. Concatenating it with "" gives its string form, and a
            // null body gives an empty string.
            String requestLog = sendData + "";
            try
            {
                // Only a copy is parsed here, for logging: a top-level "token" key is replaced by
                // "***" before the request is written out.
                JObject logData = JObject.Parse(requestLog);
                if (logData["token"] != null)
                    logData["token"] = "***";
                requestLog = logData.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception)
            {
            }
            // If the body is not valid JSON, the parse above throws and is ignored, so the text is
            // logged as received. The second parse below then throws as well, and the request ends
            // with -2.
            logger.Info("Request from UI getCurentTerm: " + requestLog);
            try
            {
                // This parse starts again from the original body, not from the masked copy, so the
                // real token reaches authentication.
                JObject jsonToken = JObject.Parse(sendData.ToString());
                String msisdn = Convert.ToString(jsonToken["msisdn"]);
                String gameType = Convert.ToString(jsonToken["gameType"]);
                String isEvening = Convert.ToString(jsonToken["isEvening"]);
                String channel = Convert.ToString(jsonToken["channel"]);
                String fromDate = Convert.ToString(jsonToken["fromDate"]);
                String toDate = Convert.ToString(jsonToken["toDate"]);
                String token = Convert.ToString(jsonToken["token"]);
                String language = Convert.ToString(jsonToken["language"]);
                String channelPayment = Convert.ToString(jsonToken["channelPayment"]);
                
                // Each blank or missing field becomes "-1". For example, {"gameType":"2"} yields
                // "-1" for msisdn, isEvening, both dates, channel and channelPayment, and "1" for
                // language.
                if (String.IsNullOrEmpty(language))
                    language = "1";
                if (String.IsNullOrEmpty(msisdn))
                    msisdn = "-1";
                if (String.IsNullOrEmpty(gameType))
                    gameType = "-1";
                if (String.IsNullOrEmpty(isEvening))
                    isEvening = "-1";
                if (String.IsNullOrEmpty(toDate))
                    toDate = "-1";
                if (String.IsNullOrEmpty(channel))
                    channel = "-1";
                if (String.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (String.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (String.IsNullOrEmpty(channelPayment))
                    channelPayment = "-1";
                
                redisConnection redis = null;
                String ipRedis = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String portRedis = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String passRedis = Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // This action uses the boolean returned by TryGetValue. A miss creates, connects
                // and caches a new connection, while a hit takes the cached one as is.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // The entry is removed after 2 minutes unread or after 12 months at most. Its
                    // size of 1024 counts toward any limit the cache is configured with.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetPriority(CacheItemPriority.High)
                       .SetSize(1024)
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2));
                    // Save data in cache.
                    redis = new CommonObj.common.redisConnection(ipRedis, portRedis, passRedis);
                    // The result of this connect is ignored; the isConnet check right after it
                    // retries once if the attempt failed.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A stale or failed connection gets one reconnect. If that fails, the request
                // returns -2 before the token is checked.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {

                        logger.Info("Connect to redis false");
                        responseObj.responseCode = "-2";
                        responseObj.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responseObj.ToString());
                        return Ok(responseObj);

                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                     .SetPriority(CacheItemPriority.High)
                     .SetSize(1024)
                     .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2));
                    // Setting the entry again after a reconnect restarts both of its expirations.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                    
                }
                // Step 1 : Authen token
                tokenObj tokenObj = null;
                // checkToken fills tokenObj, but this action does not consult it afterwards.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    responseObj.responseCode = "35";
                    responseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responseObj.responseCode, language);
                    logger.Info("confirmTicket response : " + responseObj.ToString());
                    return Ok(responseObj);
                }

                // The first table of the returned DataSet drives the list. Code 0 and its
                // localized message are set before the rows are checked.
                var dt = lotoDataAccess.reTotalByDayPrizeBolet(msisdn, fromDate, toDate, gameType, isEvening, channelPayment);
                responseObj.responseCode = "0";
                responseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responseObj.responseCode, language);
                // A null DataSet or zero rows skips the list and reaches the final return with
                // code 0. A DataSet without tables throws on Tables[0] and lands in the catch.
                if (dt != null && dt.Tables[0].Rows.Count > 0)
                {
                    responseObj.list = new CommonObj.lotoModel.rpTotalByDayPrizeBoletObj[dt.Tables[0].Rows.Count];

                    for (int index = 0; index < dt.Tables[0].Rows.Count; index++)
                    {
                        CommonObj.lotoModel.rpTotalByDayPrizeBoletObj tmpObj = new CommonObj.lotoModel.rpTotalByDayPrizeBoletObj();
                        tmpObj.date = dt.Tables[0].Rows[index]["ngay"].ToString();
                        tmpObj.player = dt.Tables[0].Rows[index]["player"].ToString();
                        tmpObj.ticket = dt.Tables[0].Rows[index]["ticket"].ToString();
                        tmpObj.money = dt.Tables[0].Rows[index]["money"].ToString();
                        tmpObj.palyerWin = dt.Tables[0].Rows[index]["player_win"].ToString();
                        tmpObj.ticketWin = dt.Tables[0].Rows[index]["ticket_win"].ToString();
                        tmpObj.moneyWin = dt.Tables[0].Rows[index]["money_win"].ToString();
                        // The _lot1 to _lot3 columns are copied into the matching ticketWinLot and
                        // moneyWinLot fields as text, just like the totals above.
                        tmpObj.ticketWinLot1 = dt.Tables[0].Rows[index]["ticket_win_lot1"].ToString();
                        tmpObj.moneyWinLot1 = dt.Tables[0].Rows[index]["money_win_lot1"].ToString();
                        tmpObj.ticketWinLot2 = dt.Tables[0].Rows[index]["ticket_win_lot2"].ToString();
                        tmpObj.moneyWinLot2 = dt.Tables[0].Rows[index]["money_win_lot2"].ToString();
                        tmpObj.ticketWinLot3 = dt.Tables[0].Rows[index]["ticket_win_lot3"].ToString();
                        tmpObj.moneyWinLot3 = dt.Tables[0].Rows[index]["money_win_lot3"].ToString();
                        responseObj.list[index] = tmpObj;
                    }


                    return Ok(responseObj);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes -2 "System upgrade". This includes invalid JSON, a null
                // client address or a database error.
                logger.Info("sendOtp exception: " + ex.ToString());
                responseObj.responseCode = "-2";
                responseObj.responseMessage = "System upgrade";
            }
            logger.Info("sendOtp response : " + responseObj.ToString());
            return Ok(responseObj);
        }
    }
}
