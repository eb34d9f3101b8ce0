/*
 * Returns ticket detail rows for one subscriber, filtered by date range, game id and type, an
 * isEvening flag, payment channel and win status. Fields are read from the reparsed body, with
 * blanks set to "-1" and language set to "1". A Redis connection is then taken from or stored in
 * the shared memory cache, and the caller's token is checked against Redis before
 * lotoDataAccess.reSearDeatailBetUniqueMsisdn runs with those filters. Rows map to
 * reSearchDetailBetObj, including the lottery, game and evening fields. Every reply is HTTP 200
 * with responseCode "0", "35" or "-2".
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using CommonObj;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using System.Security.Cryptography;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using System.Net.Http;
using System.Net.Http.Headers;
using ResfullApi.Models.bet;
using ResfullApi.Models;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult rpSearchDetailTicketUniqueMsisdn([FromBody] dynamic sendData)
        {
            CommonObj.lotoModel.reSearchDetailBetListObj res = new CommonObj.lotoModel.reSearchDetailBetListObj();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: "+common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {

                // obj is dynamic, so each obj["..."] is resolved at run time. A missing key gives
                // null, which Convert.ToString turns into "", and the checks below then replace
                // it.
                dynamic obj = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(obj["msisdn"]);
                string gameType = Convert.ToString(obj["gameType"]);
                string gameId = Convert.ToString(obj["gameId"]);
                string token = Convert.ToString(obj["token"]);
                string isEvening = Convert.ToString(obj["isEvening"]);
                string fromDate = Convert.ToString(obj["fromDate"]);
                string toDate = Convert.ToString(obj["toDate"]);
                string language = Convert.ToString(obj["language"]);
                string isWin = Convert.ToString(obj["isWin"]);
                string channel = Convert.ToString(obj["channel"]);
                string channelPayment = Convert.ToString(obj["channelPayment"]);
                // Example: {"gameId":"5","isWin":""} keeps gameId "5", sets language to "1", and
                // sets isWin, gameType, isEvening, both dates, channel, msisdn and channelPayment
                // to "-1".
                if (string.IsNullOrEmpty(language))
                    language = "1";
                if (string.IsNullOrEmpty(msisdn))
                    msisdn = "-1";
                if (string.IsNullOrEmpty(gameType))
                    gameType = "-1";
                if (string.IsNullOrEmpty(gameId))
                    gameId = "-1";
                if (string.IsNullOrEmpty(isEvening))
                    isEvening = "-1";
                if (string.IsNullOrEmpty(toDate))
                    toDate = "-1";
                if (string.IsNullOrEmpty(channel))
                    channel = "-1";
                if (string.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (string.IsNullOrEmpty(toDate))
                    toDate = "-1";
                if (string.IsNullOrEmpty(isWin))
                    isWin = "-1";
                if (string.IsNullOrEmpty(channelPayment))
                    channelPayment = "-1";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection? redis;
                // The bool from TryGetValue decides whether to build a new connection. The "redis"
                // entry is shared with the other report endpoints of this controller, so a
                // connection built here serves them too.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // Two idle minutes evict the entry and twelve months is the hard limit. High
                    // priority makes it among the last removed under memory pressure, and size
                    // 1024 is required when the cache has a SizeLimit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                .SetPriority(CacheItemPriority.High)
                                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of connet is ignored here; the isConnet test below retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                if (!redis.isConnet())
                {
                    // If the retry fails, the request stops with "-2" "System Update". If it
                    // succeeds, the connection is cached again so its expiry restarts.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                .SetPriority(CacheItemPriority.High)
                                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }
                CommonObj.model.tokenObj? tokenObj = null;
                // tokenObj is filled through ref by checkToken and carries the role and msisdn
                // used by the next check. A false result answers "35" with text looked up by
                // channel, code and language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);

                }
                // For role "USER", the requested msisdn must match the token's own. A token for
                // "111" asking about "222", or one that leaves msisdn out so it is "-1", gets
                // "35". Other roles reach the query with any msisdn.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.msisdn != msisdn)
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);

                }

                // All arguments are strings passed by position, so this order (msisdn, dates,
                // gameId, gameType, isEvening, channelPayment, isWin) must match the method's
                // parameters; a swap would still compile.
                DataSet ds = lotoDataAccess.reSearDeatailBetUniqueMsisdn(msisdn,
                     fromDate, toDate, gameId, gameType, isEvening, channelPayment,
                    isWin);
                // "0" is set before rows are checked, so an empty result falls through to the
                // final return as success without a list.
                res.responseCode = "0";
                res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                // Tables[0] throws on a DataSet with no tables, and any column name missing from
                // the result throws in the loop; both end as "-2" in the catch. DBNull cells
                // become "".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    res.list = new CommonObj.lotoModel.reSearchDetailBetObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        CommonObj.lotoModel.reSearchDetailBetObj obj1 = new CommonObj.lotoModel.reSearchDetailBetObj();
                        obj1.msisdn = ds.Tables[0].Rows[i]["USERS"].ToString();
                        obj1.lottery = ds.Tables[0].Rows[i]["LOTTERY"].ToString();
                        obj1.game = ds.Tables[0].Rows[i]["GAME"].ToString();
                        obj1.channel = ds.Tables[0].Rows[i]["CHANNEL"].ToString();
                        obj1.ticketId = ds.Tables[0].Rows[i]["ticketID"].ToString();
                        obj1.ticketCode = ds.Tables[0].Rows[i]["ticketCode"].ToString();
                        obj1.buyTime = ds.Tables[0].Rows[i]["vsysdate"].ToString();
                        obj1.isEvening = ds.Tables[0].Rows[i]["IS_EVENING"].ToString();
                        obj1.drawTime = ds.Tables[0].Rows[i]["DATE_RANDOM"].ToString();
                        obj1.money = ds.Tables[0].Rows[i]["MONEY"].ToString();
                        obj1.moneyWin = ds.Tables[0].Rows[i]["MONEY_WIN"].ToString();
                        obj1.result = ds.Tables[0].Rows[i]["str"].ToString();
                        res.list[i] = obj1;
                    }

                    return Ok(res);
                }

            }
            catch (Exception ex)
            {
                // Every exception in the try reaches the caller only as "-2" "System upgrade",
                // with details kept in the log.
                logger.Info("sendOtp exception: " + ex.ToString());
                res.responseCode = "-2";
                res.responseMessage = "System upgrade";
            }
            // Reached after the catch or when the query returned no rows.
            logger.Info("sendOtp response : " + res.ToString());
            return Ok(res);
        }
    }
}
