/*
 * Returns details of a game's current term from the first row of the first result table. These are
 * the id, the start, end and draw dates, the MONEY_WIN_7 amount and the status. The token in the
 * logged body is masked with a regex. A new Redis connection is opened, and checkToken must pass
 * before the database is called. With no rows, the response still carries code 0 and "Success"
 * with the detail fields left unset.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using ApiProcess.Models.bet;
using ResfullApi.Models.bet;
using CommonObj.common;
using CommonObj.model;
using Newtonsoft.Json;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        [HttpPost]
        public IActionResult getPrizeOfCurrentTerm([FromBody] object sendData)
        {
            moneyPrizeOfTerm response = new moneyPrizeOfTerm();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            // The regex captures "token", the colon with any whitespace around it, and the opening
            // quote, then swaps the value for ***. For example, {"token": "abc"} is logged as
            // {"token": "***"}.
            logger.Info("Request from UI getRerultOfTerm: " + Regex.Replace(sendData.ToString(), "(\"token\"\\s*:\\s*\")[^\"]*", "$1***"));
            JObject jobj = JObject.Parse(sendData.ToString());

            // Each field is read through a dynamic view of jobj, and the result is cast back to
            // string.
            string gameId = ((string)(Convert.ToString(((dynamic)jobj)["gameId"])));
            string channel = ((string)(Convert.ToString(((dynamic)jobj)["channel"])));
            string language = ((string)(Convert.ToString(((dynamic)jobj)["language"])));
            string token = ((string)(Convert.ToString(((dynamic)jobj)["token"])));

            // Blank fields default to language "1", gameId "-1" and channel "-1".
            if (string.IsNullOrEmpty(language)) language = "1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(channel)) channel = "-1";

            string ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
            string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");

            string password = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
            string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

            // A new connection is made per request, and a failed connect returns -2 before the
            // token check.
            redisConnection redis = new redisConnection(ip, port, password);

            if (redis.connet() == false)
            {
                logger.Info("Connect to redis false");
                response.responseCode = "-2";
                response.responseMessage = "System Update";
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }

            else
            {
                tokenObj tokenObj = null;
                if (CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";//Token không hợp lệ
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                else
                {
                    try
                    {
                        // Only gameId is passed. Language serves only the token-failure message.
                        DataSet dtr = lotoDataAccess.getPrizeOfCurrentTerm(gameId);
                        logger.Info("Call database getPrizeOfCurrentTerm success:");
                        response.responseCode = "0";
                        response.responseMessage = "Success";

                        // Only row 0 is read, and any further rows are ignored.
                        if ((dtr != null) & (dtr.Tables[0].Rows.Count > 0))
                        {
                            response.id = dtr.Tables[0].Rows[0]["id"].ToString();
                            response.startDate = dtr.Tables[0].Rows[0]["DATE_START"].ToString();
                            response.endDate = dtr.Tables[0].Rows[0]["DATE_END"].ToString();
                            response.randomDate = dtr.Tables[0].Rows[0]["DATE_RANDOM"].ToString();
                            // The money field is filled from the column MONEY_WIN_7.
                            response.money = dtr.Tables[0].Rows[0]["MONEY_WIN_7"].ToString();
                            response.status = dtr.Tables[0].Rows[0]["status"].ToString();
                            return Ok(response);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from the query or from a missing column becomes -2 "System
                        // Update".
                        logger.Info("getResultOfTerm exception: " + ex.ToString());
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    // This is reached when the first table has no rows, returning code 0 with only
                    // the code and message set.
                    return Ok(response);
                }
            }
        }
    }
}
