/*
 * Handles a POST that validates a lottery ticket purchase and stages it for later confirmation
 * instead of completing it. A request passes through a cached Redis connection, a token check, a
 * blacklist lookup, a betting-window check on the current term, ticket validation, a check for
 * already-sold tickets, and an optional promotion code from the database. If it passes, the server
 * sets the price, builds the response and writes the request with that response embedded to Redis
 * under a transaction id that expires after a configured timeout. Each failing check returns HTTP
 * 200 with its own response code, so callers must read responseCode, not the status code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using log4net.Config;
using log4net.Repository;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using ResfullApi.Models.bet;
using System.Security.Cryptography;
using CommonObj.common;

namespace ApiProcessToken.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class thailanloto : ControllerBase
    {
        /// <summary>
        /// Injected cache shared by all requests; its "redis" entry holds the single
        /// redisConnection this controller reuses.
        /// </summary>
        private IMemoryCache memoryCache;
        /// <summary>
        /// One static log4net logger for the class, named after the declaring type.
        /// </summary>
        static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public thailanloto(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }
        [HttpPost]
        public IActionResult buyTicket([FromBody] dynamic sendData)
        {
            // Starts as code "-1", so any exception caught below returns this unless a later step
            // has already overwritten the fields.
            CommonObj.lotoModel.buyTicketResponse re = new CommonObj.lotoModel.buyTicketResponse();
            re.responseCode = "-1";
            re.responseMessage = "Err unknow";
            try
            {
                // The dynamic body is turned back into a JSON string and deserialized into the
                // typed request; a malformed body throws and ends in the outer catch.
                CommonObj.lotoModel.buyTicketObj reqObj = JsonConvert.DeserializeObject<CommonObj.lotoModel.buyTicketObj>(Convert.ToString(sendData));
                // Any language other than "0" or "1", including null, becomes "0" before it is
                // used to look up error messages.
                if (reqObj.language != "0" && reqObj.language != "1") reqObj.language = "0";
                // The request text goes through maskSecrets before logging so token values are not
                // written raw.
                logger.Info("New request income bet :" + common.CommonFunction.maskSecrets(reqObj.ToString()));
                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The caller's IP is passed to checkToken below along with the token and channel.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // On a cache miss a new connection is built and connected once, then cached; a
                // failed connect here is caught by the isConnet check that follows.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // Sliding expiration drops the connection after 2 minutes without use, and the
                    // 12-month absolute limit caps it; the size of 1024 counts only if the cache
                    // has a SizeLimit.
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        // Make cache piority high
                        .SetPriority(CacheItemPriority.High)
                        // Cached will be  destroyed after 2 minutes.
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        // Set cache memory size
                        .SetSize(1024)
                        ;
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    // Save cache with Set method
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection may have dropped, so it is reconnected in place; if that
                // fails the request ends with "-2".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        re.responseCode = "-2";
                        re.responseMessage = "System Update";
                        logger.Info("buyTicket response : " + re.ToString());
                        return Ok(re);
                    }
                    // After a successful reconnect the same object is stored again to refresh its
                    // cache entry.
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        // Make cache piority high
                        .SetPriority(CacheItemPriority.High)
                        // Cached will be  destroyed after 2 minutes.
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        // Set cache memory size
                        .SetSize(1024)
                        ;
                    // Save cache with Set method
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                CommonObj.model.tokenObj tokenObj = null;
                // checkToken may fill tokenObj by ref; a false result ends with code "35".
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, reqObj.token, reqObj.channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    re.responseCode = "35";
                    re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                    logger.Info("buyTicket response : " + re.ToString());
                    return Ok(re);
                }
                else
                {
                    // When checkToken returns a token record, it must belong to the msisdn in the
                    // request, so a valid token cannot buy for another number.
                    if (tokenObj != null)
                    {
                        if (tokenObj.msisdn != reqObj.msisdn)
                        {
                            logger.Info("Authen token false");
                            re.responseCode = "35";
                            re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                            logger.Info("buyTicket response : " + re.ToString());
                            return Ok(re);
                        }
                    }
                    //kiem tra so dien thoai
                    CommonObj.model.blacklistObj bl = CommonObj.common.CommonFunction.getBlackListFromRedis(redis, "2", "-1", reqObj.msisdn);

                    // Any blacklist record for the number rejects the purchase with code "26".
                    if (bl != null)
                    {
                        logger.Info("Blacklist roi" + reqObj.msisdn);
                        re.responseCode = "26";
                        re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                        logger.Info("buyTicket response : " + re.ToString());
                        return Ok(re);
                    }
                    else
                    {
                        logger.Info("So nay ko blacklist" + reqObj.msisdn);
                    }

                    // These defaults are what the response carries when no promotion code is sent:
                    // isPromotion 0, discount 0 and promotionId -1.
                    uint isPromotion = 0;
                    int status = 0;//0: khong active, 1: dang su dung, 2: da su dung
                    long value = 0;
                    long discount = 0;
                    long promotionId = -1;
                    long moneyPayment = 0;

                    //kiem tra thoi gian dat cuoc
                    CommonObj.model.termObj termObj = CommonObj.common.CommonFunction.getTermObjObjFromRedis(redis, reqObj.gameId);
                    // If termObj.endDate does not parse, the empty catch leaves this at DateTime's
                    // default, so the window check below rejects the request; a null termObj
                    // throws and ends in the outer catch.
                    DateTime _endDate = new DateTime();
                    try
                    {
                        _endDate = DateTime.ParseExact(termObj.endDate, "dd/MM/yyyy HH:mm:ss", null);
                    }
                    catch
                    {

                    }
                    //cho phep mua them 5 phut
                    logger.Info("_endDate chua add 5 phut: " + _endDate.ToString());
                    // Purchases are accepted for 5 minutes past the term's end date; for example
                    // an end of 18:00:00 accepts requests up to 18:05:00.
                    TimeSpan ts = new TimeSpan(0, 5, 0);
                    _endDate = _endDate + ts;
                    logger.Info("_endDate da add 10 phut: " + _endDate.ToString());

                    DateTime dNow = DateTime.Now;
                    logger.Info("dNow : " + dNow.ToString());
                    // Rejects with "-2" when the grace period has passed or the term status is
                    // anything other than "1".
                    if (dNow > _endDate || termObj.status != "1")
                    {
                        logger.Info("He thong bi loi, het thoi gian choi cua ky nay roi nhe");
                        re.responseCode = "-2";
                        re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                        logger.Info("buyTicket response : " + re.ToString());
                        return Ok(re);
                    }
                    else
                    {
                        logger.Info("Check thoi gian da OK, xin moi tiep tuc");

                        // A USSD channel uses the fixed key TRANS_ plus msisdn, so any pending
                        // transaction for that number is deleted before a new one is staged.
                        if (reqObj.channel == "USSD")
                            redis.delByKey(redis.DB_INDEX_DATA_USER, "TRANS_" + reqObj.msisdn);

                        // checkTicket_THAILAN may write to value by ref, but value is replaced
                        // later by the fixed total computed from the ticket count.
                        if (!CommonObj.common.CommonFunction.checkTicket_THAILAN(reqObj, ref value))
                        {
                            logger.Info("Check ticket false");
                            re.responseCode = "3";
                            re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                            logger.Info("buyTicket response : " + re.ToString());
                            return Ok(re);
                        }

                        // Returns the tickets in this request that are already sold for the term;
                        // code "42" returns them comma-joined in responseMessage.
                        List<string> lst = ApiProcessToken.Models.common.FunctionThaiLan.getListTicketBuy(redis, reqObj, termObj.id);
                        if (lst.Count > 0)
                        {
                            logger.Info("Check ticket da co ve bi mua roi");
                            re.responseCode = "42";
                            re.responseMessage = String.Join(",", lst);
                            logger.Info("buyTicket response : " + re.ToString());
                            return Ok(re);
                        }

                        if (!String.IsNullOrEmpty(reqObj.promotionCode))
                        {
                            // The promotion row is looked up by code and msisdn; a missing or
                            // empty result gives code "39".
                            DataSet ds = lotoDataAccess.getPromotionByCode(reqObj.promotionCode, reqObj.msisdn);
                            if (ds != null && ds.Tables[0].Rows.Count > 0)
                            {
                                promotionId = Convert.ToUInt32(ds.Tables[0].Rows[0]["ID"].ToString());
                                discount = Convert.ToUInt32(ds.Tables[0].Rows[0]["MONEY"].ToString());
                                status = Convert.ToUInt16(ds.Tables[0].Rows[0]["STATUS"].ToString());
                                // STATUS 2 gives code "38" and STATUS 0 gives "40". Only STATUS 1
                                // sets isPromotion, while discount and promotionId keep the row's
                                // values for any STATUS.
                                if (status == 2)
                                {
                                    logger.Info("Promotion code have use");
                                    re.responseCode = "38";
                                    re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                                    logger.Info("buyTicket response : " + re.ToString());
                                    return Ok(re);
                                }
                                else if (status == 0)
                                {
                                    logger.Info("Promotion is not active");
                                    re.responseCode = "40";
                                    re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                                    logger.Info("buyTicket response : " + re.ToString());
                                    return Ok(re);
                                }
                                else if (status == 1)
                                {
                                    logger.Info("Promotion code OK");
                                    isPromotion = 1;
                                }

                            }
                            else
                            {
                                logger.Info("Promotion code invalid");
                                re.responseCode = "39";
                                re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                                logger.Info("buyTicket response : " + re.ToString());
                                return Ok(re);
                            }
                        }

                        int tmpTicketMoneyPerHalfAsa = 0;
                        int tmpTotalMoney = 0;
                        // The price is set here from the ticket count rather than taken from the
                        // client: 199 each for one to four tickets (199, 398, 597, 796) and 191
                        // each for five (955). Zero or more than five tickets gives code "3".
                        if (reqObj.ticket.Length == 1)
                        {
                            tmpTicketMoneyPerHalfAsa = 199;
                            tmpTotalMoney = 199;
                        }
                        else if (reqObj.ticket.Length == 2)
                        {
                            tmpTicketMoneyPerHalfAsa = 199;
                            tmpTotalMoney = 398;
                        }
                        else if (reqObj.ticket.Length == 3)
                        {
                            tmpTicketMoneyPerHalfAsa = 199;
                            tmpTotalMoney = 597;
                        }
                        else if (reqObj.ticket.Length == 4)
                        {
                            tmpTicketMoneyPerHalfAsa = 199;
                            tmpTotalMoney = 796;
                        }
                        else if (reqObj.ticket.Length == 5)
                        {
                            tmpTicketMoneyPerHalfAsa = 191;
                            tmpTotalMoney = 955;
                        }
                        else
                        {
                            logger.Info("Ticket ko qua 5 ve");
                            re.responseCode = "3";
                            re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                            logger.Info("buyTicket response : " + re.ToString());
                            return Ok(re);
                        }

                        // Each ticket's money is overwritten with the server unit price so the
                        // staged request carries the amount actually charged.
                        for (int i = 0; i < reqObj.ticket.Length; i++)
                        {
                            reqObj.ticket[i].money = tmpTicketMoneyPerHalfAsa.ToString();
                        }

                        //kiem tra so tien

                        value = tmpTotalMoney;

                        // The payment never goes below zero: 3 tickets (597) with a discount of
                        // 100 pays 497, and with a discount of 600 pays 0.
                        if (discount < value) moneyPayment = value - discount;
                        else moneyPayment = 0;

                        re.responseCode = "0";
                        re.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, reqObj.channel, re.responseCode, reqObj.language);
                        re.termObj = termObj;
                        re.requestId = reqObj.requestId;
                        // Non-USSD channels get a fresh GUID-based id, so they can have several
                        // pending transactions, while USSD has at most one per number.
                        if (reqObj.channel == "USSD")
                            re.transId = "TRANS_" + reqObj.msisdn;
                        else
                            re.transId = "TRANS_" + CommonObj.common.CommonFunction.getGuiId();
                        re.isPromotion = isPromotion.ToString();
                        re.totalMoney = value.ToString();
                        re.totalMoneyPromotion = discount.ToString();
                        re.totalMoneyPayment = moneyPayment.ToString();
                        re.promotionId = promotionId.ToString();
                        // The response is finished before it is attached, so the stored request
                        // carries the same totals and transId that the client receives.
                        reqObj.buyTicketResponse = re;
                        // TICKET_CONFIRM_TIMEOUT is read as seconds for the entry's expiry; a
                        // value outside the Int16 range throws and is caught below.
                        int waitConfirm = Convert.ToInt16(CommonObj.common.CommonFunction.getParamObjFromRedis(redis, "TICKET_CONFIRM_TIMEOUT", "TICKET_CONFIRM_TIMEOUT", "SYSTEM").values);
                        TimeSpan t = new TimeSpan(0, 0, waitConfirm);
                        // The staged request exists in Redis only until the timeout ends, so a
                        // confirmation step that reads it by transId must arrive within that
                        // window.
                        redis.setByKey(redis.DB_INDEX_DATA_USER, re.transId, reqObj.ToString(), t);
                    }
                }


            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method still returns Ok with whatever re holds at
                // that point.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }
            logger.Info("buyTicket response : " + re.ToString());
            return Ok(re);
        }
 
    }
}
