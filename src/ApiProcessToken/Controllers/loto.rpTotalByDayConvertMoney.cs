/*
 * Returns per-date rows of counts and amounts split into success, revert and pending, for a date
 * range and payment channel, with no subscriber filter. The request is logged with its token
 * masked, and fields default to "-1" (language to "1"). A Redis connection from the shared memory
 * cache is reused or reopened so the token can be checked before
 * lotoDataAccess.reTotalByDayConvertMoney runs. Each row becomes an rpTotalByDayConvetMoneyObj,
 * and all replies are HTTP 200 with responseCode "0", "35" or "-2".
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using log4net;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.model;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using Newtonsoft.Json;
using System.Data;
using System.Text.RegularExpressions;
using ResfullApi.Models.bet;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult rpTotalByDayConvertMoney([FromBody] dynamic sendData)
        {
            CommonObj.lotoModel.rpTotalByDayConvetMoneyListObj response = new CommonObj.lotoModel.rpTotalByDayConvetMoneyListObj();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            // The regex swaps a quoted token value for ***, so "token":"abc" is logged as
            // "token":"***", while other fields are logged as sent.
            logger.Info("Request from UI getCurentTerm: " + Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));
            try
            {
                JObject request2 = JObject.Parse(sendData.ToString());
                // A missing key reads as "" through Convert.ToString and is defaulted below. Only
                // fromDate, toDate and channelPayment reach the query; token, channel and language
                // serve the token check and message lookup.
                String token = Convert.ToString(request2["token"]);
                String language = Convert.ToString(request2["language"]);
                String channel = Convert.ToString(request2["channel"]);
                String fromDate = Convert.ToString(request2["fromDate"]);
                String toDate = Convert.ToString(request2["toDate"]);
                String channelPayment = Convert.ToString(request2["channelPayment"]);
                if (String.IsNullOrEmpty(language)) language = "1";
                if (String.IsNullOrEmpty(channel)) channel = "-1";
                if (String.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (String.IsNullOrEmpty(toDate)) toDate = "-1";
                if (String.IsNullOrEmpty(channel)) channel = "-1";
                if (String.IsNullOrEmpty(channelPayment)) channelPayment = "-1";
                var redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");


                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // The connection under "redis" is shared across the controller's report endpoints.
                // If absent, it is built and connected once, and a failed connet is left to the
                // isConnet test below.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry expires after two minutes without use, or after twelve months at
                    // most. Size 1024 counts against a configured SizeLimit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // A failed reconnect ends the request with "-2" "System Update". A successful
                    // one re-stores the object so its expiry restarts.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                tokenObj tokenObj = null;
                // checkToken validates the token against Redis for this client IP and channel. A
                // false result answers "35" with message text fetched for channel, code and
                // language, and only the else branch queries the database.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                else
                {

                    DataSet lstResult = lotoDataAccess.reTotalByDayConvertMoney(fromDate, toDate, channelPayment);
                    // "0" is set before rows are inspected, so an empty result leaves the else
                    // block and reaches the final return as success with no list.
                    response.responseCode = "0";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    // Tables[0] throws if the DataSet has no tables, and a missing column name
                    // below throws as well; both go to the catch as "-2". DBNull cells become "".
                    if (lstResult != null && lstResult.Tables[0].Rows.Count > 0)
                    {
                        response.list = new CommonObj.lotoModel.rpTotalByDayConvetMoneyObj[lstResult.Tables[0].Rows.Count];
                        for (int i = 0; i < lstResult.Tables[0].Rows.Count; i++)
                        {
                            CommonObj.lotoModel.rpTotalByDayConvetMoneyObj obj = new CommonObj.lotoModel.rpTotalByDayConvetMoneyObj();
                            obj.date = lstResult.Tables[0].Rows[i]["ngay"].ToString();
                            obj.total = lstResult.Tables[0].Rows[i]["total"].ToString();
                            obj.money = lstResult.Tables[0].Rows[i]["money"].ToString();
                            // The column is read as "totalSucces", so the query result must use
                            // that exact name or the lookup throws.
                            obj.totalSuccess = lstResult.Tables[0].Rows[i]["totalSucces"].ToString();
                            obj.moneySuccess = lstResult.Tables[0].Rows[i]["moneySuccess"].ToString();
                            obj.totalRevert = lstResult.Tables[0].Rows[i]["totalRevert"].ToString();
                            obj.moneyRevert = lstResult.Tables[0].Rows[i]["moneyRevert"].ToString();
                            obj.totalPending = lstResult.Tables[0].Rows[i]["totalPending"].ToString();
                            obj.moneyPending = lstResult.Tables[0].Rows[i]["moneyPending"].ToString();
                            response.list[i] = obj;
                        }
                        return Ok(response);
                    }
                }


            }
            catch (Exception e)
            {
                // Every exception in the try ends here as "-2" "System upgrade"; details stay in
                // the log.
                logger.Info("sendOtp exception: " + e.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("sendOtp response : " + response.ToString());
            return Ok(response);
        } 

        
    }
}
