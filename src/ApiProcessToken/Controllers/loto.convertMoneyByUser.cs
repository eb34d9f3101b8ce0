/*
 * Submits a money conversion from msisdn to msisdnReceive through convertMoney after validating
 * the caller and the request. The JSON body is read with defaults for missing fields, and the
 * shared Redis connection is fetched from the memory cache or reopened. The token is then checked,
 * and USER tokens are bound to the sending msisdn. Validation runs in a fixed order: payment
 * channel, wallet state for channel 2, receiver present, then positive whole amount. The first
 * failure returns its code, and passing requests return the status and paymentCode columns from
 * convertMoney.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using CommonObj.model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using log4net.Config;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult convertMoneyByUser([FromBody] object sendData)
        {
            // The response starts as -1, and the catch at the end returns it unchanged when
            // parsing or a downstream call throws.
            CommonObj.lotoModel.convertMoneyResponseObj ticketConfirmResponseObj = new CommonObj.lotoModel.convertMoneyResponseObj();
            ticketConfirmResponseObj.responseCode = "-1";
            ticketConfirmResponseObj.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string msisdn = String.Empty;
            string msisdnReceive = String.Empty;
            string money = String.Empty;
            string language = String.Empty;
            string channel = String.Empty;
            string token = String.Empty;
            string channelPayment = String.Empty;
            string serviceId = String.Empty;
            string otp = String.Empty;
            try
            {
                // Missing JSON fields convert to empty strings, which the defaults below then
                // replace.
                dynamic jObj = JObject.Parse(sendData.ToString());
                serviceId = Convert.ToString(jObj["serviceId"]);
                msisdn = Convert.ToString(jObj["msisdn"]);
                msisdnReceive = Convert.ToString(jObj["msisdnReceive"]);
                token = Convert.ToString(jObj["token"]);
                channel = Convert.ToString(jObj["channel"]);
                channelPayment = Convert.ToString(jObj["channelPayment"]);
                money = Convert.ToString(jObj["money"]);
                language = Convert.ToString(jObj["language"]);
                otp = Convert.ToString(jObj["otp"]);
               

                // These defaults decide later checks. An omitted channelPayment becomes "-1" and
                // is rejected with 4, and an omitted money becomes "0" and fails the
                // positive-amount check, also with 4. Language and serviceId fall back to "1".
                if (String.IsNullOrEmpty(language)) language = "1";
                if (String.IsNullOrEmpty(money)) money = "0";
                if (String.IsNullOrEmpty(channelPayment)) channelPayment = "-1";
                if (String.IsNullOrEmpty(serviceId)) serviceId = "1";


                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();


                redisConnection redis;
                // A missing cache entry leaves redis null, so a new connection is created and
                // cached; otherwise the cached connection shared by the controller's actions is
                // reused.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry lives at most 12 months and is dropped after 2 minutes without a
                    // read; the size of 1024 counts against the cache's size limit when one is
                    // configured.
                    MemoryCacheEntryOptions ce = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                  .SetPriority(CacheItemPriority.High)
                                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                  .SetSize(1024);

                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set<redisConnection>("redis", redis, ce);
                }
                // Connection state is checked even for a freshly created object, so a failed first
                // connect gets exactly one retry here. A second failure returns -2 with a fixed
                // text, since the message lookup needs Redis.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        ticketConfirmResponseObj.responseCode = "-2";
                        ticketConfirmResponseObj.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + ticketConfirmResponseObj.ToString());
                        return Ok(ticketConfirmResponseObj);
                    }

                    MemoryCacheEntryOptions cError = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                 .SetPriority(CacheItemPriority.High)
                                 .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                 .SetSize(1024);
                    // Re-adding the object after a successful reconnect resets its expiry.
                    memoryCache.Set<redisConnection>("redis", redis, cError);
                }

                tokenObj tokenObj = null;
                // checkToken sets tokenObj through ref, and a false result returns 35.
                bool checkToken = CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj);
                if (!checkToken)
                {
                    logger.Info("Authen token false");
                    ticketConfirmResponseObj.responseCode = "35";
                    ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                    logger.Info("confirmTicket response : " + ticketConfirmResponseObj.ToString());
                    return Ok(ticketConfirmResponseObj);
                }

                if (tokenObj != null)
                {
                    // USER tokens may only send from their own number. Any other role, or a null
                    // tokenObj, is not checked against msisdn, and a mismatch returns 35 without
                    // logging the response.
                    if (tokenObj.role == "USER")
                    {
                        if (tokenObj.msisdn != msisdn)
                        {
                            logger.Info("_tokenObj.msisdn != msisdn Authen token false");
                            ticketConfirmResponseObj.responseCode = "35";
                            ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                            return Ok(ticketConfirmResponseObj);
                        }
                    }

                }

                // Only "1" and "2" are accepted, compared as exact strings, so values such as "01"
                // or " 1" also get code 4.
                if (!(channelPayment == "1" || channelPayment == "2"))
                {
                    logger.Info("Tham so sai");
                    ticketConfirmResponseObj.responseCode = "4";
                    ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                    return Ok(ticketConfirmResponseObj);
                }

                if (channelPayment == "2")
                {
                    string guiId = CommonFunction.getGuiId();
                    // A fresh id from getGuiId goes with the wallet check of the receiving number.
                    // Status "-1" maps to -2, "2" to 20 and "3" to 21, and any other status
                    // continues.
                    string walletStatus = CommonFunction.checkExistsWallet(redis, guiId, msisdnReceive, logger);
                    if(walletStatus == "-1")
                    {
                        logger.Info("Khong check vi duoc");
                        ticketConfirmResponseObj.responseCode = "-2";
                        ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                        return Ok(ticketConfirmResponseObj);
                    }
                    if (walletStatus == "2")
                    {
                        logger.Info("Vi khong ton tai");
                        ticketConfirmResponseObj.responseCode = "20";
                        ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                        return Ok(ticketConfirmResponseObj);
                    }
                    if (walletStatus == "3")
                    {
                        logger.Info("Vi khong active");
                        ticketConfirmResponseObj.responseCode = "21";
                        ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                        return Ok(ticketConfirmResponseObj);
                    }
                }

                // This test runs after the wallet check. With channelPayment 2, an empty receiver
                // is first passed to checkExistsWallet, and it only reaches code 4 here if that
                // status is not -1, 2 or 3.
                if (String.IsNullOrEmpty(msisdnReceive))
                {
                    logger.Info("msisdnReceive is null");
                    ticketConfirmResponseObj.responseCode = "4";
                    ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                    return Ok(ticketConfirmResponseObj);
                }

                int numMoney = 0;
                // TryParse accepts whole numbers within Int32 range, so "50000" passes. "0", "-5",
                // "1.5", "abc" and "3000000000" all return 4.
                if (Int32.TryParse(money, out numMoney))
                {
                    if (numMoney <= 0)
                    {
                        logger.Info("msisdnReceive is null");
                        ticketConfirmResponseObj.responseCode = "4";
                        ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                        return Ok(ticketConfirmResponseObj);
                    }
                }
                else
                {
                    logger.Info("msisdnReceive is null");
                    ticketConfirmResponseObj.responseCode = "4";
                    ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                    return Ok(ticketConfirmResponseObj);
                }

                // The original money string, not numMoney, is passed on, so a value such as "
                // 500", which TryParse accepted despite the spaces, reaches convertMoney as sent.
                var res = ResfullApi.Models.bet.lotoDataAccess.convertMoney(msisdn, msisdnReceive, channel, channelPayment, money, language, serviceId);
                if (res != null && res.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Chuyen tien thanh cong");
                    // The database status is returned as the response code even when it is not 0,
                    // and the success log line is written whenever a row comes back.
                    ticketConfirmResponseObj.responseCode = res.Tables[0].Rows[0]["status"].ToString();
                    ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                    ticketConfirmResponseObj.paymentCode = res.Tables[0].Rows[0]["paymentCode"].ToString();

                    return Ok(ticketConfirmResponseObj);
                }
                else
                {
                    // A null dataset or an empty first table gives -2.
                    logger.Info("Send convert coins to money not sucess");
                    ticketConfirmResponseObj.responseCode = "-2";
                    ticketConfirmResponseObj.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ticketConfirmResponseObj.responseCode, language);
                    logger.Info("confirmTicket response : " + ticketConfirmResponseObj.ToString());
                    return Ok(ticketConfirmResponseObj);
                }
            }
            catch (Exception ex)
            {
                // Only the exception is logged, and the -1 default is returned below with HTTP
                // 200.
                logger.Info("sendOtp exception: " + ex.ToString());
            }
            logger.Info("sendOtp response : " + ticketConfirmResponseObj.ToString());
            return Ok(ticketConfirmResponseObj);
        }
    }
}
