/*
 * Sends a gift from one user to another, either from the sender's coin account or by charging
 * money through an MPS server reached over a socket. After the shared Redis connection is ensured
 * and the token checked, a token with role USER must belong to the sender. A row from
 * USERS_GIFT_GET_SUBSERVICECODE then decides the path: STATUS "0" answers success, "1" answers
 * invalid gift, and any other value triggers the charge. The MPS host and port for the service
 * come from MPS_GET_BY_ID, and a successful charge is recorded through USERS_GIFT_SEND, with MPS
 * response codes mapped to this endpoint's own status values.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.model;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {

        /// <summary>
        /// The reply is an mpsResponseEx, which carries requestId besides status and message so the
        /// MPS request id can be handed back to the client.
        /// </summary>
        public IActionResult usersGiftSend([FromBody] object sendData)
        {
           
            // Replaced by the values from the MPS_GET_BY_ID row before the socket call; the
            // earlier returns never read them.
            string MPSIP = "127.0.0.1";
            string MMSPort = "0000";
            // Starts as "-1" with "Err unknow". Every later assignment is followed by a return, so
            // this value is what the client gets when an exception is caught or when
            // USERS_GIFT_SEND returns no rows.
            mpsResponseEx res = new mpsResponseEx() { status = "-1", message = "Err unknow" };
            // Logged through maskSecrets before the try block, so the body is recorded even when
            // parsing then fails.
            logger.Info("New request income usersGiftSendNotOtp :" + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {
                JObject jsonData = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(jsonData["users"]);
                string serviceId = Convert.ToString(jsonData["serviceId"]);
                string usersReceved = Convert.ToString(jsonData["users_receved"]);
                string giftId = Convert.ToString(jsonData["giftId"]);
                string giftType = Convert.ToString(jsonData["giftType"]);
                string requestId = Convert.ToString(jsonData["requestId"]);
                string otp = Convert.ToString(jsonData["otp"]);
                string language = Convert.ToString(jsonData["language"]);
                string token = Convert.ToString(jsonData["token"]);
                string channel = Convert.ToString(jsonData["channel"]);
               
                // Optional fields default to "-1". For giftId and giftType that value is refused
                // below, while requestId and otp go to MPS as "-1" when the client leaves them
                // out.
                if (string.IsNullOrEmpty(language)) language = "0";
                if (string.IsNullOrEmpty(giftId)) giftId = "-1";
                if (string.IsNullOrEmpty(giftType)) giftType = "-1";
                if (string.IsNullOrEmpty(requestId)) requestId = "-1";
                if (string.IsNullOrEmpty(otp)) otp = "-1";
              
                string redisHost = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string portRedis = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
              
                CommonObj.common.redisConnection redis;
                // Same cache-or-connect step as the other endpoints; the connection stored here is
                // the one they read next.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetSize(1024)
                   .SetPriority(CacheItemPriority.High);
                    redis = new CommonObj.common.redisConnection(redisHost, portRedis, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // One reconnect is tried for a dropped or never-connected object before giving up
                // with "-2".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.status = "-2";
                        res.message = "System Update";
                        logger.Info("confirmTicket response : "+res.ToString());
                        return Ok(res);
                    }
                    else
                    {
                        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetSize(1024)
                      .SetPriority(CacheItemPriority.High);
                        // Storing the object again after a successful reconnect renews its expiry.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
               
                CommonObj.model.tokenObj tokenObj = null;
                // This overload also fills tokenObj by ref, and the ownership check below depends
                // on that.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.status = "35";
                    res.message = "Check Authen false";
                    return Ok(res);
                }
                // A USER token may act only for its own number. For example, a USER token for user
                // A calling with users set to B is refused with "35". Any other role, or a null
                // tokenObj, skips this check.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.users != msisdn)
                {
                    logger.Info("Authen token false");
                    res.status = "35";
                    res.message = "Check Authen false";
                    return Ok(res);
                }

                // Checked after authentication, so a call with a rejected token and missing gift
                // fields gets "35" rather than "-11".
                if (giftId == "-1" || giftType == "-1")
                {
                    res.status = "-11";
                    res.message = "GiftID or giftType param invalid";
                    return Ok(res);
                }

                // If the service has no MPS row, Rows[0] throws, and the caught exception leaves
                // the initial "-1" response.
                DataSet dsmmsp = ResfullApi.Models.DataAccess.MPS_GET_BY_ID(serviceId);
                MPSIP = dsmmsp.Tables[0].Rows[0]["MPS_IP"].ToString();
                MMSPort = dsmmsp.Tables[0].Rows[0]["MPS_PORT"].ToString();

                //Valid gift
                DataSet dsValid = usersDataAccess.USERS_GIFT_GET_SUBSERVICECODE(msisdn, serviceId, usersReceved, giftId, giftType);
                // A null DataSet or an empty first table is answered as "-11" with the no-gift
                // message.
                if (dsValid == null || dsValid.Tables[0].Rows.Count == 0)
                {
                    res.status = "-11";
                    res.message = "Invalid Gift(No gift found)";
                    return Ok(res);
                }
                else
                {
                    // STATUS picks the path: "0" finishes from the coin account without charging,
                    // "1" is refused, and anything else, including an empty value, goes on to
                    // charge money.
                    String status = dsValid.Tables[0].Rows[0]["STATUS"].ToString();
                    logger.Info("Status when find subsserviceCode is: status" + status);
                    if (status == "0")
                    {
                        logger.Info("Send gift from acount coint success");
                        res.status = "0";
                        res.message = "Send gift from coin acount success";
                        return Ok(res);
                    }
                    else if (status == "1")
                    {
                        logger.Info("Khong ton tai gift trong acount cua coin");
                        res.status = "-11";
                        res.message = "Invalid Gift(No gift found in acount coin)";
                        return Ok(res);
                    }
                    else
                    {
                        logger.Info("Start call charg money");

                        // CHARGE_CODE from the same row becomes subServiceCode in the charge
                        // request.
                        string subsserviceCode = dsValid.Tables[0].Rows[0]["CHARGE_CODE"].ToString();
                        // Each value is escaped with Uri.EscapeDataString so an & or = inside a
                        // field cannot break the form-style string. For example, requestId "-1",
                        // msisdn "123" and otp "-1" give
                        // requestId=-1&msisdn=123&otp=-1&serviceid=... in that order.
                        string sendData1 = "requestId=" + Uri.EscapeDataString(requestId) + "&msisdn=" + Uri.EscapeDataString(msisdn) + "&otp=" + Uri.EscapeDataString(otp) + "&serviceid=" + Uri.EscapeDataString(serviceId) + "&subServiceCode=" + Uri.EscapeDataString(subsserviceCode) + "";
                        // The log hides the OTP by replacing its escaped value; the pattern ends
                        // in "&", which matches because serviceid always follows otp in the string
                        // built above.
                        logger.Info("Request call charge: " + sendData1.Replace("&otp=" + Uri.EscapeDataString(otp) + "&", "&otp=***&"));

                        // Sends the string to the MPS host and port from MPS_GET_BY_ID, with 12000
                        // as the last argument, and takes back a string that is parsed as JSON
                        // below.
                        string result = Common.SocketUnSyn(sendData1, MPSIP, Convert.ToInt32(MMSPort), 12000);
                        logger.Info("Result call charge: " + result);

                        // If the reply cannot be deserialized or yields null, the resulting
                        // exception is caught and the initial "-1" is returned.
                        mpsResponse mpRes = JsonConvert.DeserializeObject<mpsResponse>(result);
                        
                        // Only responseCode "0" records the gift, and the record is made after the
                        // charge, so a failure in USERS_GIFT_SEND comes after a charge MPS has
                        // already reported as done.
                        if (mpRes.responseCode == "0")
                        {
                            logger.Info("charge money success :");

                            DataSet dsSendGift = usersDataAccess.USERS_GIFT_SEND(msisdn, serviceId, usersReceved, giftId);
                            logger.Info("Call database USERS_GIFT_SEND success:");
                            if (dsSendGift != null && dsSendGift.Tables[0].Rows.Count > 0)
                            {
                                res.status = "0";
                                res.message = "Success";
                                // The MPS requestID is returned to the client together with the
                                // success status.
                                res.requestId = mpRes.requestID;
                                return Ok(res);
                            }
                            else
                            {
                                // With no row back from USERS_GIFT_SEND, res is returned
                                // unchanged, as status "-1" with "Err unknow", even though MPS
                                // answered "0".
                                return Ok(res);
                            }

                        }

                       

                        else

                        {
                            // Code "100" becomes status "100" with the MPS requestID, which the
                            // message asks the client to send back with the OTP on a repeated
                            // call.
                            if (mpRes.responseCode == "100")
                            {
                                res.status = "100";
                                res.message = "Send OTP success to user, pls send this function with OTP & requestID agian for finsh";
                                res.requestId = mpRes.requestID;
                                return Ok(res);
                            }
                            else if (mpRes.responseCode == "401")
                            {
                                // MPS codes 401, 415, 416 and 417 map to "-12", "-13", "-14" and
                                // "-15" in turn.
                                res.status = "-12";
                                res.message = "Not enough money ";
                                return Ok(res);
                            }
                            else if (mpRes.responseCode == "415")
                            {
                                res.status = "-13";
                                res.message = "Invalid OTP code";
                                return Ok(res);
                            }
                            else if (mpRes.responseCode == "416")
                            {
                                res.status = "-14";
                                res.message = "Incorrect OTP code/ OTP code expired";
                                return Ok(res);
                            }
                            else if (mpRes.responseCode == "417")
                            {
                                res.status = "-15";
                                res.message = "Confirm OTP via USSD time out";
                                return Ok(res);
                            }
                            else
                            {
                                // Any MPS code not listed above, for example "500", becomes "-10".
                                res.status = "-10";
                                res.message = "System err";
                                return Ok(res);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // The exception is logged at Info level and res is left as it was, so the reply is
                // the initial "-1" with "Err unknow".
                logger.Info("Err:" + ex.ToString());
            }

           
            // Reached only from the catch, since every path inside the try returns on its own.
            return Ok(res);
        }

    }
}
