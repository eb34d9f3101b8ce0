/*
 * Returns the message history rows stored for one msisdn within a date range, after a token check
 * and an ownership check. The cached "redis" connection, created or reconnected as needed, backs
 * both checkToken and the localized response messages. A token whose role is USER may only read
 * rows for its own msisdn, while other roles may query any msisdn. Rows from
 * lotoDataAccess.reSearDeatailMt become mtObj entries. Redis failure or any exception yields -2,
 * and refused access yields 35.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using Newtonsoft.Json.Linq;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult rpSearchDetailMtBuyMsisdn([FromBody]Object sendData)
        {
            CommonObj.lotoModel.mtList result = new CommonObj.lotoModel.mtList();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";
            // The capture group keeps the "token": prefix and replaces only the value, so
            // {"token":"abc"} is logged as {"token":"***"}.
            logger.Info("Request from UI getCurentTerm: " + System.Text.RegularExpressions.Regex.Replace(sendData.ToString(), "(\"token\"\\s*:\\s*\")[^\"]*", "$1***"));
            
            try
            {
                JObject jObject = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(jObject["msisdn"]);
                string channel = Convert.ToString(jObject["channel"]);
                string fromDate = Convert.ToString(jObject["fromDate"]);
                string toDate = Convert.ToString(jObject["toDate"]);
                string token = Convert.ToString(jObject["token"]);
                string language = Convert.ToString(jObject["language"]);

                // Empty fields become -1, and language becomes 1. A defaulted channel of -1 is
                // also what checkToken and the message lookup then see.
                if (string.IsNullOrEmpty(language)) language = "1";
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOption = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // A failure here is caught by the isConnet test below, which retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOption);
                }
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
                        var cacheEntryOption = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024
                        };
                        // Storing the reconnected instance again restarts its cache expiration.
                        memoryCache.Set("redis", redis, cacheEntryOption);
                    }
                }
                CommonObj.model.tokenObj tokenObj = null;
                // A token that fails for this IP and channel is answered with code 35 and a
                // Redis-held message.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }
                // The ownership rule runs only after the token passes. With role USER and token
                // msisdn A, a request for B is refused with 35. A missing msisdn has already
                // become -1, so it matches only a token whose msisdn is -1.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.msisdn != msisdn)
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }
                // Only msisdn and the two dates reach the query; channel is used for the token
                // check and messages.
                System.Data.DataSet ds = ResfullApi.Models.bet.lotoDataAccess.reSearDeatailMt(msisdn, fromDate, toDate);
                result.responseCode = "0";
                // Even the success text comes from Redis, keyed by code 0, channel and language.
                result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Columns map by name, e.g. MT_HIS_ID to id and SENT_TIME to sendTime.
                    // Database nulls become empty strings.
                    result.list = new CommonObj.lotoModel.mtObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        CommonObj.lotoModel.mtObj mtObj = new CommonObj.lotoModel.mtObj();
                        mtObj.id = ds.Tables[0].Rows[i]["MT_HIS_ID"].ToString();
                        mtObj.msisdn = ds.Tables[0].Rows[i]["MSISDN"].ToString();
                        mtObj.message = ds.Tables[0].Rows[i]["MESSAGE"].ToString();
                        mtObj.sendTime = ds.Tables[0].Rows[i]["SENT_TIME"].ToString();
                        mtObj.receiveTime = ds.Tables[0].Rows[i]["RECEIVE_TIME"].ToString();
                        mtObj.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        mtObj.channel = ds.Tables[0].Rows[i]["CHANNEL"].ToString();
                        result.list[i] = mtObj;
                    }
                    // A non-empty list returns here without the closing log line. An empty or null
                    // result falls through and is still returned with code 0.
                    return Ok(result);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing remote IP address or an absent column, gives
                // -2.
                logger.Info("sendOtp exception: " + ex.ToString());
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
            }
            logger.Info("sendOtp response : " + result.ToString());
            return Ok(result);
        }
    }
}
