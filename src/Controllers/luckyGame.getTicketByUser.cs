/*
 * Serves a POST request that lists a caller's bet tickets page by page. It reads the filters from
 * the JSON body and fills any missing ones with defaults. It then gets a Redis connection shared
 * through the memory cache under the key "redis", checks the token, and maps the first table
 * returned by lotoDataAccess.getTicketByUser into betTicketObj entries. Every handled outcome is
 * returned with HTTP 200 and a responseCode in the body: -2 for a Redis or database failure, 35
 * for a rejected token, 0 for success. A token whose role is USER may only ask for tickets of the
 * msisdn bound to that token.
 */
using System;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using ResfullApi.Models.bet;
using ResfullApi.Models;
using CommonObj.common;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using CommonObj;
using System.Data;
using Newtonsoft.Json;
using CommonObj.model;


using ApiProcess.Models;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {


        #region


        /// <summary>
        /// Builds a betTicketObjList whose responseCode starts at -1 and is overwritten by
        /// whichever branch returns.
        /// </summary>
        [HttpPost]
        public IActionResult getTicketByUser([FromBody] object sendData)
        {
            //Check token and get TICKET Information:
            ApiProcess.Models.bet.betTicketObjList result;
            result = new ApiProcess.Models.bet.betTicketObjList();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";

            // Logs the raw body with the value of a "token" property replaced by *** through a
            // regex, so the credential does not reach the log while the other fields are logged as
            // sent.
            logger.Info("Request from UI getTicketByUser: " + Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));

            // Parsing happens outside any try block, so a body that is not a JSON object throws
            // out of the action instead of producing a coded response.
            JObject jsonObject = JObject.Parse(sendData.ToString());

            // gameId is fixed to "1" and goes to the data layer separately from gameIdFilter,
            // which carries the caller's optional game filter.
            string gameId = "1";

            string gameIdFilter = Convert.ToString(jsonObject["gameId"]);


            string msisdn = Convert.ToString(jsonObject["msisdn"]);
            string terminalId = Convert.ToString(jsonObject["id"]);
            string type = Convert.ToString(jsonObject["type"]);
            string order = Convert.ToString(jsonObject["order"]);

            string rowsOnPage = Convert.ToString(jsonObject["rowsOnPage"]);
            string seqPage = Convert.ToString(jsonObject["seqPage"]);

            string token = Convert.ToString(jsonObject["token"]);
            string language = Convert.ToString(jsonObject["language"]);
            if (string.IsNullOrEmpty(language))
                language = "1";

            string channel = Convert.ToString(jsonObject["channel"]);

            // Missing paging values default to a page size of 1000000000 on page 1, which in
            // effect asks for all rows on one page. Absent filters are passed on as "-1", and
            // order defaults to ASC.
            if (string.IsNullOrEmpty(rowsOnPage))
                rowsOnPage = "1000000000";
            if (string.IsNullOrEmpty(seqPage))
                seqPage = "1";
            if (string.IsNullOrEmpty(terminalId))
                terminalId = "-1";
            if (string.IsNullOrEmpty(gameIdFilter))
                gameIdFilter = "-1";
            if (string.IsNullOrEmpty(msisdn))
                msisdn = "-1";
            if (string.IsNullOrEmpty(type))
                type = "-1";
            if (string.IsNullOrEmpty(order))
                order = "ASC";

            string ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
            string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
            string pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

            // The client address, token and channel are the inputs checkToken uses to accept or
            // reject the caller.
            string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
            redisConnection redis;

            // TryGetValue leaves redis null when the entry is absent or has expired, which sends
            // the request into the creation branch below.
            memoryCache.TryGetValue("redis", out redis);


            tokenObj tokenObj;

            if (redis == null)
            {
                // The shared connection is cached with a 2-minute sliding and 12-month absolute
                // expiry, so it stays cached as long as requests keep arriving at least every two
                // minutes.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                                         .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                redis = new redisConnection(ip, port, pass);
                // The result of this first connect is not checked here; the isConnet test below
                // makes one retry and decides the outcome.
                redis.connet();
                memoryCache.Set("redis", redis, cacheEntryOptions);
            }

            // Handles both a freshly created connection that failed and a cached one that has
            // dropped. One reconnect attempt is made, and if it fails the request ends with -2
            // before any token check.
            if (!redis.isConnet())
            {
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    result.responseCode = "-2";
                    result.responseMessage = "System Update";
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }
                else
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                          .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                          .SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High)
                          .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                          .SetSize(1024);
                    // Storing the reconnected object again refreshes its cache entry and expiry.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
            }

            // tokenObj is passed by ref for checkToken to fill. It may still be null afterwards,
            // and the role check below allows for that.
            tokenObj = null;
            //Kiểm tra mã token đăng nhập
            if (CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj)== false)
            {
                logger.Info("Authen token false");
                result.responseCode = "35";
                // The message for code 35 is looked up in Redis by channel, code and language.
                result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                logger.Info("confirmTicket response : " + result.ToString());
                return Ok(result);
            }
            else
            {
                // A USER token may only read its own msisdn. A null tokenObj or any other role may
                // query any msisdn, including the "-1" default.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.msisdn != msisdn)
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }
                try
                {
                    // Arguments go to the data layer as strings in this order. The paging values
                    // are not checked to be numeric here.
                    DataSet ds = ResfullApi.Models.bet.lotoDataAccess.getTicketByUser(gameId, gameIdFilter, msisdn, type, order, rowsOnPage, seqPage, terminalId, language);
                    logger.Info("Call database getTicketByUser success:");

                    result.responseCode = "0";
                    // Code 0 and its Redis message are set before rows are inspected, so a null or
                    // empty result still returns success with a null listTicket and no paging
                    // fields.
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);


                    // Only Tables[0] is read, and the paging values ROW_ON_PAGE, SEQ_PAGE and
                    // TOTAL_PAGE come from its first row alone.
                    if ((ds != null) && (ds.Tables[0].Rows.Count > 0))
                    {
                        logger.Info("Co da ta roi nha:");
                        result.responseCode = "0";

                        // When rows exist, the literal "Success" replaces the Redis message set
                        // above.
                        result.responseMessage = "Success";
                        result.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                        result.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                        result.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                        // listTicket is sized to the row count and filled by index, so its order
                        // matches the DataSet order.
                        result.listTicket = new ApiProcess.Models.bet.betTicketObj[ds.Tables[0].Rows.Count];
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {

                            ApiProcess.Models.bet.betTicketObj _obj = new ApiProcess.Models.bet.betTicketObj();

                            // Each column is read by name and turned into a string. A DBNull
                            // becomes an empty string, and a missing column throws an
                            // ArgumentException that the catch below turns into -2.
                            _obj.seq = ds.Tables[0].Rows[i]["seq"].ToString();
                            _obj.status = ds.Tables[0].Rows[i]["status"].ToString();
                            _obj.id = ds.Tables[0].Rows[i]["id"].ToString();
                            _obj.money = ds.Tables[0].Rows[i]["money"].ToString();
                            _obj.code = ds.Tables[0].Rows[i]["code"].ToString();
                            _obj.createDate = ds.Tables[0].Rows[i]["createDate"].ToString();
                            _obj.termId = ds.Tables[0].Rows[i]["termId"].ToString();
                            _obj.paymentCode = ds.Tables[0].Rows[i]["paymentCode"].ToString();
                            _obj.paymentMessage = ds.Tables[0].Rows[i]["paymentMessage"].ToString();
                            _obj.split = ds.Tables[0].Rows[i]["split"].ToString();

                            _obj.billCode = ds.Tables[0].Rows[i]["BILL_CODE"].ToString();
                            _obj.channel = ds.Tables[0].Rows[i]["CHANNEL"].ToString();
                            _obj.channelPayment = ds.Tables[0].Rows[i]["CHANNEL_PAYMENT"].ToString();
                            _obj.termStartDate = ds.Tables[0].Rows[i]["term_startdate"].ToString();
                            _obj.termEndDate = ds.Tables[0].Rows[i]["term_endate"].ToString();
                            _obj.termRandomDate = ds.Tables[0].Rows[i]["term_randomfate"].ToString();
                            _obj.termResult = ds.Tables[0].Rows[i]["random_result"].ToString();
                            _obj.isEvening = ds.Tables[0].Rows[i]["IS_EVENING"].ToString();
                            _obj.moneyWin = ds.Tables[0].Rows[i]["MONEY_WIN"].ToString();
                            _obj.gameId = ds.Tables[0].Rows[i]["GAME_ID"].ToString();
                            result.listTicket[i] = _obj;

                        }

                        logger.Info("Hoan thanhf goi:");
                    }
                }
                catch (Exception)
                {
                    // Any exception from the query or the row mapping ends the request with -2 and
                    // a Redis-resolved message. This includes reading Tables[0] from a DataSet
                    // with no tables. Fields already filled in result are returned with it.
                    logger.Info("search ticket by user false");
                    result.responseCode = "-2";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }


                return Ok(result);
            }
        }




        #endregion
    }
}
