/*
 * Serves a POST request that lists winning tickets filtered by game, prize code, msisdn and date
 * range, paged through lotoDataAccess.getTicketWinByUser. Each call opens its own redisConnection
 * for the token check instead of using the cached one. Rows of the first table map into
 * betTicketWinObj items, together with paging and total-row counts. Failures come back as HTTP 200
 * with responseCode -2 or 35. maskTokenForLog supplies the log-safe copy of the request body.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiProcess.Models.bet;
using Microsoft.Extensions.Configuration;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        [HttpPost]
        public IActionResult getTicketWinByUser([FromBody] Object sendData)
        {
            // responseCode starts at -1 and is replaced by whichever branch returns.
            betTicketWinObjList response = new betTicketWinObjList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

             //Start value to call database get list result ticket
            logger.Info("Request from UI getTicketWinByUser: " + maskTokenForLog(sendData.ToString()));

            // This parse is separate from the one in maskTokenForLog. That one catches parse
            // errors but this one does not, so an unparsable body throws out of the action.
            JObject object2 = JObject.Parse(sendData.ToString());

            // userType is fixed to "1" and is the first argument to the data call.
            string userType = "1";
            string gameId = Convert.ToString(object2["gameId"]);
            string prizeCode = Convert.ToString(object2["prizeCode"]);
            string msisdn = Convert.ToString(object2["msisdn"]);
            string order = Convert.ToString(object2["order"]);
            string rowsOnPage = Convert.ToString(object2["rowsOnPage"]);
            string seqPage = Convert.ToString(object2["seqPage"]);
            string channel = Convert.ToString(object2["channel"]);
            string fromDate = Convert.ToString(object2["fromDate"]);
            string toDate = Convert.ToString(object2["toDate"]);
            string language = Convert.ToString(object2["language"]);
            if (String.IsNullOrEmpty(language)) language = "1";
            // Defaults are a page size of 1000000000 on page 1, "-1" for each absent filter and
            // date bound, ASC order and language 1.
            if (String.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000";
            if (String.IsNullOrEmpty(seqPage)) seqPage = "1";
            if (String.IsNullOrEmpty(prizeCode)) prizeCode = "-1";
            if (String.IsNullOrEmpty(gameId)) gameId = "-1";
            if (String.IsNullOrEmpty(msisdn)) msisdn = "-1";
            if (String.IsNullOrEmpty(order)) order = "ASC";
            if (String.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (String.IsNullOrEmpty(toDate)) toDate = "-1";
            // channel defaults to APP before the token check, so a request without a channel is
            // checked as APP.
            if (String.IsNullOrEmpty(channel)) channel = "APP";
            //End value to call database get list result ticket

            //Get check token
            string token = Convert.ToString(object2["token"]);
            string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
            string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
            string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
            string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

            //Connect to redis
            CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
            // The connection is created for this request only and is not cached. A failed connect
            // ends the call with -2 before the token is examined.
            if (redis.connet() == false)
            {
                logger.Info("Connect to redis false");
                response.responseCode = "-2";
                response.responseMessage = "System Update";
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }

            //Check token is expire or not? 
            //Call function checkToken
            CommonObj.model.tokenObj tokenObj = null;
            // Only the pass or fail result of checkToken gates the query. A failure returns 35
            // with the Redis-resolved message.
            if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
            {
                logger.Info("Authen token false");
                response.responseCode = "35";
                response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);// đặt hàm ở common
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }
            try
            {
                // The data layer takes its arguments in this order: user type, game, msisdn, prize
                // code, order, page size, page number, language, from date and to date.
                DataSet ds_result_win = ResfullApi.Models.bet.lotoDataAccess.getTicketWinByUser(userType, gameId, msisdn, prizeCode, order, rowsOnPage, seqPage, language, fromDate, toDate);
                logger.Info("Call database getRerultOfTerm success:");
                // Success is set before rows are checked, so an empty result returns 0 with a null
                // list and no paging fields.
                response.responseCode = "0";
                response.responseMessage = "Success";
                if (ds_result_win != null & ds_result_win.Tables[0].Rows.Count > 0)
                {
                    // Paging values and TOTAL_ROW are read from the first row only.
                    response.rowsOnPage = ds_result_win.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    response.seqPage = ds_result_win.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    response.totalPage = ds_result_win.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    response.totalRow = ds_result_win.Tables[0].Rows[0]["TOTAL_ROW"].ToString();
                    response.list = new betTicketWinObj[ds_result_win.Tables[0].Rows.Count];
                    for (int i = 0; i < ds_result_win.Tables[0].Rows.Count; i++)
                    {
                        betTicketWinObj item = new betTicketWinObj();
                        item.seq = ds_result_win.Tables[0].Rows[i]["seq"].ToString();
                        // The users column fills msisdn and the money column fills emoney. Other
                        // columns map to fields of similar names.
                        item.msisdn = ds_result_win.Tables[0].Rows[i]["users"].ToString();
                        item.tiket = ds_result_win.Tables[0].Rows[i]["tiket"].ToString();
                        item.ticketDate = ds_result_win.Tables[0].Rows[i]["ticket_date"].ToString();
                        item.ticketMoney = ds_result_win.Tables[0].Rows[i]["ticket_money"].ToString();
                        item.winnerCode = ds_result_win.Tables[0].Rows[i]["winner_code"].ToString();
                        item.winnerDetail = ds_result_win.Tables[0].Rows[i]["winner_detail"].ToString();
                        item.randomId = ds_result_win.Tables[0].Rows[i]["random_id"].ToString();
                        item.termDateStart = ds_result_win.Tables[0].Rows[i]["date_start"].ToString();
                        item.termDateEnd = ds_result_win.Tables[0].Rows[i]["date_end"].ToString();
                        item.termDateRandom = ds_result_win.Tables[0].Rows[i]["date_random"].ToString();
                        item.eCreateDate = ds_result_win.Tables[0].Rows[i]["e_create_date"].ToString();
                        item.eExpireDate = ds_result_win.Tables[0].Rows[i]["e_expire_date"].ToString();
                        item.evoucher = ds_result_win.Tables[0].Rows[i]["evoucher"].ToString();
                        item.emoney = ds_result_win.Tables[0].Rows[i]["money"].ToString();
                        response.list[i] = item;
                    }
                }
            }
            catch (Exception exx)
            {
                // Any failure in the query or the mapping is logged with its full exception text,
                // such as a missing column. It is returned as -2 with the fixed message "System
                // Update".
                logger.Info("getResultOfTerm exception: " + exx.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System Update";
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }
            return Ok(response);
        }

        /// <summary>
        /// Returns the request as compact one-line JSON with a top-level token replaced by ***.
        /// Text that cannot be parsed as a JSON object returns a fixed placeholder, so a parse
        /// error does not escape from the logging step.
        /// </summary>
        private static string maskTokenForLog(string data)
        {
            try
            {
                JObject obj = JObject.Parse(data);
                // Only a top-level token property is replaced; any other property is logged
                // unchanged.
                if (obj["token"] != null) obj["token"] = "***";
                return obj.ToString(Formatting.None);
            }
            catch (Exception)
            {
                return "<unparsable request>";
            }
        }
    }
}
