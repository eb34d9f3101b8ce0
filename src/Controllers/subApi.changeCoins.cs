/*
 * Asks the database to apply a coin change for a user and passes the database's own status and
 * message back to the caller. The request body is logged with its token masked. It is then parsed
 * into string fields with "-1" defaults and gated by a Redis connection and a token check before
 * the data-access call runs. Every exit, including the exception path, returns HTTP 200, with the
 * outcome carried in the body's status.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Data;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using log4net;
namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
        [HttpPost]
        public IActionResult changeCoins([FromBody] dynamic sendData)
        {
            // Status -1 with "Err unknow" is what the caller receives unless a later step
            // overwrites it.
            responseObjUtil response = new responseObjUtil();
            response.status = "-1";
            response.message = "Err unknow";

            // The regex replaces the value of a "token" property before logging, so {"token":
            // "abc"} is written as "token":"***" while every other field is logged as sent.
            logger.Info("New request income changeCoins :" + Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));
            try
            {
                dynamic json = JObject.Parse(sendData.ToString());
                string user_id = Convert.ToString(json["users"]);
                string serviceId = Convert.ToString(json["serviceId"]);
                string type_channel = Convert.ToString(json["codeCoins"]);
                string type = Convert.ToString(json["type"]);
                string language = Convert.ToString(json["language"]);
                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);

                // Empty or absent fields become "-1", and language becomes "0", so the database
                // call receives a value instead of null or an empty string.
                if (string.IsNullOrEmpty(user_id)) user_id = "-1";
                if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (string.IsNullOrEmpty(type_channel)) type_channel = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(language)) language = "0";

                string strIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string strPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string strPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(strIp, strPort, strPass);
                // Redis must connect before the token check, because checkToken is given this
                // connection; a failure answers -2 "System Update".
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    response.status = "-2";
                    response.message = "System Update";
                    return Ok(response);
                }
                else
                {

                    if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                    {
                        logger.Info("Authen token false");
                        response.status = "35";
                        response.message = "Check Authen false";
                        return Ok(response);
                    }
                }
                // The body's codeCoins value is passed as the third argument, and the first row's
                // status and message columns become the response exactly as returned.
                DataSet ds = subDataAccess.subChangeCoins(user_id, serviceId, type_channel, type);
                logger.Info("Call database subChangeCoins success:");
                // A null set or an empty first table leaves the response at -1 "Err unknow".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.status = Convert.ToString(ds.Tables[0].Rows[0]["status"]);
                    response.message = Convert.ToString(ds.Tables[0].Rows[0]["message"]);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a body that JObject.Parse rejects, is only logged; the
                // method then falls through and returns the response in whatever state it had
                // reached.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
