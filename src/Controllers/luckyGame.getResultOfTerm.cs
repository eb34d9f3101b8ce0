/*
 * Returns a paged list of game terms and their draw results. The body is logged with the token
 * value replaced, then parsed into filter, paging and date fields with defaults. A new Redis
 * connection backs the token check, after which lotoDataAccess.getRerultOfTerm is called and each
 * row of the first table is copied into a betGetTerm. The paging totals come from the first row
 * only. A Redis failure or an exception returns -2, a failed token returns 35, and an empty result
 * returns 0 with no list.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using CommonObj;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        [HttpPost]
        public IActionResult getResultOfTerm([FromBody] object sendData)
        {
            ApiProcess.Models.bet.betGetTermList response = new Models.bet.betGetTermList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            // Unlike the pattern in getPrizeOfCurrentTerm, this one replaces the whole pair and
            // normalises its spacing. For example, "token" : "x1" becomes "token":"***".
            string requestLog = Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\"");
            logger.Info("Request from UI getRerultOfTerm: " + requestLog);

            // The JObject indexer returns null for a missing field, and Convert.ToString turns
            // that into an empty string, which the defaults below catch.
            var rObj = JObject.Parse(sendData.ToString());
            string gameId = Convert.ToString(rObj["gameId"]);
            string id = Convert.ToString(rObj["id"]);
            string type = Convert.ToString(rObj["type"]);
            string order = Convert.ToString(rObj["order"]);
            string rowsOnPage = Convert.ToString(rObj["rowsOnPage"]);
            string seqPage = Convert.ToString(rObj["seqPage"]);
            string channel = Convert.ToString(rObj["channel"]);
            string fromDate = Convert.ToString(rObj["fromDate"]);
            string toDate = Convert.ToString(rObj["toDate"]);
            string language = Convert.ToString(rObj["language"]);
            string token = Convert.ToString(rObj["token"]);


            if (string.IsNullOrEmpty(language)) language = "1";
            // A blank rowsOnPage becomes 1000000000, so with seqPage "1" the first page is meant
            // to hold every matching row.
            if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000";
            if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
            if (string.IsNullOrEmpty(id)) id = "-1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(type)) type = "-1";
            // Blank filters default to "-1", order defaults to "ASC", and channel defaults to
            // "APP".
            if (string.IsNullOrEmpty(order)) order = "ASC";
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1";
            if (string.IsNullOrEmpty(channel)) channel = "APP";

            // The variable key receives the RedisIp setting and is passed as the first constructor
            // argument, in the same position the other endpoints use for that setting.
            string key = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
            string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
            string pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
            string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

            CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(key, port, pass);
            if (!redis.connet())
            {
                logger.Info($"Connect to redis false");
                response.responseCode = "-2";
                response.responseMessage = "System Update";
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }
            CommonObj.model.tokenObj tokenObj = null;
            // checkToken fills tokenObj through ref. A failure returns code 35 with a message
            // looked up in Redis by channel and language.
            if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
            {
                logger.Info($"Authen token false");
                response.responseCode = "35";
                response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }

            try
            {
                // The first argument is fixed at "-1". The rest follow in the order gameId, type,
                // order, rowsOnPage, seqPage, id, language, fromDate, toDate.
                DataSet ds = lotoDataAccess.getRerultOfTerm("-1", gameId, type, order, rowsOnPage, seqPage, id, language, fromDate, toDate);
                logger.Info($"Call database getRerultOfTerm success:");
                response.responseCode = "0";
                response.responseMessage = "Success";
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // ROW_ON_PAGE, SEQ_PAGE, TOTAL_PAGE and TOTAL_ROW are read from row 0 only and
                    // apply to the whole response.
                    response.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    response.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    response.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    response.totalRow = ds.Tables[0].Rows[0]["TOTAL_ROW"].ToString();
                    // One betGetTerm is built per row, and each column passes through ToString, so
                    // DBNull values become empty strings.
                    response.listTerm = new Models.bet.betGetTerm[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        Models.bet.betGetTerm item = new Models.bet.betGetTerm();
                        item.seq = ds.Tables[0].Rows[i]["seq"].ToString();
                        item.id = ds.Tables[0].Rows[i]["id"].ToString();
                        item.status = ds.Tables[0].Rows[i]["status"].ToString();
                        item.date_start = ds.Tables[0].Rows[i]["date_start"].ToString();
                        item.date_end = ds.Tables[0].Rows[i]["date_end"].ToString();
                        item.date_random = ds.Tables[0].Rows[i]["date_random"].ToString();
                        item.gameId = ds.Tables[0].Rows[i]["gameId"].ToString();
                        item.result = ds.Tables[0].Rows[i]["result"].ToString();
                        item.split = ds.Tables[0].Rows[i]["split"].ToString();
                        // Reading money_win is guarded on its own. If the column is absent, the
                        // indexer's exception is swallowed and money_winner keeps its default
                        // while the rest of the row is still mapped.
                        try
                        {
                            item.money_winner = ds.Tables[0].Rows[i]["money_win"].ToString();
                        }
                        catch (Exception) { }
                        // These columns are not guarded, so if any one is missing the whole
                        // response becomes -2 through the outer catch.
                        item.isEvening = ds.Tables[0].Rows[i]["IS_EVENING"].ToString();
                        item.numberGame = ds.Tables[0].Rows[i]["vNUMBER"].ToString();
                        item.win4Game = ds.Tables[0].Rows[i]["vWin4"].ToString();
                        item.bolet = ds.Tables[0].Rows[i]["vBolet"].ToString();
                        item.mariaj = ds.Tables[0].Rows[i]["vMariaj"].ToString();
                        item.lotto3 = ds.Tables[0].Rows[i]["vLotto3"].ToString();

                        response.listTerm[i] = item;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the query or the mapping discards the partially built list and
                // returns -2 "System Update".
                logger.Info($"getResultOfTerm exception: " + e.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System Update";
                logger.Info("confirmTicket response : " + response.ToString());
                return Ok(response);
            }
            // This is reached on success whether or not rows were found. With no rows, listTerm
            // and the paging fields stay unset.
            return Ok(response);
        }
    }
}
