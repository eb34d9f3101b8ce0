/*
 * Handles a POST that buys coins for a subscriber by charging through an external charging service
 * over a socket and, if the charge succeeds, recording the purchase with subBuyCoins. The flow can
 * take two calls: a first request without an OTP may be answered with status "100" and a
 * requestId, and the client then repeats the request with that requestId and the OTP. Before
 * charging, a fresh Redis connection is opened for the token check, and the charging host and port
 * are loaded for the service from MPS_GET_BY_ID. The charging service's response codes are then
 * mapped to this API's own status values.
 */
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    //+ api/[controller]/[action]/data
    public partial class subApi : ControllerBase
    {
        //api/subApi/buyCoins/data
        [HttpPost]
        public IActionResult buyCoins([FromBody] dynamic sendData)
        {
            // Status "-1" is returned if anything throws, and also when the charge succeeds but
            // subBuyCoins returns no rows, because that path falls through to the final return.
            mpsResponseEx response = new mpsResponseEx();
            response.status = "-1"; response.message = "Err unknow";
            logger.Info("New request income newsBuy");
            // These starting values are replaced by the service's row from MPS_GET_BY_ID before
            // any socket call is made.
            String IpMPS = "127.0.0.1";
            String PortMPs = "0000";           
            try
            {
                dynamic jsonInput = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(jsonInput["users"]);
                string serviceId = Convert.ToString(jsonInput["serviceId"]);
                string subServiceCode = Convert.ToString(jsonInput["codeCoins"]);
                string requestId = Convert.ToString(jsonInput["requestId"]);
                string otp = Convert.ToString(jsonInput["otp"]);

                // Missing requestId and otp values become "-1", which also keeps
                // Uri.EscapeDataString below from receiving null.
                if (string.IsNullOrEmpty(requestId)) requestId = "-1";
                if (string.IsNullOrEmpty(otp)) otp = "-1";
                string language = Convert.ToString(jsonInput["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                string token = Convert.ToString(jsonInput["token"]);
                string channel = Convert.ToString(jsonInput["channel"]);
                string _host = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _password = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // Unlike the newsWeb actions, a new Redis connection is created on every request
                // here and is not stored in memoryCache.
                redisConnection redis = new redisConnection(_host, _port, _password);
                if (redis.connet() == false)
                {
                    logger.Info("Connect to redis false");
                    response.status = "-2"; response.message = "System Update";
                    return Ok(response);
                }
                if (CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {
                    logger.Info("Authen token false");
                    response.status = "35"; response.message = "Check Authen false";
                    return Ok(response);
                }
                // Only the first row is used; a serviceId with no rows throws, and so does a
                // non-numeric MPS_PORT in Convert.ToInt32, and both end with status "-1".
                DataSet ds_MPS = ResfullApi.Models.DataAccess.MPS_GET_BY_ID(serviceId);
                IpMPS = ds_MPS.Tables[0].Rows[0]["MPS_IP"].ToString();
                PortMPs = ds_MPS.Tables[0].Rows[0]["MPS_PORT"].ToString();

                logger.Info("Start call charg money");
                // Each value is URL-escaped, so a character such as "&" or "=" inside a field
                // cannot split the query string; for example, an msisdn of "1 2" is sent as
                // "1%202".
                string cmd = "requestId=" + Uri.EscapeDataString(requestId) + "&msisdn=" + Uri.EscapeDataString(msisdn ?? string.Empty) + "&otp=" + Uri.EscapeDataString(otp) + "&serviceid=" + Uri.EscapeDataString(serviceId ?? string.Empty) + "&subServiceCode=" + Uri.EscapeDataString(subServiceCode ?? string.Empty);
                // The OTP is hidden by replacing the exact "&otp=value&" segment, which always
                // exists because serviceid is appended right after it.
                logger.Info("Request call charge: " + cmd.Replace("&otp=" + Uri.EscapeDataString(otp) + "&", "&otp=***&"));
                String resultEx = ResfullApi.Models.Common.SocketUnSyn(cmd, IpMPS, Convert.ToInt32(PortMPs), 12000);
                logger.Info("Result call charge: " + resultEx);
                // A reply that is not valid JSON throws here, and an empty reply deserializes to
                // null and throws on responseCode; both end in the catch with status "-1".
                mpsResponse resCharingEx = JsonConvert.DeserializeObject<mpsResponse>(resultEx);
                // Only code "0" records the purchase, and the response then carries the database
                // status and message together with the charging requestID.
                if (resCharingEx.responseCode == "0")
                {
                    logger.Info("charge money success :");
                    DataSet data = subDataAccess.subBuyCoins(msisdn, serviceId, subServiceCode);
                    logger.Info("Call database newsBuy success:");
                    if (data != null && data.Tables[0].Rows.Count > 0)
                    {
                        response.status = data.Tables[0].Rows[0]["status"].ToString();
                        response.message = data.Tables[0].Rows[0]["message"].ToString();
                        response.requestId = resCharingEx.requestID;
                        return Ok(response);
                    }
                }
                else
                if (resCharingEx.responseCode == "100")
                {
                    response.status = "100";
                    response.message = "Send OTP success to user, pls send this function with OTP & requestID agian for finsh";
                    response.requestId = resCharingEx.requestID;
                    return Ok(response);

                }
                else
                if (resCharingEx.responseCode == "401")
                {
                    response.status = "-12";
                    response.message = "Not enough money ";
                    return Ok(response);
                }
                else
                if (resCharingEx.responseCode == "415")
                {
                    response.status = "-13";
                    response.message = "Invalid OTP code";
                    return Ok(response);
                }
                else
                if (resCharingEx.responseCode == "416")
                {
                    response.status = "-14";
                    response.message = "Incorrect OTP code/ OTP code expired";
                    return Ok(response);
                }
                else
                if (resCharingEx.responseCode == "417")
                {
                    response.status = "-15";
                    response.message = "Confirm OTP via USSD time out";
                    return Ok(response);
                }
                else
                {
                    response.status = "-10";
                    response.message = "System err";
                    return Ok(response);
                }
            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            return Ok(response);
        }
    }
}
