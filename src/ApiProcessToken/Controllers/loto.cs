/*
 * Validates a lottery ticket purchase and prices it, and does not confirm it. The JSON body is
 * parsed first. The method then gets a shared Redis connection from the in-memory cache,
 * reconnecting if needed, since every later check reads Redis. The checks run in this order: token
 * and subscriber, blacklist, postpaid status for non-WALLET channels, the term's end time plus a
 * ten-minute grace, the tickets, and an optional promotion code. Every rejection returns HTTP 200
 * with a code and a message looked up per channel and language. On success the request, with its
 * response, is stored in Redis under a new transaction id for a configured number of seconds.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using CommonObj.common;
using System.Net.Sockets;
using CommonObj;
using CommonObj.model;
using ResfullApi.Models.bet;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;
using Microsoft.Extensions.Caching.Memory;
using System.Data;
using System.Security.Cryptography;
using System.Dynamic;
using Oracle.ManagedDataAccess.Types;
using ResfullApi.Models;

namespace ApiProcessToken.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class loto : ControllerBase
    {

        /// <summary>
        /// The injected cache keeps one Redis connection alive across requests, so a connection is
        /// not opened per call.
        /// </summary>
        public loto(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }

        [HttpPost]
        public IActionResult buyTicket([FromBody] Object sendData)
        {
            // This default is what the client sees if a step throws before any other code is
            // assigned.
            var response = new CommonObj.lotoModel.buyTicketResponse();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            try
            {
                CommonObj.lotoModel.buyTicketObj da = JsonConvert.DeserializeObject<CommonObj.lotoModel.buyTicketObj>(sendData.ToString());
                // Any language value other than "0" or "1", including null, falls back to "0",
                // which selects the message language in the Redis error lookups.
                if (da.language != "0" && da.language != "1") da.language = "0";
                //"0":tieng viet, "1":Tieng anh"
                logger.Info("New request income bet :" + common.CommonFunction.maskSecrets(da.ToString()));

                //Put redis to memory---------------start------------
                var redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The caller's IP is passed to checkToken together with the token and channel.
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // On a cache miss, TryGetValue leaves redis null and a new connection is built
                // below.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The absolute expiry is twelve months, but the two-minute sliding expiry
                    // drops the entry after two idle minutes, so the next request builds a fresh
                    // connection. The size counts against the cache's size limit if one is set.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                  .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                  .SetPriority(CacheItemPriority.High)
                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                  .SetSize(1024);

                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked here; the isConnet test
                    // below catches a failed connection.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A cached connection may have dropped, so one reconnect is tried. If it fails,
                // the message is a literal because Redis cannot be read for the error text.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("buyTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                  .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                  .SetPriority(CacheItemPriority.High)
                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                  .SetSize(1024);
                    // Setting the entry again stores the reconnected object and restarts its
                    // expiry.
                    memoryCache.Set("redis", redis, cacheEntryOptions); //dat lai vao bo nho

                }
                

                //Check second  Authen token
                tokenObj tokenObj = null;
                // checkToken may fill tokenObj through ref. When it passes but leaves tokenObj
                // null, the subscriber comparison below is skipped.
                if (!common.CommonFunction.checkToken(clientIp, da.token, da.channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                    logger.Info("buyTicket response : " + response.ToString());
                    return Ok(response);
                }

                if (tokenObj != null)
                {
                    // A valid token issued for a different msisdn is rejected with the same code
                    // 35 as a bad token.
                    if (tokenObj.msisdn != da.msisdn)
                    {
                        logger.Info("Authen token false");//giao dich thue bao khong khop voi token
                        response.responseCode = "35";
                        response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                        logger.Info("buyTicket response : " + response.ToString());
                        return Ok(response);
                    }
                }

                //check blacklist
                var blackListObj = common.CommonFunction.getBlackListFromRedis(redis, "2", "-1", da.msisdn);
                // Any non-null blacklist entry for the number rejects the purchase with code 26.
                if (blackListObj != null)
                {
                    logger.Info("Blacklist roi" + da.msisdn);
                    response.responseCode = "26";
                    response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                    logger.Info("buyTicket response : " + response.ToString());
                    return Ok(response);
                }
                logger.Info("So nay ko blacklist" + da.msisdn);


                //kiem tra tra sau
                if (da.channel != "WALLET")
                {
                    // Only non-WALLET purchases charge the subscriber's main account, so only they
                    // need the subscriber type from the charging gateway.
                    logger.Info("Channel !=WALLET tuc la mua ve qua tai khoan goc cua thue bao: " + da.msisdn);
                    var cusType = common.CommonFunction.chargeGWGetPackage(redis, CommonObj.common.CommonFunction.getGuiId(), da.msisdn, logger);
                    // The string "unknow" marks a failed type lookup, which is answered with -2
                    // instead of guessing the type.
                    if (cusType == "unknow")
                    {
                        logger.Info("View :" + da.msisdn + " loi nen exit with update system");
                        response.responseCode = "-2";
                        response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                        logger.Info("buyTicket response : " + response.ToString());
                        return Ok(response);
                    }


                    var traSauData = CommonObj.common.CommonFunction.getParamObjFromRedis(redis, "THUEBAO_TRASAU", "THUEBAO_TRASAU", "SYSTEM").values;//data like ",1,2,3,4,5,"
                    // Commas are wrapped around cusType so that whole entries match. With
                    // ",1,2,3,4,5,", type "3" finds ",3," and is rejected with 23, while type "33"
                    // finds nothing.
                    if (traSauData.IndexOf("," + cusType + ",") >= 0)//nếu lớn hơn 0 tức là ok tìm thấy: ý nghĩa check thue bao tra sau
                    {
                        logger.Info("Thue bao :" + da.msisdn + " la tra sau--> not play on ussd or web channel. Tra ma loi 23");
                        response.responseCode = "23";
                        response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                        logger.Info("buyTicket response : " + response.ToString());
                        return Ok(response);
                    }
                }


                // These defaults hold when no promotion code is sent: no discount, and promotionId
                // stays -1 in the response.
                int isPromotion = 0;
                int promotionStatus = 0;
                long addCash = 0;
                long pCash = 0;
                long promotionId = -1;
                long moneyPayment = 0;

                //Get term info.--------------------------------------
                var termObj = common.CommonFunction.getTermObjObjFromRedis(redis, da.gameId);

                //xử lý trường hợp phiên lỡ thì mua thêm 10 phút
                var _endDate= new DateTime();
                // If endDate does not parse, or termObj is null, the exception is swallowed and
                // _endDate keeps its default of year 1. After ten minutes are added it is still in
                // the past, so the request is rejected with -2.
                try
                {
                     _endDate = DateTime.ParseExact(termObj.endDate, "dd/MM/yyyy HH:mm:ss", null);
                }catch
                {

                }
               

                logger.Info("_endDate chua add 10 phut: "+ _endDate.ToString());
                var time = new TimeSpan(0, 10, 0);
                // Ten minutes of grace: a term ending at 18:00:00 is still sold until 18:10:00
                // server local time.
                _endDate = _endDate.Add(time);
                logger.Info("_endDate da add 10 phut: " + _endDate.ToString());

               
                var dNow = DateTime.Now;
                logger.Info("dNow : " + dNow.ToString());
                // The comparison is strict, so a request at exactly the grace limit is accepted.
                if (dNow > _endDate)
                {
                    logger.Info("He thong bi loi, het thoi gian choi cua ky nay roi nhe");
                    response.responseCode = "-2";
                    response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                    logger.Info("buyTicket response : " + response.ToString());
                    return Ok(response);
                }
                //date time ok
                logger.Info("Check thoi gian da OK, xin moi tiep tuc");

                // check từng ticket
                if (!common.CommonFunction.checkTicket(da, out addCash))
                {
                    // checkTicket validates every ticket and outputs addCash, the total ticket
                    // price; a failure is answered with code 3.
                    logger.Info("Check ticket false");
                    response.responseCode = "3";
                    response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                    logger.Info("buyTicket response : " + response.ToString());
                    return Ok(response);
                }
                if (!string.IsNullOrEmpty(da.promotionCode))
                {
                    // Only the first row is read. Status 2 means used and 0 means inactive; 1 is
                    // accepted. Any other status passes with no discount, because isPromotion
                    // stays 0.
                    DataSet ds = ResfullApi.Models.bet.lotoDataAccess.getPromotionByCode(da.promotionCode, da.msisdn);
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        // Convert.ToUInt32 throws on negative or non-numeric values, which ends in
                        // the outer catch with -1.
                        promotionId = Convert.ToUInt32(ds.Tables[0].Rows[0]["ID"].ToString());
                        pCash = Convert.ToUInt32(ds.Tables[0].Rows[0]["MONEY"].ToString());
                        promotionStatus = Convert.ToUInt16(ds.Tables[0].Rows[0]["STATUS"].ToString());
                        if (promotionStatus == 2)
                        {
                            logger.Info("Promotion code have use");
                            response.responseCode = "38";
                            response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                            logger.Info("buyTicket response : " + response.ToString());
                            return Ok(response);
                        }
                        else if (promotionStatus == 0)
                        {
                            logger.Info("Promotion is not active");
                            response.responseCode = "40";
                            response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                            logger.Info("buyTicket response : " + response.ToString());
                            return Ok(response);
                        }
                        else if (promotionStatus == 1)
                        {
                            logger.Info("Promotion code OK");
                            isPromotion = 1;
                        }
                    }
                    else
                    {
                        logger.Info("Promotion code invalid");
                        response.responseCode = "39";
                        response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                        logger.Info("buyTicket response : " + response.ToString());
                        return Ok(response);
                    }
                }

                // Promotion money counts only when the code was accepted. The payment is the total
                // minus the promotion, never below zero: addCash 50000 with pCash 20000 gives
                // 30000, and pCash 60000 gives 0.
                if (isPromotion != 1) pCash = 0;
                //neu la promotion thi tru tien vao tong cash nap nhieu/it chi xet tong cash thoi
                if (pCash >= addCash) moneyPayment = 0;
                else moneyPayment = addCash - pCash;

                // A success response carries the term, the amounts as strings, and a new transId
                // that also serves as the Redis key below.
                response.responseCode = "0";
                response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, da.channel, response.responseCode, da.language);
                response.termObj = termObj;
                response.requestId = da.requestId;
                response.transId = common.CommonFunction.getGuiId();
                response.isPromotion = isPromotion.ToString();
                response.totalMoney = addCash.ToString();
                response.totalMoneyPromotion = pCash.ToString();
                response.totalMoneyPayment = moneyPayment.ToString();
                response.promotionId = promotionId.ToString();
                // The response is attached to the request before serializing, so the stored user
                // data carries the computed amounts and the transId.
                da.buyTicketResponse = response; //Luong nay dc bo nho

                // The timeout is in seconds: "300" keeps the entry five minutes. Convert.ToInt16
                // throws on non-numeric values or values above 32767, which results in -1.
                var timeout = Convert.ToInt16(common.CommonFunction.getParamObjFromRedis(redis, "TICKET_CONFIRM_TIMEOUT", "TICKET_CONFIRM_TIMEOUT", "SYSTEM").values);
                var time1 = new TimeSpan(0, 0, timeout);
                //Kieu du lieu: key -> value -> time expire
                redis.setByKey(redis.DB_INDEX_DATA_USER, response.transId, da.ToString(), time1);//userdata

               
            }
            catch (Exception ex)
            {
                // Any exception, including a JSON parse failure, replaces the partly filled
                // response with a fresh -1 response, so no amounts or transId leak out.
                logger.Info("getCurentTerm exception: " + ex.ToString());
                response = new CommonObj.lotoModel.buyTicketResponse();
                response.responseCode = "-1";
                response.responseMessage = "Err unknow";
            }


            // The success path and the exception path both log and return here; earlier rejections
            // return directly.
            logger.Info("buyTicket response : " + response.ToString());
            return Ok(response);
        }
    }
}
