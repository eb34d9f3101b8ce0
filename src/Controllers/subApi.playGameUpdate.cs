/*
 * Records a game score. After the shared Redis connection and token check, it passes playId, score
 * and playKey to PLAYGAME_UPDATE and returns the first row's errCode and errMesage as status and
 * message. Status is "-2" if Redis is unreachable and "35" on a failed token check. It stays "-1"
 * with "Err unknow" on an exception or an empty result.
 */
using System;
using System.Data;
using System.Linq;
using CommonObj.common;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
        [HttpPost]
        public IActionResult playGameUpdate([FromBody] dynamic sendData)
        {
            // These defaults remain in place unless the database returns a row.
            responseObjUtil res = new responseObjUtil();
            res.status = "-1";
            res.message = "Err unknow";
            try
            {
                
                // The typed parse is used only for the debug log. It still throws into the catch
                // if the body does not fit subObjTopup.
                subObjTopup getData = JsonConvert.DeserializeObject<subObjTopup>(sendData.ToString());//get paramter
                logger.Debug("New request income playGameCheck:" + getData.ToString());
                JObject jsonObj = JObject.Parse(sendData.ToString());
                string playId = Convert.ToString(jsonObj["playId"]);
                string playKey = Convert.ToString(jsonObj["playKey"]);
                string score = Convert.ToString(jsonObj["score"]);
                string token = Convert.ToString(jsonObj["token"]);
                string channel = Convert.ToString(jsonObj["channel"]);
                string language = Convert.ToString(jsonObj["language"]);
                // A missing playId or score is sent to the database as "0". playKey has no default
                // and is sent as an empty string when absent.
                if (string.IsNullOrEmpty(playId)) playId = "0";
                if (string.IsNullOrEmpty(score)) score = "0";
                string ipServer = Common.GetValuesAppSetting("webConfig", "RedisIp"); //get from web.config
                string portRedis = Common.GetValuesAppSetting("webConfig", "RedisPort");//get from web.config
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");//get from web.config
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                //get IP information
                redisConnection redis = new redisConnection(ipServer, portRedis, redisPass);
                // The Redis connection must succeed before the token can be validated. Failure
                // returns "-2".
                if (!redis.connet())//if connect to redis false
                {
                    logger.Info("Connect to redis false");
                    res.status = "-2";
                    res.message = "System Update";
                    return Ok(res);//retun false
                }
                //checktoken
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    // A token rejected for this client IP and channel returns "35" without
                    // touching the database.
                    logger.Info("Authen token false");
                    res.status = "35";
                    res.message = "Check Authen false";
                    return Ok(res);//retun false
                }
                // Access DB
                DataSet ds = subDataAccess.PLAYGAME_UPDATE(playId, score, playKey);
                // This line is logged whenever PLAYGAME_UPDATE returns, whether or not it produced
                // rows.
                logger.Info("Call database PLAYGAME_UPDATE success:");
                ///get data response from database
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // The database's errCode becomes the response status verbatim.
                    res.status = ds.Tables[0].Rows[0]["errCode"].ToString();
                    res.message = ds.Tables[0].Rows[0]["errMesage"].ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + res.ToString());
            return Ok(res);
        }
    }
}
