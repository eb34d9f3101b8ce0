/*
 * Charges a subscriber for a news item through a payment gateway reached over a socket, then
 * records the purchase in the database. After the same Redis and token checks as the other
 * actions, it looks up the gateway address by service id and sends a query-string request. The
 * gateway's response code decides the reply. Code "100" starts a two-step flow in which the client
 * repeats the call with the OTP and the returned requestId. Only code "0" leads to the database
 * write, and maskSecrets keeps token and OTP values out of the logs.
 */
using System;
using CommonObj;
using System.Net.WebSockets;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CommonObj.common;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {
        public IActionResult newsBuy([FromBody] object sendData)
        {
            // "-1" is kept when an exception occurs, or when the charge succeeds but the database
            // returns no rows.
            model.mpsResponseEx respon = new model.mpsResponseEx();
            respon.status = "-1";
            respon.message = "Err unknow";
            // The raw body is masked before logging, so token and otp string values appear as ***.
            logger.Info("New request income newsBuy :" + maskSecrets(sendData.ToString()));
            // These are placeholders only; they are replaced once the gateway row is read from the
            // database.
            string ipMPS = "127.0.0.1";
            string portMPS = "0000";
            try
            {
                JObject objSend = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(objSend["users"]);
                string serviceId = Convert.ToString(objSend["serviceId"]);
                string newsId = Convert.ToString(objSend["newsId"]);
                string codeBuy = Convert.ToString(objSend["codeBuy"]);
                string requestId = Convert.ToString(objSend["requestId"]);
                string otp = Convert.ToString(objSend["otp"]);
                // Missing newsId, requestId and otp are sent as "-1". On a first call without an
                // OTP, the gateway receives otp=-1 and requestId=-1.
                if (string.IsNullOrEmpty(newsId)) newsId = "-1";
                if (string.IsNullOrEmpty(requestId)) requestId = "-1";
                if (string.IsNullOrEmpty(otp)) otp = "-1";
                string language = Convert.ToString(objSend["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                string token = Convert.ToString(objSend["token"]);
                string channel = Convert.ToString(objSend["channel"]);
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var memoryCacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, memoryCacheEntryOptions);
                }
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        respon.status = "-2";
                        respon.message = "System Update";
                        logger.Info("confirmTicket response : " + respon.ToString());
                        return Ok(respon);
                    }
                    var memoryCacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    memoryCache.Set("redis", redis, memoryCacheEntryOptions);
                }
                // Authentication runs before the gateway lookup, so a rejected token never
                // triggers a charge.
                if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {
                    logger.Info("Authen token false");
                    respon.status = "35";
                    respon.message = "Check Authen false";
                    return Ok(respon);
                }
                // Only the first row is read. An empty table makes Rows[0] throw, and the catch
                // then leaves status "-1".
                DataSet ds = DataAccess.MPS_GET_BY_ID(serviceId);
                ipMPS = ds.Tables[0].Rows[0]["MPS_IP"].ToString();
                portMPS = ds.Tables[0].Rows[0]["MPS_PORT"].ToString();
                logger.Info("Start call charg money");
                // Every value is percent-escaped, so an ampersand or equals sign inside a field
                // cannot split the query string. For example, codeBuy "A&B" goes out as "A%26B".
                string sofile = "requestId=" + Uri.EscapeDataString(requestId) + "&msisdn=" + Uri.EscapeDataString(msisdn) + "&otp=" + Uri.EscapeDataString(otp) + "&serviceid=" + Uri.EscapeDataString(serviceId) + "&subServiceCode=" + Uri.EscapeDataString(codeBuy);
                // The OTP segment is matched together with its surrounding ampersands, which works
                // because otp is always followed by serviceid. For example, otp "1234" is logged
                // as "&otp=***&serviceid=...".
                logger.Info("Request call charge: " + sofile.Replace("&otp=" + Uri.EscapeDataString(otp) + "&", "&otp=***&"));
                // A non-numeric port makes Convert.ToInt32 throw, which ends in the catch with
                // status "-1".
                string socketRespone = Common.SocketUnSyn(sofile, ipMPS, Convert.ToInt32(portMPS), 12000);
                logger.Info("Result call charge: " + socketRespone);
                // A null or unparsable reply throws here or on the next line, which also ends with
                // status "-1".
                model.mpsResponse objMpsRespone = JsonConvert.DeserializeObject<model.mpsResponse>(socketRespone); ;
                // Only a success code from the gateway reaches the purchase record, so nothing is
                // written for a refused or pending charge.
                if (objMpsRespone.responseCode == "0")
                {
                    logger.Info("charge money success :");
                    // Status and message come from the procedure's first row; requestId is echoed
                    // from the gateway reply.
                    DataSet getResulf = ResfullApi.Models.newsWebDataAccess.newsBuy(msisdn, serviceId, newsId, codeBuy);
                    logger.Info("Call database newsBuy success:");
                    if (getResulf != null && getResulf.Tables[0].Rows.Count > 0)
                    {
                        respon.status = getResulf.Tables[0].Rows[0]["status"].ToString();
                        respon.message = getResulf.Tables[0].Rows[0]["message"].ToString();
                        respon.requestId = objMpsRespone.requestID;
                        return Ok(respon);
                    }
                }
                else
                {
                    // Gateway codes map to client statuses as follows: 100 to "100" with the
                    // requestId the client must send back, 401 to "-12", 415 to "-13", 416 to
                    // "-14" and 417 to "-15". Any other code maps to "-10".
                    if (objMpsRespone.responseCode == "100")
                    {
                        respon.status = "100";
                        respon.message = "Send OTP success to user, pls send this function with OTP & requestID agian for finsh";
                        respon.requestId = objMpsRespone.requestID;
                        return Ok(respon);
                    }
                    else if (objMpsRespone.responseCode == "401")
                    {
                        respon.status = "-12";
                        respon.message = "Not enough money ";
                        return Ok(respon);
                    }
                    else if (objMpsRespone.responseCode == "415")
                    {
                        respon.status = "-13";
                        respon.message = "Invalid OTP code";
                        return Ok(respon);
                    }
                    else if (objMpsRespone.responseCode == "416")
                    {
                        respon.status = "-14";
                        respon.message = "Incorrect OTP code/ OTP code expired";
                        return Ok(respon);
                    }
                    else if (objMpsRespone.responseCode == "417")
                    {
                        respon.status = "-15";
                        respon.message = "Confirm OTP via USSD time out";
                        return Ok(respon);
                    }
                    else
                    {
                        respon.status = "-10";
                        respon.message = "System err";
                        return Ok(respon);
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; the method then returns the current response,
                // which is "-1" unless a status was already set.
                logger.Info("Err:" + ex.ToString());
            }
            return Ok(respon);
        }

        /// <summary>
        /// Replaces the quoted value of any JSON property named token or otp, in any letter case,
        /// with ***. For example, {"otp":"1234","Token":"ab"} becomes {"otp":"***","Token":"***"}.
        /// Null or empty text is returned unchanged.
        /// </summary>
        private static string maskSecrets(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return Regex.Replace(text, "(\"(token|otp)\"\\s*:\\s*\")[^\"]*(\")", "$1***$3", RegexOptions.IgnoreCase);
        }
    }
}
