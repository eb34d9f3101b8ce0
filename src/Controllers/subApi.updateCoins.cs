/*
 * Changes a user's coin balance. It parses the JSON body and puts "-1" in place of an empty user,
 * service, coin code or type. It then opens a new Redis connection for this request and checks the
 * caller's token against it. After that it runs subDataAccess.subUpdateCoins and copies the status
 * and message from the first result row into the reply. Every path answers HTTP 200, and the
 * outcome travels only in responseObj.status: "-2" when Redis is down, "35" when the token fails,
 * the database's value on success, and "-1" otherwise.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models;
using CommonObj;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {


        [HttpPost]
        public IActionResult updateCoins([FromBody] object sendData)
        {
            // These defaults are what the client gets if an exception is caught or the database
            // returns no rows.
            responseObjUtil responseObj = new responseObjUtil();
            responseObj.status = "-1";
            responseObj.message = "Err unknow";
            logger.Info("New request income updateCoins :" + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {
                // The body is bound as a plain object, so its ToString() JSON text is parsed again
                // here; malformed JSON throws into the catch and the reply keeps status "-1".
                dynamic data = JObject.Parse(sendData.ToString());
                // The user id is read from the "users" key. A missing key comes back empty and is
                // replaced by "-1" below.
                string userId = Convert.ToString(data["users"]);
                string serviceId = Convert.ToString(data["serviceId"]);
                string codeCoins = Convert.ToString(data["codeCoins"]);
                // totalCoins is the one business field with no "-1" fallback, so an absent value
                // reaches the database call as an empty string.
                string totalCoins = Convert.ToString(data["totalCoins"]);
                string type = Convert.ToString(data["type"]);
                if (string.IsNullOrEmpty(userId))
                    userId = "-1";
                if (string.IsNullOrEmpty(serviceId))
                    serviceId = "-1";
                if (string.IsNullOrEmpty(codeCoins))
                    codeCoins = "-1";
                if (string.IsNullOrEmpty(type))
                    type = "-1";
                string language = Convert.ToString(data["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                string RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // This connection is built fresh on every call instead of being taken from
                // memoryCache, as the userApi handlers do.
                common.redisConnection redis = new common.redisConnection(RedisIp, RedisPort, RedisPass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    responseObj.status = "-2";
                    responseObj.message = "System Update";

                    return Ok(responseObj);
                }

                // The token check needs the live Redis connection, which is why it can only run
                // after the connect succeeds; the client IP and channel are checked along with the
                // token.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    responseObj.status = "35";
                    responseObj.message = "Check Authen false";
                    return Ok(responseObj);
                }

                // All five values are passed as strings, including any "-1" placeholders chosen
                // above.
                DataSet cmd = subDataAccess.subUpdateCoins(userId, serviceId, codeCoins, totalCoins, type);
                logger.Info("Call database subChangeCoins success:");

                // Only row 0 of table 0 is read; a null DataSet or empty table leaves the "-1"
                // defaults in place.
                if (cmd != null && cmd.Tables[0].Rows.Count > 0)
                {
                    responseObj.status = cmd.Tables[0].Rows[0]["status"].ToString();
                    responseObj.message = cmd.Tables[0].Rows[0]["message"].ToString();
                }



            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so status and message keep whatever was
                // last assigned before the failure.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + responseObj.ToString());
            return Ok(responseObj);
        }


    }
}
