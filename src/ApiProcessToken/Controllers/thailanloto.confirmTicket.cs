/*
 * Confirms a ticket purchase that was prepared earlier and is held in Redis. The action reuses one
 * Redis client cached in memoryCache under "redis" and reconnects it if needed. It then validates
 * the caller's token and loads the pending buyTicketObj for the given transIdByTicket, deleting it
 * from Redis. Next it charges the amount, except for USSD or when isTest is "1". Finally it writes
 * the bet through lotoInsertBet and, on success, marks each ticket code as bought for the term.
 * Every outcome is returned as HTTP 200 with the status in responseCode, and processing stops at
 * the first step that fails.
 */
using CommonObj.common;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Linq;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {

        #region buyTiket
        [HttpPost]
        public IActionResult confirmTicket([FromBody] dynamic sendData)
        {
            // These defaults are what the caller gets if an exception reaches the outer catch.
            // transId is a fresh GUID for this confirmation and is later used as the charge
            // transaction id and stored with the bet.
            CommonObj.lotoModel.confirmTiketResponse res = new CommonObj.lotoModel.confirmTiketResponse();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            res.transId = CommonFunction.getGuiId();
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string func = "";
            string requestId = string.Empty;
            string language = string.Empty;
            string reqid = string.Empty;
            string paymentCode = string.Empty;
            string token = string.Empty;
            string channel = string.Empty;
            try
            {
                dynamic jsonData = JObject.Parse(sendData.ToString());

                requestId = Convert.ToString(jsonData["requestId"]);
                reqid = Convert.ToString(jsonData["transIdByTicket"]);
                paymentCode = Convert.ToString(jsonData["paymentCode"]);
                token = Convert.ToString(jsonData["token"]);
                channel = Convert.ToString(jsonData["channel"]);
                language = Convert.ToString(jsonData["language"]);
                // func is overwritten with res.transId before it reaches the insert, so
                // paymentCode is not what gets stored.
                func = paymentCode;
                res.requestId = requestId;
                // For USSD the pending purchase is looked up under a prefixed key, e.g.
                // transIdByTicket "123" becomes "TRANS_123". Other channels use the id as sent.
                if (channel == "USSD") reqid = "TRANS_" + reqid;
                string REDIS_IP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string REDIS_PORT = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string REDIS_PASSWORD = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // The same "redis" cache entry is shared by the other actions of this controller.
                // An entry is dropped after 2 minutes without access or 12 months at most, and
                // SetSize(1024) counts against the cache's SizeLimit when one is configured.
                bool isOldCache = memoryCache.TryGetValue<redisConnection>("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(new DateTimeOffset(DateTime.Now.AddMonths(12)))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    redis = new redisConnection(REDIS_IP, REDIS_PORT, REDIS_PASSWORD);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached client may have lost its connection. One reconnect is tried; on failure
                // the request ends with "-2"/"System Update", and on success the entry is stored
                // again.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(new DateTimeOffset(DateTime.Now.AddMonths(12)))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                CommonObj.model.tokenObj tokenObj = null;

                // checkToken validates the token against the client IP, channel and Redis. Failure
                // returns code "35". tokenObj is filled by ref but not read further in this
                // action.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }

                // The pending purchase must still exist in the user-data database. An unknown,
                // expired or already-consumed id gets code "41" with a message looked up for
                // channel and language.
                if (!redis.existsByKey(Convert.ToInt16(redis.DB_INDEX_DATA_USER), reqid))
                {
                    logger.Info("Request buy ticket not exits");
                    res.responseCode = "41";
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }
                CommonObj.lotoModel.buyTicketObj buyTicketObj = JsonConvert.DeserializeObject<CommonObj.lotoModel.buyTicketObj>(redis.getByKey(redis.DB_INDEX_DATA_USER, reqid));
                // The pending entry is deleted right after reading, before charging. A later
                // confirm with the same id therefore finds nothing and gets "41", even if the
                // charge or insert below fails.
                redis.delByKey(redis.DB_INDEX_DATA_USER, reqid);
                // "0" means charged. Any other value is passed back as the response code.
                string chargeStatus = "-2";
                if (channel == "USSD")
                {
                    chargeStatus = "0";
                }
                else
                {
                    string MPS_IP = Common.GetValuesAppSetting("webConfig", "MPS_IP");
                    string MPS_PORT = Common.GetValuesAppSetting("webConfig", "MPS_PORT");
                    string isTest = Common.GetValuesAppSetting("webConfig", "isTest");
                    // With isTest "1" no charge is made. Otherwise chargeMPS_THAILAN charges
                    // totalMoneyPayment to the stored msisdn under res.transId and returns its
                    // status string.
                    if (isTest == "1") chargeStatus = "0";
                    else
                        chargeStatus = CommonFunction.chargeMPS_THAILAN(redis, res.transId, buyTicketObj.msisdn, buyTicketObj.buyTicketResponse.totalMoneyPayment, MPS_IP, MPS_PORT, logger);
                }
                func = res.transId;
                
                // A failed charge ends the request with the charge status itself as responseCode,
                // and no bet is written.
                if (chargeStatus != "0")
                {
                    logger.Info("Charge false so exit");
                    res.responseCode = chargeStatus;
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }
                bool isSuccess = false;
                try
                {
                    string tientung = "";
                    // Builds one string of "termId#money#code" entries joined by "*". For example,
                    // term 55 with tickets (10, "123456") and (20, "654321") gives
                    // "55#10#123456*55#20#654321".
                    for (int i = 0; i < buyTicketObj.ticket.Length; i++)
                    {
                        if (i == 0)
                            tientung = buyTicketObj.buyTicketResponse.termObj.id + "#" + buyTicketObj.ticket[i].money + "#" + buyTicketObj.ticket[i].code;
                        else
                            tientung = tientung + "*" + buyTicketObj.buyTicketResponse.termObj.id + "#" + buyTicketObj.ticket[i].money + "#" + buyTicketObj.ticket[i].code;
                    }
                    // Both timestamps are the current local time in dd/MM/yyyy HH:mm:ss. The
                    // stored request/transaction ids of the original buy request and of this
                    // confirmation are passed side by side.
                    System.Data.DataSet insert_ = ResfullApi.Models.bet.lotoDataAccess.lotoInsertBet(
                            buyTicketObj.msisdn,
                            buyTicketObj.buyTicketResponse.promotionId,
                            tientung,
                            buyTicketObj.buyTicketResponse.totalMoneyPayment,
                            buyTicketObj.requestId,
                            buyTicketObj.buyTicketResponse.transId,
                            res.requestId,
                            res.transId,
                            func,
                            "Success",
                            DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                            DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                            "0",
                            buyTicketObj.gameId,
                            buyTicketObj.channel,
                            buyTicketObj.language);
                        // Success requires the first result table to have a row. Its bill_code
                        // becomes orderId and its tran_code becomes listTiketId.
                        if (insert_ != null && insert_.Tables[0].Rows.Count > 0)
                        {
                            res.orderId = insert_.Tables[0].Rows[0]["bill_code"].ToString();
                            res.listTiketId = insert_.Tables[0].Rows[0]["tran_code"].ToString();
                            res.responseCode = "0";
                            res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                            logger.Info("confirmTicket response : " + res.ToString());
                            for (int i = 0; i < buyTicketObj.ticket.Length; i++)
                            {
                                string code = buyTicketObj.ticket[i].code;
                                // Each code is recorded in the unique-buy database under
                                // "code_termId" for 360 hours (15 days) and removed from the
                                // unique-free database.
                                TimeSpan totalExpires = new TimeSpan(360, 0, 0);
                                redis.setByKey(redis.DB_INDEX_DATA_TICKET_UNIQUE_BUY, code + "_" + buyTicketObj.buyTicketResponse.termObj.id, code, totalExpires);
                                redis.delByKey(redis.DB_INDEX_DATA_TICKET_UNIQUE_FREE, code);
                            }
                            return Ok(res);
                        }
                }
                catch (Exception ex)
                {
                        logger.Info("Insert bet into Database errr " + ex.Message, ex);
                        isSuccess = false;
                    }
                // Reached when the insert returned no rows or threw after the charge already
                // succeeded. The msisdn, transId and amount are logged and "-2" is returned.
                if (!isSuccess)
                {
                        logger.Info("Insert bet into Database err so write log for revert: msisdn " + buyTicketObj.msisdn + ", transId " + res.transId + ", money " + buyTicketObj.buyTicketResponse.totalMoneyPayment);
                        res.responseCode = "-2";
                        res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                }
                    
            }
            catch(Exception errr)
            {
                // Any unexpected exception leaves res at its "-1" defaults, which are returned
                // below.
                logger.Info("getCurentTerm exception: "+errr.ToString());
            }
            logger.Info("confirmTicket response : " + res.ToString());
            return Ok(res);
        }
        #endregion

    }
}
