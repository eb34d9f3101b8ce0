/*
 * Checks a game play for a caller. The caller must first pass the shared Redis connection and
 * token check. The raw "users" JSON and the serviceId then go to PLAYGAME_CHECK, and the first
 * row's error code, message, word, description, playId and playKey are copied into the response.
 * Status is "-2" if Redis is unreachable and "35" on a failed token check. It stays "-1" on an
 * exception or an empty result.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using CommonObj.common;
namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {

        [HttpPost]
        public IActionResult playGameCheck([FromBody] object sendData)
        {
            // These defaults are what the caller receives when the database returns no rows or an
            // exception is caught.
            subCheckPlayGame response = new subCheckPlayGame();
            response.status = "-1";
            response.message = "Err unknow";
            try
            {
                // The typed object is used here only for the debug log line. The fields below are
                // read from a fresh JObject parse.
                subObjTopup obj = JsonConvert.DeserializeObject<subObjTopup>(sendData.ToString());
                logger.Debug("New request income playGameCheck:" + obj.ToString());
                // The "users" value is turned into text, so an object or array is passed to the
                // database as its JSON string.
                string _extargObj = Convert.ToString(JObject.Parse(sendData.ToString())["users"]);
                string _serviceId = Convert.ToString(JObject.Parse(sendData.ToString())["serviceId"]);
                string _token = Convert.ToString(JObject.Parse(sendData.ToString())["token"]);
                string _channel = Convert.ToString(JObject.Parse(sendData.ToString())["channel"]);
                string _language = Convert.ToString(JObject.Parse(sendData.ToString())["language"]);
                if (string.IsNullOrEmpty(_language)) _language = "0";
                string _RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis = new redisConnection(_RedisIp, _RedisPort, _RedisPass);
                // A Redis connection failure stops the request with "-2" before the token is
                // checked.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    response.status = "-2";
                    response.message = "System Update";
                    return Ok(response);
                }
               
                // The token is validated against Redis using the client IP and channel. A failure
                // returns status "35".
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, _token, _channel, redis,  logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }

                DataSet ds = subDataAccess.PLAYGAME_CHECK(_extargObj, _serviceId);
                logger.Info("Call database Topup success:");
                // With a null DataSet or no rows, the response keeps "-1" and "Err unknow".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // The database's errCode and errMesage columns become the response status and
                    // message as-is.
                    response.status = ds.Tables[0].Rows[0]["errCode"].ToString();
                    response.message = ds.Tables[0].Rows[0]["errMesage"].ToString();
                    response.word = ds.Tables[0].Rows[0]["vword"].ToString();
                    response.description = ds.Tables[0].Rows[0]["description"].ToString();
                    response.playId = ds.Tables[0].Rows[0]["playId"].ToString();
                    response.playKey = ds.Tables[0].Rows[0]["playKey"].ToString();
                }
            }
            catch (Exception ex)
            {

                logger.Info("Err:" + ex.ToString());
            }

            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
