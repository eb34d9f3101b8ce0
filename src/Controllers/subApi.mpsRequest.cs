/*
 * Drives an OTP-based MPS request for an msisdn and relays the result as a localised responseCode
 * and message. After the same Redis and token gate used by the other actions, the PREFIX setting
 * picks one of two paths. When PREFIX equals "855", subServiceCode is split into a code and an
 * amount and written straight through UPDATE_MPS_DB. Otherwise, a request without otp asks the
 * database to send one, and a request with otp confirms it, forwards the request to the MPS host
 * and maps the host's reply code. Messages come from GetErrMsgByCode, keyed by code, serviceId,
 * channel and language, except where the database supplies its own text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Xml.XPath;
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
        [HttpPost]
        public IActionResult mpsRequest([FromBody]object sendData)
        {
            mpsResponse mpsResp = new mpsResponse();
            mpsResp.responseCode = "-1";
            // ip and port are overwritten from MPS_GET_BY_ID only on the confirm path; no other
            // path reads them.
            string ip = "127.0.0.1";
            string port = "0000";

            try
            {
                JObject sendJson = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(sendJson["msisdn"]);
                string serviceId = Convert.ToString(sendJson["serviceId"]);
                string subServiceCode = Convert.ToString(sendJson["subServiceCode"]);
                string requestId = Convert.ToString(sendJson["requestId"]);
                // Missing requestId and otp default to "-1"; an otp of "-1" later selects the
                // send-OTP step, so a client sending "-1" as otp is treated like one sending none.
                if (String.IsNullOrEmpty(requestId)) requestId = "-1";
                string otp = Convert.ToString(sendJson["otp"]);
                if (String.IsNullOrEmpty(otp)) otp = "-1";
                string language = Convert.ToString(sendJson["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                string token = Convert.ToString(sendJson["token"]);
                string channel = Convert.ToString(sendJson["channel"]);


                // The message for the starting code -1 is looked up before any check, so an
                // exception thrown later returns -1 with this localised text.
                mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
                //check connect to redis
                if (!redis.connet())
                {
                    // -2 is returned when Redis is unreachable, and 35 below when the token check
                    // rejects the caller, each with its localised message.
                    logger.Info("Connect to redis false");
                    mpsResp.responseCode = "-2";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    return Ok(mpsResp);
                }
                //check authen token
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    mpsResp.responseCode = "35";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    return Ok(mpsResp);
                }
                string prefix = Common.GetValuesAppSetting("webConfig", "PREFIX");
                // With PREFIX "855", no OTP is sent or confirmed and the MPS host is not
                // contacted; the database update runs and the answer is 0.
                if (prefix == "855")
                {
                    string moneyCharge = "0";
                    string subesrviceNew = "";
                    try
                    {
                        logger.Info("subServiceCode: " + subServiceCode);
                        // subServiceCode is split on '|': "ABC|1000" gives subesrviceNew "ABC" and
                        // moneyCharge "1000". Without a '|', subesrviceNew is set and then the [1]
                        // index throws, leaving moneyCharge "0". A null code throws at once,
                        // leaving subesrviceNew "".
                        subesrviceNew = subServiceCode.Split('|')[0];
                        moneyCharge = subServiceCode.Split('|')[1];
                        logger.Info("subesrviceNew: " + subesrviceNew);
                        logger.Info("moneyCharge: " + moneyCharge);
                    }
                    catch (Exception ex)
                    {
                        logger.Info("loi: " + ex.ToString());
                    }

                    DataSet rsCur = DataAccess.UPDATE_MPS_DB(msisdn, serviceId, subesrviceNew, requestId, otp, "0", moneyCharge, "");
                    mpsResp.responseCode = "0";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                // An otp of "-1" (absent) selects the send step; any other value is treated as an
                // OTP to confirm.
                if (otp == "-1")
                {
                    DataSet checkSendOTP = DataAccess.SEND_OTP(msisdn, serviceId, channel, language);
                    // A null set or an empty first table from SEND_OTP is reported as -2.
                    if (checkSendOTP == null || checkSendOTP.Tables[0].Rows.Count == 0)
                    {
                        logger.Info("Check send OTP err");
                        mpsResp.responseCode = "-2";
                        mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                        return Ok(mpsResp);
                    }
                    // A non-zero database status is passed through as responseCode, with the
                    // message read from the column named mesage instead of being looked up by
                    // code.
                    string errCode = checkSendOTP.Tables[0].Rows[0]["status"].ToString();
                    if (errCode != "0")
                    {
                        string message = checkSendOTP.Tables[0].Rows[0]["mesage"].ToString();
                        mpsResp.responseCode = errCode;
                        mpsResp.message = message;
                        logger.Info("Check send OTP result: " + errCode + " msg: " + message);
                        return Ok(mpsResp);
                    }

                    logger.Info("Check send OTP success!!!");
                    // A successful send answers 100 and stops here; the MPS host is contacted only
                    // when a request carries an otp.
                    mpsResp.responseCode = "100";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    return Ok(mpsResp);
                }

                // Confirmation reads the same result shape as the send step: the first row's
                // status and, on failure, its mesage column.
                DataSet checkConfimOTP = DataAccess.CONFIRM_OTP(msisdn, serviceId, channel, language, otp);
                if (checkConfimOTP == null || checkConfimOTP.Tables[0].Rows.Count == 0)
                {
                    logger.Info("Check send OTP err");
                    mpsResp.responseCode = "-2";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    return Ok(mpsResp);
                }
                string errCode1 = checkConfimOTP.Tables[0].Rows[0]["status"].ToString();
                if (errCode1 != "0")
                {
                    string message = checkConfimOTP.Tables[0].Rows[0]["mesage"].ToString();
                    mpsResp.responseCode = errCode1;
                    mpsResp.message = message;
                    logger.Info("Check send OTP result: " + errCode1 + " msg: " + message);
                    return Ok(mpsResp);
                }

                logger.Info("Check confirm OTP success!!!");
                // The MPS host and port come from the first row for this serviceId; a missing row
                // makes the indexing throw, and the outer catch turns that into the -1 response.
                var mps = DataAccess.MPS_GET_BY_ID(serviceId);
                ip = mps.Tables[0].Rows[0]["MPS_IP"].ToString();
                port = mps.Tables[0].Rows[0]["MPS_PORT"].ToString();
                // Each value is percent-encoded with Uri.EscapeDataString, so an '&' or '=' inside
                // a value cannot split the payload; here subServiceCode is sent whole, unlike on
                // the "855" path.
                string message1 =
                    "requestId=" + Uri.EscapeDataString(requestId) +
                    "&msisdn=" + Uri.EscapeDataString(msisdn) +
                    "&otp=" + Uri.EscapeDataString(otp) +
                    "&serviceid=" + Uri.EscapeDataString(serviceId) +
                    "&subServiceCode=" + Uri.EscapeDataString(subServiceCode);
                // The log copy swaps exactly the encoded "&otp=..." segment built above for
                // "&otp=***".
                logger.Info("Send MPS Thuc ip :" + ip + " port: " + port + " data: " + message1.Replace("&otp=" + Uri.EscapeDataString(otp), "&otp=***"));

                // The port text goes through Convert.ToInt32, so a non-numeric MPS_PORT throws
                // into the outer catch; 12000 is passed to SocketUnSyn as given.
                string received = Common.SocketUnSyn(message1, ip, Convert.ToInt32(port), 12000);
                // The log copy is a deep clone with token and otp removed, so sendJson itself
                // stays unchanged.
                JObject logJson = (JObject)sendJson.DeepClone();
                logJson.Remove("token");
                logJson.Remove("otp");
                logger.Info("New request income usersGetInterests :" + logJson.ToString());
                // When deserialisation yields null, the earlier mpsResp with code -1 is kept;
                // since -1 matches none of the checks below, that reply ends as -10. Text that is
                // not valid JSON throws into the outer catch instead.
                mpsResp = Newtonsoft.Json.JsonConvert.DeserializeObject<mpsResponse>(received) ?? mpsResp;
                // Codes 0 and 100 from MPS pass through unchanged; only the message is replaced
                // with the localised one.
                if (mpsResp.responseCode == "0")
                {
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                if(mpsResp.responseCode == "100"){
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                // The remaining MPS codes are translated to this API's codes: 401 to -12, 415 and
                // 416 to 8001, 417 to -15, and 408 to 2.
                if (mpsResp.responseCode == "401")
                {
                    mpsResp.responseCode = "-12";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                if (mpsResp.responseCode == "415")
                {
                    mpsResp.responseCode = "8001";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                if (mpsResp.responseCode == "416")
                {
                    mpsResp.responseCode = "8001";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                if (mpsResp.responseCode == "417")
                {
                    mpsResp.responseCode = "-15";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                if (mpsResp.responseCode == "408")
                {
                    mpsResp.responseCode = "2";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                // These five MPS codes are reported to the caller as 0, the same as success.
                if (mpsResp.responseCode == "411" || mpsResp.responseCode == "412" || mpsResp.responseCode == "414" || mpsResp.responseCode == "204" || mpsResp.responseCode == "205")
                {
                    mpsResp.responseCode = "0";
                    mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                    logger.Info("Responase to web: " + mpsResp.ToString());
                    return Ok(mpsResp);
                }
                // Any other MPS code, including an absent one, falls through to -10.
                mpsResp.responseCode = "-10";
                mpsResp.message = Common.GetErrMsgByCode(mpsResp.responseCode, serviceId, channel, language);
                logger.Info("Responase to web: " + mpsResp.ToString());
                return Ok(mpsResp);
            }
            catch (Exception e)
            {
                // Exceptions are logged and mpsResp is returned as it stood; between the first
                // message lookup and the MPS reply, that is code -1 with its localised message.
                logger.Info("Err:" + e.ToString());
            }
            logger.Info("Responase to web: " + mpsResp.ToString());
            return Ok(mpsResp);
        }
    }
}
