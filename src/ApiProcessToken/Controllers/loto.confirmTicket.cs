/*
 * Completes a lottery ticket purchase that an earlier step stored in Redis under transIdByTicket.
 * After the shared Redis connection is taken from the memory cache and the token is checked, the
 * stored purchase is read and deleted. The customer is then charged through chargeGW unless the
 * channel is WALLET, and the tickets are written to the database with lotoInsertBet. The bill code
 * and ticket codes from the insert are returned with code 0. Each failing step returns its own
 * code, and a failed insert is logged with the data needed to revert the charge.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using log4net;
using ResfullApi.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using CommonObj.model;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult confirmTicket([FromBody] object sendData)
        {
            // transId is generated once per call and serves both as the charge reference and as
            // the transaction id written with the bet.
            CommonObj.lotoModel.confirmTiketResponse resp = new CommonObj.lotoModel.confirmTiketResponse();
            resp.responseCode = "-1";
            resp.responseMessage = "Err unknow";
            resp.transId = CommonObj.common.CommonFunction.getGuiId();
            // The regex blanks the token value before logging, so {"token": "abc"} is logged as
            // {"token": "***"}; other fields are logged unchanged.
            logger.Info("Request from UI getCurentTerm: " + Regex.Replace(sendData.ToString(), "(\"token\"\\s*:\\s*\")[^\"]*\"", "$1***\""));
            string responseCode = "";
            string requestId = string.Empty;
            string sLang = string.Empty;
            string transIdByTicket = string.Empty;
            string amountBet = string.Empty;
            string channel = string.Empty;
            string token = string.Empty;
            try
            {
                JObject jsonObj = JObject.Parse(sendData.ToString());
                requestId = Convert.ToString(jsonObj["requestId"]);
                transIdByTicket = Convert.ToString(jsonObj["transIdByTicket"]);
                amountBet = Convert.ToString(jsonObj["paymentCode"]);
                token = Convert.ToString(jsonObj["token"]);
                channel = Convert.ToString(jsonObj["channel"]);
                // responseCode starts as the paymentCode value, and that is what lotoInsertBet
                // receives for WALLET. Other channels overwrite it with transId after charging.
                responseCode = amountBet;
                // From here on, the request's requestId is echoed back in every response,
                // including error responses.
                resp.requestId = requestId;
                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp"); ;
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // A missing entry creates and caches a new connection; an existing one is reused
                // by every action of this controller that reads the "redis" key.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    redis = new CommonObj.common.redisConnection(RedisIp, RedisPort, RedisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // One reconnect is tried. A second failure returns -2 with a fixed text,
                    // because the message lookup goes through Redis.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resp.responseCode = "-2";
                        resp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + resp.ToString());
                        return Ok(resp);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                CommonObj.model.tokenObj tokenObj = null;
                // checkToken validates the token for this client IP and channel and sets tokenObj
                // through ref; a false result returns 35.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resp.responseCode = "35";
                    resp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, sLang);
                    logger.Info("confirmTicket response : " + resp.ToString());
                    return Ok(resp);
                }
                // The pending purchase must still exist in the user-data database index. A key
                // that was never stored, or was already consumed by an earlier confirm, returns
                // 41.
                if (!redis.existsByKey(Convert.ToInt16(redis.DB_INDEX_DATA_USER), transIdByTicket))
                {
                    logger.Info("Request buy ticket not exits");
                    resp.responseCode = "41";
                    resp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, sLang);
                    logger.Info("confirmTicket response : " + resp.ToString());
                    return Ok(resp);
                }
                CommonObj.lotoModel.buyTicketObj buyTicketObj = JsonConvert.DeserializeObject<CommonObj.lotoModel.buyTicketObj>(redis.getByKey(redis.DB_INDEX_DATA_USER, transIdByTicket));
                // Deleting the key right after reading makes each stored purchase confirmable
                // once. A repeated call with the same transIdByTicket gets 41, even if the charge
                // or insert below then fails.
                redis.delByKey(redis.DB_INDEX_DATA_USER, transIdByTicket);
                /* Call service payment */

                string responsecode = "-2";
                // WALLET requests skip the gateway charge and go straight to the insert.
                if (channel != "WALLET")
                {
                    // The charge uses the total stored with the purchase, not an amount from this
                    // request. "0" means success, and any other code is returned to the caller as
                    // the response code.
                    responsecode = CommonObj.common.CommonFunction.chargeGW(redis, resp.transId, buyTicketObj.msisdn, buyTicketObj.buyTicketResponse.totalMoneyPayment, logger);
                    responseCode = resp.transId;
                    if (responsecode != "0")
                    {
                        logger.Info("Charge false so exit");
                        resp.responseCode = responsecode;
                        resp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, sLang);
                        logger.Info("confirmTicket response : " + resp.ToString());
                        return Ok(resp);
                    }
                }

                bool bInsertDb = false;
                try
                {
                    // Builds termId#money#code per ticket, joined by '*'. For term 105 and tickets
                    // (10000, "12") and (20000, "34"), the string is "105#10000#12*105#20000#34";
                    // an empty ticket array gives an empty string.
                    string listTicketDetail = "";
                    for (int i = 0; i < buyTicketObj.ticket.Length; i++)
                    {
                        if (i == 0)
                            listTicketDetail = buyTicketObj.buyTicketResponse.termObj.id + "#" + buyTicketObj.ticket[i].money + "#" + buyTicketObj.ticket[i].code;
                        else listTicketDetail = listTicketDetail + "*" + buyTicketObj.buyTicketResponse.termObj.id + "#" + buyTicketObj.ticket[i].money + "#" + buyTicketObj.ticket[i].code;
                    }
                    // Both timestamps are the server's local time in dd/MM/yyyy HH:mm:ss. The
                    // stored purchase supplies msisdn, promotion, game, channel and language,
                    // while this request supplies requestId, transId and the payment reference in
                    // responseCode.
                    DataSet ds = ResfullApi.Models.bet.lotoDataAccess.lotoInsertBet(buyTicketObj.msisdn, buyTicketObj.buyTicketResponse.promotionId, listTicketDetail, buyTicketObj.buyTicketResponse.totalMoneyPayment, buyTicketObj.requestId, buyTicketObj.buyTicketResponse.transId, resp.requestId, resp.transId, responseCode, "Success", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "0", buyTicketObj.gameId, buyTicketObj.channel, buyTicketObj.language);
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        // bill_code and tran_code from the first row become the order id and
                        // ticket list id returned to the caller.
                        resp.orderId = ds.Tables[0].Rows[0]["bill_code"].ToString();
                        resp.listTiketId = ds.Tables[0].Rows[0]["tran_code"].ToString();
                        resp.responseCode = "0";
                        resp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, sLang);
                        logger.Info("confirmTicket response : " + resp.ToString());
                        return Ok(resp);
                    }
                }
                catch (Exception ex)
                {
                    // An exception here, such as a null ticket array or a database error, is
                    // logged and falls through to the revert branch instead of reaching the outer
                    // catch.
                    logger.Info("Insert bet into Database errr " + ex.Message, ex);
                    bInsertDb = false;
                }

                if (!bInsertDb)
                {
                    // Both a failed insert and an empty insert result reach this point. A
                    // non-WALLET customer has already been charged, so the log line records
                    // msisdn, transId and amount for reverting, and the caller gets -2.
                    logger.Info("Insert bet into Database err so write log for revert: msisdn " + buyTicketObj.msisdn + ", transId " + resp.transId + ", money " + buyTicketObj.buyTicketResponse.totalMoneyPayment);
                    resp.responseCode = "-2";
                    resp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, sLang);
                    logger.Info("confirmTicket response : " + resp.ToString());
                    return Ok(resp);
                }

            }
            catch (Exception ex)
            {
                // An exception outside the insert block returns the defaults, which are -1 with
                // the generated transId.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }
            logger.Info("confirmTicket response : " + resp.ToString());
            return Ok(resp);
        }
    }
}
