/*
 * Lists the sub-service codes registered for a msisdn and serviceId. After the shared Redis
 * connection and token check, it calls SUB_API_GET_SUBSEVICECODE and turns each returned row into
 * a subServiceCodeObj. Status "0" means rows were found and "1" means none. "-2" and "35" cover
 * Redis and token failures, and "-1" remains only after an exception.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class subApi : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        [HttpPost]
        public IActionResult subGetListsubServiceCode([FromBody] Object sendData)
        {
            // The "-1" default is returned only if an exception is caught, because every other
            // path sets a status.
            subServiceCodeList response = new subServiceCodeList();
            response.status = "-1";
            response.message = "Err unknow";
            try
            {

                // The values used by the method are read from this parse.
                dynamic dataRequest = JObject.Parse(sendData.ToString());
                string msisdn = Convert.ToString(dataRequest["msisdn"]);
                string serviceId = Convert.ToString(dataRequest["serviceId"]);
                JObject logRequest = JObject.Parse(sendData.ToString());
                // The token is replaced with "***" only when the key exists. A body without a
                // token is logged as-is.
                if (logRequest["token"] != null) logRequest["token"] = "***";
                logger.Info("New request income subGetListsubServiceCode :" + logRequest);
                string language = Convert.ToString(dataRequest["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                string token = Convert.ToString(dataRequest["token"]);
                string channel = Convert.ToString(dataRequest["channel"]);
                string strIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string strPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string strPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(strIp, strPort, strPass);
                // A Redis connection failure returns "-2" before the token is checked.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    response.status = "-2";
                    response.message = "System Update";
                    return Ok(response);
                }
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35"; //Key khong hop le
                    response.message = "Check Authen false";
                    return Ok(response);
                }
                // Both msisdn and serviceId are passed through unvalidated. A missing key arrives
                // as an empty string.
                DataSet dsIdCheck = subDataAccess.SUB_API_GET_SUBSEVICECODE(msisdn, serviceId);
                logger.Info("Call database SUB_API_GET_SUBSEVICECODE success:");
                if ((dsIdCheck != null) && (dsIdCheck.Tables[0].Rows.Count > 0))
                {

                    response.status = "0";
                    response.message = "Success";
                    // The array length equals the row count, so each row fills exactly one slot in
                    // order.
                    response.listSubServiceCode = new subServiceCodeObj[dsIdCheck.Tables[0].Rows.Count];
                    for (int i = 0; i < dsIdCheck.Tables[0].Rows.Count; i++)
                    {
                        subServiceCodeObj item = new subServiceCodeObj();
                        item.subServiceCode = dsIdCheck.Tables[0].Rows[i]["subServiceCode"].ToString();
                        item.subServiceName = dsIdCheck.Tables[0].Rows[i]["subServiceName"].ToString();
                        // The NGAY_DK and KENH_DK columns are copied into dateRigister and
                        // channelRegister as text.
                        item.dateRigister = dsIdCheck.Tables[0].Rows[i]["NGAY_DK"].ToString();
                        item.channelRegister = dsIdCheck.Tables[0].Rows[i]["KENH_DK"].ToString();
                        response.listSubServiceCode[i] = item;
                    }

                }
                else
                {
                    // A null result or an empty first table is reported as status "1", "No data".
                    response.status = "1";
                    response.message = "No data";
                }
            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            // The final log line is reached on success, on no data and after a caught exception.
            // The early Redis and token returns skip it.
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
