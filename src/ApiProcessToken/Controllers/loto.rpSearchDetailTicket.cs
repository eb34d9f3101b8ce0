/*
 * Returns ticket detail rows for a msisdn, filtered by dates, game, game type, evening flag,
 * payment channel and win flag, behind a token check and an ownership check. The cached "redis"
 * connection is fetched, created or reconnected first. checkToken then validates the caller, and
 * for a USER role the msisdn must be the token's own. lotoDataAccess.reSearDeatailBet supplies
 * rows that become reSearchDetailBetObj entries. Redis failure and exceptions give -2, refused
 * access 35, and success 0 with a Redis-held message.
 */
using CommonObj.model;
using CommonObj.lotoModel;
using Microsoft.AspNetCore.Mvc;
using log4net;
using CommonObj.common;
using CommonObj;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using Microsoft.VisualBasic;
using System.Web;
using System.Net.Http;
using Microsoft.AspNetCore.Http;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult rpSearchDetailTicket([FromBody] object sendData)
        {
            reSearchDetailBetListObj response = new reSearchDetailBetListObj();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            // The body is logged only after common.CommonFunction.maskSecrets processes it.
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {
                JObject jsonResult = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(jsonResult["msisdn"]);
                string gameId = Convert.ToString(jsonResult["gameId"]);
                string gameType = Convert.ToString(jsonResult["gameType"]);
                string isEvening = Convert.ToString(jsonResult["isEvening"]);
                string channel = Convert.ToString(jsonResult["channel"]);
                string fromDate = Convert.ToString(jsonResult["fromDate"]);
                string toDate = Convert.ToString(jsonResult["toDate"]);
                string isWin = Convert.ToString(jsonResult["isWin"]);
                string token = Convert.ToString(jsonResult["token"]);
                string language = Convert.ToString(jsonResult["language"]);
                string channelPayment = Convert.ToString(jsonResult["channelPayment"]);
                // Every absent field, token included, becomes -1, and language becomes 1. Filters
                // such as isWin reach the query as -1, and a missing token is checked as the
                // literal -1.
                if (string.IsNullOrEmpty(language)) language = "1";
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(gameId)) gameId = "-1";
                if (string.IsNullOrEmpty(gameType)) gameType = "-1";
                if (string.IsNullOrEmpty(isEvening)) isEvening = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(isWin)) isWin = "-1";
                if (string.IsNullOrEmpty(token)) token = "-1";
                if (string.IsNullOrEmpty(channelPayment)) channelPayment = "-1";


                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // A null remote address throws here and is answered with -2 from the catch.
                string ip = Request.HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
               .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
               .SetPriority(CacheItemPriority.High)
               .SetSlidingExpiration(TimeSpan.FromMinutes(2))
               .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // A failure here is caught by the isConnet test below, which retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());

                        return Ok(response);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                        // Storing the reconnected instance again restarts its cache expiration.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }

                }
                tokenObj tokenObj = null;
                // Refusal returns code 35 with a message chosen by channel and language.
                if (!CommonFunction.checkToken(ip, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                // With role USER, the token's msisdn must equal the requested one, so a USER token
                // for A asking for B gets 35. Other roles and a null tokenObj pass through.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.msisdn != msisdn)
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }


                // Argument order: msisdn, fromDate, toDate, gameId, gameType, isEvening,
                // channelPayment, isWin. In this method, channel is used only for the token check
                // and message lookups.
                DataSet ds = ResfullApi.Models.bet.lotoDataAccess.reSearDeatailBet(msisdn, fromDate, toDate, gameId, gameType, isEvening, channelPayment, isWin);
                response.responseCode = "0";
                // The success text is also looked up in Redis, keyed by code 0.
                response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.list = new reSearchDetailBetObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {

                        reSearchDetailBetObj detail = new reSearchDetailBetObj();
                        // Columns map by name: USERS fills msisdn, vsysdate buyTime, DATE_RANDOM
                        // drawTime and str result. A missing column throws into the catch.
                        detail.msisdn = ds.Tables[0].Rows[i]["USERS"].ToString();
                        detail.lottery = ds.Tables[0].Rows[i]["LOTTERY"].ToString();
                        detail.game = ds.Tables[0].Rows[i]["GAME"].ToString();
                        detail.channel = ds.Tables[0].Rows[i]["CHANNEL"].ToString();
                        detail.ticketId = ds.Tables[0].Rows[i]["ticketID"].ToString();
                        detail.ticketCode = ds.Tables[0].Rows[i]["ticketCode"].ToString();
                        detail.buyTime = ds.Tables[0].Rows[i]["vsysdate"].ToString();
                        detail.isEvening = ds.Tables[0].Rows[i]["IS_EVENING"].ToString();
                        detail.drawTime = ds.Tables[0].Rows[i]["DATE_RANDOM"].ToString();
                        detail.money = ds.Tables[0].Rows[i]["MONEY"].ToString();
                        detail.moneyWin = ds.Tables[0].Rows[i]["MONEY_WIN"].ToString();
                        detail.result = ds.Tables[0].Rows[i]["str"].ToString();
                        response.list[i] = detail;

                    }
                    // Non-empty results return here, skipping the closing log line. Empty or null
                    // results fall through with code 0.
                    return Ok(response);
                }

            }
            catch (Exception e)
            {
                // Any exception gives -2 with the fixed "System upgrade" text rather than a Redis
                // message.
                logger.Info("sendOtp exception: " + e.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";

            }
            logger.Info("sendOtp response : " + response.ToString());

            return Ok(response);
        }



    }
}
