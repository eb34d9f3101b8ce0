/*
 * Handles a POST request that asks the database layer to send a one-time password to a phone
 * number. After reading msisdn, token, channel and language, it gets or reconnects the shared
 * Redis connection and validates the token. A token with role USER must also carry the same msisdn
 * as the request. The response code is 0 when the OTP call returns rows and -2 otherwise, with the
 * message looked up in Redis.
 */
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System;
using System.Data;
using System.Linq;
using CommonObj.common;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult sendOtp([FromBody] dynamic sendData)
        {
            Response response = new Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string msisdn = string.Empty;
            string lang = string.Empty;
            string remoteip = string.Empty;
            string token = string.Empty;
            string channel = string.Empty;
            string language = string.Empty;
            try
            {
                var json = JObject.Parse(sendData.ToString());
                msisdn = Convert.ToString(json["msisdn"]);
                token = Convert.ToString(json["token"]);
                channel = Convert.ToString(json["channel"]);
                language = Convert.ToString(json["language"]);

                // A missing language becomes "-1" here. msisdn, token and channel are not
                // defaulted, so they can reach checkToken and otpSend as empty strings.
                if (string.IsNullOrEmpty(language)) language = "-1";

                string RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string Host = this.HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // A cache miss leaves redis null. A new connection is then created, connected and
                // cached under "redis" with a 2-minute sliding and 12-month absolute expiry.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                  .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                  .SetPriority(CacheItemPriority.High)
                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                  .SetSize(1024);
                    redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect attempt; if it fails, the request ends
                // with -2.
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
                        // Caching the connection again after a reconnect restarts the entry's
                        // expiry.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                tokenObj tokenObj = null;
                // checkToken fills tokenObj, which the ownership check below depends on.
                if (!CommonFunction.checkToken(Host, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }

                // A USER token may only request an OTP for its own msisdn. Tokens with another
                // role, or a null tokenObj, pass through. For example, a USER token for one number
                // asking for a different number gets code 35.
                if (tokenObj != null && tokenObj.msisdn != msisdn && tokenObj.role == "USER")
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("buyTicket response : " + response.ToString());
                    return Ok(response);
                }

                DataSet ds = lotoDataAccess.otpSend(msisdn, "1", channel, language);
                // Success is judged only by whether the first result table has rows; their
                // contents are never read. A DataSet without tables throws here and goes to the
                // catch.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Send OTP success");
                    response.responseCode = "0";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                else
                {
                    logger.Info("Send OTP not sucess");
                    response.responseCode = "-2";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);

                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the response keeps the code it had when the error
                // occurred. This is usually the initial -1 "Err unknow".
                logger.Info("sendOtp exception: " + ex.ToString());
            }
            logger.Info("sendOtp response : " + response.ToString());
            return Ok(response);
        }
    }
}
