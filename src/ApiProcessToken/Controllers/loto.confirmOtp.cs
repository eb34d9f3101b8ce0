/*
 * Confirms a one-time password for a phone number through a POST action on the loto controller.
 * The JSON body supplies msisdn, token, channel, otp and language. A Redis connection, shared with
 * the controller's other actions through the memory cache under the key "redis", is fetched or
 * opened. The token is then checked against the client IP and channel before the OTP is sent to
 * otpConfirm. The database row's status becomes the response code and its message is resolved
 * through Redis, so every reply is an HTTP 200 whose responseCode carries the outcome.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Timers;
using System.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        #region OTP
        [HttpPost]
        public IActionResult confirmOtp([FromBody] Object sendData)
        {
            // These defaults stay in place until a step overwrites them, and any exception caught
            // below returns them as they are.
            CommonObj.model.Response response = new CommonObj.model.Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string msisdn = string.Empty;
            string language = string.Empty;
            string otp = string.Empty;
            string token = string.Empty;
            string channel = string.Empty;
            try
            {
                // JObject.Parse throws on a body that is not a JSON object, which lands in the
                // catch and yields -1; missing fields convert to empty strings.
                dynamic dataGet = JObject.Parse(sendData.ToString());
                msisdn = Convert.ToString(dataGet["msisdn"]);
                token = Convert.ToString(dataGet["token"]);
                channel = Convert.ToString(dataGet["channel"]);
                otp = Convert.ToString(dataGet["otp"]);
                language = Convert.ToString(dataGet["language"]);
                // An empty language becomes "-1" here, while the sibling actions default to "1";
                // the value goes to both the message lookup and the OTP query.
                if (string.IsNullOrEmpty(language)) language = "-1";
                string ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // TryGetValue leaves redis null when no entry exists, as on first use or after the
                // entry has expired.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry lives at most 12 months and is dropped after 2 minutes without a
                    // read; the size of 1024 counts against the cache's size limit when one is
                    // configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetPriority(CacheItemPriority.High)  //set Cache Priority  
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetSize(1024);   //Setting up the cache size  
                    redis = new CommonObj.common.redisConnection(ip, port, pass);
                    // The result of this first connect is not checked here; the isConnet test
                    // below retries once and decides.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // A second failed attempt ends the request with -2 and a fixed text, because
                    // the error-message lookup itself goes through Redis.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                          .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                          .SetPriority(CacheItemPriority.High)  //set Cache Priority  
                          .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                          .SetSize(1024);   //Setting up the cache size  
                    // Storing the reconnected object again gives the cache entry fresh expiry
                    // settings.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                CommonObj.model.tokenObj tokenObj = null;
                // checkToken fills tokenObj through the ref parameter, and a false result returns
                // code 35.
                if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                // Only USER tokens are bound to a number: the token's msisdn must equal the
                // requested one, so a user cannot confirm an OTP for another number. Other roles,
                // or a null tokenObj, skip this check.
                if (tokenObj != null && tokenObj.role == "USER")
                {
                    if (tokenObj.msisdn != msisdn)
                    {
                        logger.Info("Authen token false");
                        response.responseCode = "35";
                        response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                        logger.Info("buyTicket response : " + response.ToString());
                        return Ok(response);
                    }
                }

                DataSet result = ResfullApi.Models.bet.lotoDataAccess.otpConfirm(msisdn, "1", channel, otp, language);
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    // Only the first row of the first table is read, and its status column becomes
                    // the response code as is, whatever value the database returns.
                    string stus = result.Tables[0].Rows[0]["status"].ToString();
                    string mesageObj = result.Tables[0].Rows[0]["mesage"].ToString();

                    logger.Info("Send OTP success");
                    response.responseCode = stus;
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                else
                {
                    // A null dataset or an empty first table maps to -2; a dataset with no tables
                    // throws on Tables[0] and ends in the catch with -1.
                    logger.Info("Send OTP not sucess");
                    response.responseCode = "-2";
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
            }
            catch (Exception e)
            {
                // Only the exception is logged; the response keeps its default -1 and is returned
                // below with HTTP 200.
                logger.Info("sendOtp exception: " + e.ToString());
            }
            logger.Info("sendOtp response : " + response.ToString());
            return Ok(response);
        }


        #endregion
    }
}
