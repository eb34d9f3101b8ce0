/*
 * Runs a two-step OTP flow and then forwards the confirmed request to an MPS host. A request
 * without an otp asks the database to send one. A request with an otp confirms it in the database,
 * looks up the MPS host and port for the serviceId, sends the request fields as a URL-encoded
 * query string over a socket, and maps the JSON code that comes back to a client code. Every exit
 * returns 200 OK with an mpsResponse. Exceptions are logged, and the method then returns whatever
 * _result held at that moment.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using CommonObj;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {

        [HttpPost]
        public IActionResult mpsRequestNotAuthen151080([FromBody] dynamic sendData)
        {

            // The starting code "-1" is what the caller gets if anything throws before a later
            // branch sets another code.
            CommonObj.model.mpsResponse _result = new CommonObj.model.mpsResponse();
            _result.responseCode = "-1";

            // These values are replaced by the MPS_IP and MPS_PORT columns of the database row
            // before the socket call uses them.
            string mps_ip = "127.0.0.1";
            string mps_port = "0000";

            try
            {
                // The dynamic body is re-parsed as a JObject. The fields are then read by key, and
                // the lines below replace missing or empty ones with sentinel values.
                dynamic _JsonData = JObject.Parse(sendData.ToString());

                string msisdn = Convert.ToString(_JsonData["msisdn"]);
                string serviceId = Convert.ToString(_JsonData["serviceId"]);
                string vSUB_SERVICECODE = Convert.ToString(_JsonData["subServiceCode"]);
                string vREQUESTID = Convert.ToString(_JsonData["requestId"]);
                // An absent requestId is sent on to the MPS host as "-1".
                if (string.IsNullOrEmpty(vREQUESTID)) vREQUESTID = "-1";

                string vOTP = Convert.ToString(_JsonData["otp"]);
                if (string.IsNullOrEmpty(vOTP)) vOTP = "-1";

                string language = Convert.ToString(_JsonData["language"]);
                // Language "0" is the default passed to every GetErrMsgByCode lookup in this
                // method.
                if (string.IsNullOrEmpty(language)) language = "0";

                string token = Convert.ToString(_JsonData["token"]);

                string channel = Convert.ToString(_JsonData["channel"]);

                // The message is resolved now for code "-1", so a later exception still returns a
                // looked-up text.
                _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);

                string redis_ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redis_port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redis_pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();


                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redis_ip, redis_port, redis_pass);


                string prefix = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "PREFIX");
                // Without an otp, the database sends one. With an otp, the database confirms it
                // and then the MPS call follows.
                if (vOTP == "-1")
                {
                    //send OTP
                    DataSet _dataCheckInvalidNumber = ResfullApi.Models.DataAccess.SEND_OTP(msisdn, serviceId, channel, language);
                    // A null DataSet or an empty first table is reported as "-2". The first table
                    // itself is assumed to exist.
                    if (_dataCheckInvalidNumber == null || _dataCheckInvalidNumber.Tables[0].Rows.Count == 0)
                    {
                        logger.Info("Check send OTP err");
                        _result.responseCode = "-2";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);

                        return Ok(_result);
                    }
                    // Status "0" means success. Any other status is returned as the response code,
                    // together with the row's "mesage" column as its raw message text.
                    string v_STATUS = _dataCheckInvalidNumber.Tables[0].Rows[0]["status"].ToString();
                    if (v_STATUS != "0")
                    {
                        string v_MSG = _dataCheckInvalidNumber.Tables[0].Rows[0]["mesage"].ToString();
                        _result.responseCode = v_STATUS;
                        _result.message = v_MSG;
                        logger.Info("Check send OTP result: " + v_STATUS + " msg: " + v_MSG);
                        return Ok(_result);
                    }
                    logger.Info("Check send OTP success!!!");
                    // A successfully sent OTP is reported to the client as code "100".
                    _result.responseCode = "100";
                    _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);
                    return Ok(_result);

                }
                else
                {
                    // The OTP is confirmed with the same checks as the send branch. An empty
                    // result gives "-2", and a non-zero status is passed straight through.
                    DataSet _dataCheckInvalidNumber = ResfullApi.Models.DataAccess.CONFIRM_OTP(msisdn, serviceId, channel, language, vOTP);
                    if (_dataCheckInvalidNumber == null || _dataCheckInvalidNumber.Tables[0].Rows.Count == 0)
                    {
                        logger.Info("Check send OTP err");
                        _result.responseCode = "-2";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);
                        return Ok(_result);
                    }
                    string v_STATUS = _dataCheckInvalidNumber.Tables[0].Rows[0]["status"].ToString();
                    if (v_STATUS != "0")
                    {
                        string v_MSG = _dataCheckInvalidNumber.Tables[0].Rows[0]["mesage"].ToString();
                        _result.responseCode = v_STATUS;
                        _result.message = v_MSG;
                        logger.Info("Check send OTP result: " + v_STATUS + " msg: " + v_MSG);
                        return Ok(_result);
                    }
                    logger.Info("Check confirm OTP success!!!");

                    // The MPS address is taken from the first row for this serviceId. If no row is
                    // found, the indexer throws, and the catch returns "-1".
                    DataSet _dataMPS_INFO = ResfullApi.Models.DataAccess.MPS_GET_BY_ID(serviceId);
                    mps_ip = _dataMPS_INFO.Tables[0].Rows[0]["MPS_IP"].ToString();
                    mps_port = _dataMPS_INFO.Tables[0].Rows[0]["MPS_PORT"].ToString();
                    // Each value is percent-encoded and null becomes empty. For example, requestId
                    // "r 1" is sent as "requestId=r%201".
                    string vDATA = "requestId=" + Uri.EscapeDataString(vREQUESTID ?? string.Empty)
                        + "&msisdn=" + Uri.EscapeDataString(msisdn ?? string.Empty)
                        + "&otp=" + Uri.EscapeDataString(vOTP ?? string.Empty)
                        + "&serviceid=" + Uri.EscapeDataString(serviceId ?? string.Empty)
                        + "&subServiceCode=" + Uri.EscapeDataString(vSUB_SERVICECODE ?? string.Empty);

                    logger.Info("Send MPS Thuc ip :" + mps_ip + " port: " + mps_port + " data: " + vDATA);
                    // vDATA is sent to the MPS host and port from the database, and the raw reply
                    // text is kept for JSON parsing.
                    string _sendMPS_result = ResfullApi.Models.Common.SocketUnSyn(vDATA, mps_ip, Convert.ToInt32(mps_port), 12000);
                    logger.Info("New request income usersGetInterests :" + common.CommonFunction.maskSecrets(sendData.ToString()));
                    // A reply that deserializes to null keeps the current _result, whose code is
                    // still "-1". A reply that is not valid JSON throws instead, and the catch
                    // returns "-1".
                    _result = JsonConvert.DeserializeObject<CommonObj.model.mpsResponse>(_sendMPS_result) ?? _result;
                    // MPS codes "0" and "100" are passed through unchanged, with a message looked
                    // up for that code.
                    if (_result.responseCode == "0")
                    {
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);
                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    if (_result.responseCode == "100")
                    {
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);
                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    else if (_result.responseCode == "401")
                    {
                        // MPS codes are translated into client codes here: 401 becomes -12.
                        _result.responseCode = "-12";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);
                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    else if (_result.responseCode == "415")
                    {
                        // MPS codes 415 and 416 both become client code "8001".
                        _result.responseCode = "8001";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);

                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    else if (_result.responseCode == "416")
                    {
                        _result.responseCode = "8001";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);

                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    else if (_result.responseCode == "417")
                    {
                        // MPS code 417 becomes "-15".
                        _result.responseCode = "-15";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);

                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    else if (_result.responseCode == "408")
                    {
                        // MPS code 408 becomes "2".
                        _result.responseCode = "2";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);

                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    else if (_result.responseCode == "411" || _result.responseCode == "412" || _result.responseCode == "414" || _result.responseCode == "204" || _result.responseCode == "205")
                    {
                        // MPS codes 411, 412, 414, 204 and 205 are all reported to the client as
                        // success "0".
                        _result.responseCode = "0";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);

                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                    else
                    {
                        // Any other MPS code, including a null code, becomes "-10".
                        _result.responseCode = "-10";
                        _result.message = ResfullApi.Models.Common.GetErrMsgByCode(_result.responseCode, serviceId, channel, language);
                        logger.Info("Responase to web: " + _result.ToString());
                        return Ok(_result);
                    }
                }

            }
            catch (Exception ex)
            {
                // After logging, control falls through and returns _result with whatever code it
                // held when the exception occurred.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + _result.ToString());
            return Ok(_result);
        }


    }
}
