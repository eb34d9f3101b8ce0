/*
 * Tops up a subscriber. After the shared Redis connection and token check, it passes msisdn,
 * serviceid, money and message from the typed body to API_TOPUP and returns the first row's status
 * and message. Status is "-2" if Redis is unreachable and "35" on a failed token check. It stays
 * "-1" with "Err unknow" when the database gives no rows or an exception occurs.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System.Data;
using Newtonsoft.Json;
using ResfullApi.Models;
using System.Net.NetworkInformation;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
        [HttpPost]
        public IActionResult subTopup([FromBody]object sendData)
        {

            // These defaults are returned unchanged unless the database supplies a row.
            responseObjUtil objResp = new responseObjUtil();
            objResp.status = "-1";
            objResp.message = "Err unknow";
            try
            {
                // The typed object supplies the values for the top-up call. Token, channel and
                // language are read from a separate dynamic JObject parse.
                subObjTopup json = JsonConvert.DeserializeObject<subObjTopup>(sendData.ToString());
                logger.Debug("New request income Topup:" + json.ToString());
                dynamic processToken = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(processToken["token"]);
                string channel = Convert.ToString(processToken["channel"]);
                string language = Convert.ToString(processToken["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);

                // A Redis connection failure returns "-2" before the token is checked.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    objResp.status = "-2";
                    objResp.message = "System Update";
                    return Ok(objResp);
                }

                // A token rejected for this client IP and channel returns "35", so the top-up is
                // not attempted.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    objResp.status = "35";
                    objResp.message = "Check Authen false";
                    return Ok(objResp);
                }

                // money is passed as it appears in subObjTopup. This method does no range or
                // format check on it.
                DataSet ds = subDataAccess.API_TOPUP(json.msisdn, json.serviceid, json.money, json.message);
                logger.Info("Call database Topup success:");
                if (ds != null &&  ds.Tables[0].Rows.Count > 0)
                {
                    // The database's status and message columns are returned verbatim.
                    objResp.status = ds.Tables[0].Rows[0]["status"].ToString();
                    objResp.message = ds.Tables[0].Rows[0]["message"].ToString();
                }
            }
            catch (Exception e)
            {
                logger.Info("Err:" + e.ToString());
            }
            logger.Info("Responase to web: " + objResp.ToString());
            return Ok(objResp);
        }
    }
}
