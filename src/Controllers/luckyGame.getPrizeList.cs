/*
 * Returns the prize list for a game after a Redis-backed token check. A new Redis connection is
 * opened per request. If checkToken fails, the response is code 35 with a message looked up in
 * Redis. Otherwise each row of the first table from lotoDataAccess.getPrizeList becomes a
 * prizeObj. Unlike getMoney and getParam, an empty result still returns code 0 with the list left
 * unset.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Http;
using log4net;
using System.Security.Cryptography;
using CommonObj.common;
using CommonObj.model;
using System.Data;
using ResfullApi.Models.bet;
using Newtonsoft.Json;
using ApiProcess.Models.bet;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        /// <summary>
        /// This one log4net logger serves the whole luckyGame class, so every endpoint in the
        /// partial files writes through it. DeclaringType here resolves to luckyGame.
        /// </summary>
        static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        [HttpPost]
        public IActionResult getPrizeList([FromBody] dynamic sendData)
        {
            prizeList response = new prizeList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI getRerultOfTerm: "+MaskRequestSecrets(sendData));
            dynamic jsonData = JObject.Parse(sendData.ToString());
            string gameId = Convert.ToString(jsonData["gameId"]);
            string channel = Convert.ToString(jsonData["channel"]);
            string language = Convert.ToString(jsonData["language"]);
            // Defaults: language "1", gameId "-1", and channel "-1" rather than the "APP" used by
            // getMoney and getParam.
            if (string.IsNullOrEmpty(language)) language = "1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(channel)) channel = "-1";
            string token = Convert.ToString(jsonData["token"]);

            string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
            string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
            string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

            string clientIp = (HttpContext.Connection.RemoteIpAddress).ToString();

            // A fresh connection is made per request, and a failed connect returns -2 before any
            // token check.
            redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
            if (!redis.connet())
            {
                logger.Info("Connect to redis false");
                response.responseCode = "-2";
                response.responseMessage = "System Update";
                logger.Info("confirmTicket response : "+response.ToString());
                return Ok(response);
            }

            tokenObj tokenObj = null;
            // tokenObj is filled through ref and is not read afterwards in this method.
            if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
            {
                logger.Info("Authen token false");
                response.responseCode = "35";
                response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                logger.Info("confirmTicket response : "+response.ToString());
                return Ok(response);
            }
            try
            {
                // Only gameId reaches the database. Language and channel are used only for the
                // token-failure message.
                DataSet result = lotoDataAccess.getPrizeList(gameId);

                logger.Info("Call database getPrizeList success:");
                response.responseCode = "0";
                response.responseMessage = "Success";
                // With no rows, or a null DataSet, the response keeps code 0 and leaves list
                // unset.
                if(result != null && result.Tables[0].Rows.Count > 0)
                {
                    response.list = new prizeObj[result.Tables[0].Rows.Count];
                    for(int i =0 ; i< result.Tables[0].Rows.Count; i++)
                    {
                        prizeObj objTemp = new prizeObj();
                        objTemp.id = result.Tables[0].Rows[i]["id"].ToString();
                        objTemp.name = result.Tables[0].Rows[i]["name"].ToString();
                        objTemp.money = result.Tables[0].Rows[i]["money"].ToString();
                        objTemp.code = result.Tables[0].Rows[i]["code"].ToString();
                        response.list[i] = objTemp;
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception from the query or the row mapping, including a missing column,
                // becomes -2 "System Update".
                logger.Info("getPrizeList exception: " + e.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System Update";
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }
            return Ok(response);
        }
    }
}
