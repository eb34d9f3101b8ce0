/*
 * Returns a set of free ticket numbers for the current term of a game. Like the other actions, it
 * reuses the shared "redis" client from memoryCache, reconnecting once if needed, and rejects an
 * invalid token with "35". It then reads the current term from Redis by gameId. Requests arriving
 * more than five minutes after the term's endDate, or for a term whose status is not "1", get code
 * "2". Otherwise it asks FunctionThaiLan.getListTicketFree for total numbers and returns them with
 * the term.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using log4net;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using CommonObj;
using CommonObj.model;
using CommonObj.common;
using CommonObj.lotoModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using ApiProcessToken.Models.common;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult getRandomListTicket([FromBody] object sendData)
        {
            getListTicketResponse response = new getListTicketResponse();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI getRandomListTicket: " + common.CommonFunction.maskSecrets(sendData.ToString()));

            String index = "";
            string requestid = string.Empty;
            string language = string.Empty;
            string total = string.Empty;
            string token = string.Empty;
            string channel = string.Empty;
            string gameId = string.Empty;
            try
            {                
                JObject contactObj = JObject.Parse(sendData.ToString());
                requestid = Convert.ToString(contactObj["requestId"]);
                language = Convert.ToString(contactObj["language"]);
                total = Convert.ToString(contactObj["total"]);
                token = Convert.ToString(contactObj["token"]);
                channel = Convert.ToString(contactObj["channel"]);
                gameId = Convert.ToString(contactObj["gameId"]);
                response.requestId = requestid;
                //validate data request
                if (string.IsNullOrEmpty(requestid)) requestid = "";
                // Defaults for omitted fields: language "0" and total "10" tickets.
                if (string.IsNullOrEmpty(language)) language = "0";
                if (string.IsNullOrEmpty(token)) token = "";
                if (string.IsNullOrEmpty(total)) total = "10";
                //create cache
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                //get from cache
                memoryCache.TryGetValue("redis", out redisConnection redisConn);
                // hoac tao moi nho
                if (redisConn == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                      .SetPriority(CacheItemPriority.High)
                                      .SetSize(1024);
                    redisConn = new redisConnection(redisIp, redisPort, redisPass);
                    redisConn.connet();
                    memoryCache.Set("redis", redisConn, cacheEntryOptions);
                }

                //Create connect to redies
                if (!redisConn.isConnet())
                {
                    if (!redisConn.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                      .SetPriority(CacheItemPriority.High)
                                      .SetSize(1024);

                    memoryCache.Set("redis", redisConn, cacheEntryOptions);
                }
                //check token valid
                tokenObj tokenObj = null;
                if (!CommonFunction.checkToken(clientIp, token, channel, redisConn, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35"; //invalid token
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redisConn, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                /// khi nay da dam bao ket non voi redis

                //get current period
                termObj currentTerm = CommonFunction.getTermObjObjFromRedis(redisConn, gameId);
                //check timsestamp
                DateTime _endDate = new DateTime();
                // If endDate cannot be read or parsed, the exception is swallowed and _endDate
                // stays DateTime.MinValue. Five minutes later is still in the past, so the request
                // gets code "2".
                try
                {
                    _endDate = DateTime.ParseExact(currentTerm.endDate, "dd/MM/yyyy HH:mm:ss", null);
                }
                catch
                {

                }
                logger.Info("_endDate chua add 5 phut: " + _endDate.ToString());
                // Five minutes of grace past endDate, compared with local time. For example, a
                // term ending 20:00:00 still accepts a request at exactly 20:05:00, because the
                // test is strictly greater than.
                TimeSpan t = new TimeSpan(0, 5, 0);
                _endDate = _endDate + t;
                logger.Info("_endDate da add 5 phut: " + _endDate.ToString());
                DateTime dNow = DateTime.Now;
                logger.Info("dNow : " + dNow.ToString());
                //term had end;
                if (dNow > _endDate)
                {
                    logger.Info("He thong bi loi, het thoi gian choi cua ky nay roi nhe");
                    response.responseCode = "2";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redisConn, channel, response.responseCode, language);
                    logger.Info("buyTicket response : " + response.ToString());
                    return Ok(response);
                }
                logger.Info("Check thoi gian da OK, xin moi tiep tuc");
                //status # 1
                if (currentTerm.status != "1")
                {
                    //Thoi gian chua mo
                    logger.Info("He thong bi loi, het thoi gian choi cua ky nay roi nhe");
                    response.responseCode = "2";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redisConn, channel, response.responseCode, language);
                    logger.Info("buyTicket response : " + response.ToString());
                    return Ok(response);
                }

                // Convert.ToInt16 throws for a non-numeric total or one outside -32768..32767.
                // That exception is caught below and the caller gets "-1".
                List<string> ticketList = FunctionThaiLan.getListTicketFree(redisConn, Convert.ToInt16(total), currentTerm.id);
                response.requestId = requestid;
                response.termObj = currentTerm;
                response.responseCode = "0";
                response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redisConn, channel, response.responseCode, language);
                response.ticket = ticketList.ToArray();
                logger.Info("getListTicketFree response : " + response.ToString());
                return Ok(response);
            }
            catch (Exception ex)
            {
                // Any exception leaves response at its "-1" defaults.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }

            logger.Info("confirmTicket response : " + response.ToString());
            return Ok(response);
        }
    }
}
