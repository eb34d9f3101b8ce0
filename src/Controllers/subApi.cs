/*
 * Exposes a POST endpoint that returns the subscription rows stored for a msisdn and service id.
 * The request body is read twice: once into a typed request for msisdn and serviceid, and once as
 * raw JSON for token, channel and language. The handler connects to Redis with settings from the
 * webConfig section and validates the token against the caller's IP before querying the database.
 * Each returned row is copied into the response list, and every outcome, including failures, is
 * returned with HTTP 200 and a status code in the body.
 */
using log4net;
using System;

using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using ResfullApi.Models;
using CommonObj.common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;
namespace ApiProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class subApi : ControllerBase
    {
        /// <summary>
        /// Static, so one logger is shared by every request handled by this controller.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(subApi));


        /// <summary>
        /// With the route template this resolves to api/subApi/subGetList/data.
        /// </summary>
        [HttpPost]
        public IActionResult subGetList([FromBody] object sendData)
        {
            // The defaults of status -1 and "Err unknow" are what the caller receives if no rows
            // come back or an exception is caught before any other status is set.
            subList sendResults = new subList();
            sendResults.status = "-1";
            sendResults.message = "Err unknow";
            try
            {
                subObjCheckStatus subSendReq = JsonConvert.DeserializeObject<subObjCheckStatus>(sendData.ToString());
                logger.Debug("New request income subGetList:" + subSendReq);

                // Token, channel and language are read from the raw JSON because they are taken
                // from the body directly rather than from the typed request.
                dynamic objTemp = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(objTemp["token"]);
                string channel = Convert.ToString(objTemp["channel"]);
                string language = Convert.ToString(objTemp["language"]);
                // A missing or empty language becomes "0".
                if(string.IsNullOrEmpty(language)) language = "0";
                string redIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The caller's remote IP is passed to the token check along with the token and
                // channel, so the same token is checked in the context of the calling address.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis = new redisConnection(redIp, redPort, redPass);
                // Redis must be reachable before the token check, because checkToken is given this
                // connection; failure returns status -2.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    sendResults.status = "-2";
                    sendResults.message = "System Update";
                    return Ok(sendResults);
                }
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    sendResults.status = "35";
                    sendResults.message = "Check Authen false";
                    return Ok(sendResults);
                }

                DataSet dsRes = subDataAccess.SUB_API_GET_LIST(subSendReq.msisdn,subSendReq.serviceid);
                logger.Info("Call database SUB_API_GET_LIST success:" );
                // A null DataSet or an empty first table leaves status -1 and the list unset.
                if(dsRes != null && dsRes.Tables[0].Rows.Count > 0)
                {
             
                    // Status is set to "0" before rows are mapped, so an exception inside the loop
                    // still returns "0" with a partly filled list.
                    sendResults.status = "0";
                    sendResults.message = "success";
                    sendResults.list = new subObj[dsRes.Tables[0].Rows.Count];
                    for (int i = 0; i < dsRes.Tables[0].Rows.Count; i++)
                    {
                        subObj obj = new subObj();
                        obj.msisdn = dsRes.Tables[0].Rows[i]["msisdn"].ToString();
                        obj.isactive = dsRes.Tables[0].Rows[i]["isactive"].ToString();
                        obj.registerChannel = dsRes.Tables[0].Rows[i]["kenh_dk"].ToString();
                        obj.registerDate = dsRes.Tables[0].Rows[i]["ngay_dk"].ToString();
                        obj.cancelChannel = dsRes.Tables[0].Rows[i]["kenh_huy"].ToString();
                        obj.cancelDate = dsRes.Tables[0].Rows[i]["ngay_huy"].ToString();
                        obj.chargeDate = dsRes.Tables[0].Rows[i]["ngay_update_cuoc"].ToString();
                        obj.serviceCode = dsRes.Tables[0].Rows[i]["sv_code"].ToString();
                        obj.serviceName = dsRes.Tables[0].Rows[i]["sv_name"].ToString();
                        obj.serviceId = dsRes.Tables[0].Rows[i]["serviceid"].ToString();
                        obj.subserviceId = dsRes.Tables[0].Rows[i]["subserviceid"].ToString();
                        sendResults.list[i] = obj;
                    }
               
                }
                
            }catch(Exception ex)
            {
                logger.Info("Err:"+ ex.ToString());
            }
            logger.Info("Responase to web: " + sendResults.ToString());

            // The HTTP status is always 200; callers must inspect the status field.
            return Ok(sendResults);
        }



    }
}
