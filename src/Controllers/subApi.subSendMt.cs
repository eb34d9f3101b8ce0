/*
 * Sends a message to a subscriber. After the shared Redis connection and token check, it passes
 * msisdn, serviceid and message from the typed body to API_SEND_MT and returns the first row's
 * status and message. Status is "-2" if Redis is unreachable and "35" on a failed token check. It
 * stays "-1" with "Err unknow" when the database gives no rows or an exception occurs.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using log4net;
using ResfullApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {

        #region --- subSendMt ---
        [HttpPost]
        public IActionResult subSendMt([FromBody] Object sendData)
        {
            // These defaults stay in place unless the database returns a row.
            responseObjUtil respons = new responseObjUtil();
            respons.status = "-1";
            respons.message = "Err unknow";
            try
            {
                // The typed object carries msisdn, serviceid and the message text that is handed
                // to the database. Only token, channel and language come from the JObject.
                subObjSendMt subData = JsonConvert.DeserializeObject<subObjSendMt>(sendData.ToString());
                logger.Debug("New request income subSendMt:" + subData.ToString());
                JObject jObj = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(jObj[("token")]);
                string channel = Convert.ToString(jObj[("channel")]);
                string language = Convert.ToString(jObj["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                #region check Token
                string redisip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPassword = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis = new redisConnection(redisip, redisPort, redisPassword);
                // The Redis connection must succeed first, and its failure returns "-2". Only
                // after that does the else branch run the token check.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    respons.status = "-2";
                    respons.message = "System Update";
                    return Ok(respons);
                }
                else
                {
                    if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                    {
                        logger.Info("Authen token false");
                        // A token rejected for this client IP and channel returns "35" before
                        // anything is sent.
                        respons.status = "35";
                        respons.message = "Check Authen false";
                        return Ok(respons);
                    }
                }
                #endregion
                // The send is delegated entirely to the API_SEND_MT database call, and its first
                // row decides the reply.
                System.Data.DataSet rsl = subDataAccess.API_SEND_MT(subData.msisdn,subData.serviceid,subData.message);
                logger.Info("Call database API_SEND_MT success:");
                if(rsl != null && rsl.Tables[0].Rows.Count >0)
                {
                    // The database's status and message columns are returned verbatim.
                    respons.status = rsl.Tables[0].Rows[0]["status"].ToString();
                    respons.message = rsl.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Info("Err:"+ex.ToString());
            }
            logger.Info("Responase to web: " + respons.ToString());
            return Ok(respons);
        }
        #endregion
    }
}
