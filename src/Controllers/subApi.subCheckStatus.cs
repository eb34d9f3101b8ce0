/*
 * Returns a subscriber's subscription status. After the shared Redis connection and token check,
 * it passes msisdn and serviceid from the typed body to SUB_API_CHECK_STATUS and copies the first
 * row's status and message into the reply. Status is "-2" if Redis is unreachable and "35" on a
 * failed token check. It stays "-1" with "Err unknow" when the database gives no rows or an
 * exception occurs.
 */
using CommonObj.common;
using ResfullApi.Models;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using log4net;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
        [HttpPost]
        public IActionResult subCheckStatus([FromBody] dynamic sendData)
        {
            // These defaults are returned unchanged unless the database supplies a row.
            var meraage = new responseObjUtil
            {
                status = "-1",
                message = "Err unknow",
            };

            try
            {
                // The typed object supplies the msisdn and serviceid for the database call. Token,
                // channel and language are read from a separate JObject parse.
                subObjCheckStatus data = JsonConvert.DeserializeObject<subObjCheckStatus>(sendData.ToString());
                logger.Debug("New request income subCheckStatus:" + data.ToString());
                JObject jObjectbody = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(jObjectbody["token"]);
                string channel = Convert.ToString(jObjectbody["channel"]);
                string language = Convert.ToString(jObjectbody["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                string RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(RedisIp, RedisPort, RedisPass);
                // A Redis connection failure returns "-2" before the token check.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    meraage.status = "-2";
                    meraage.message = "System Update";
                    return Ok(meraage);
                }

                // The token is validated with the client IP and channel against Redis.
                bool check = CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                if (!check)
                {
                    logger.Info("Authen token false");
                    meraage.status = "35";
                    meraage.message = "Check Authen false";
                    return Ok(meraage);
                }

                // The subscriber lookup runs only after both the Redis and token checks have
                // passed.
                var result = subDataAccess.SUB_API_CHECK_STATUS(data.msisdn, data.serviceid);
                logger.Info("Call database SUB_API_CHECK_STATUS success:");
                if(result!=null & result.Tables[0].Rows.Count > 0)
                {
                    // The database's status and message columns are returned verbatim.
                    meraage.status = result.Tables[0].Rows[0]["status"].ToString();
                    meraage.message = result.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception ex) 
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + meraage.ToString());
            return Ok(meraage);
        }
    }
}
