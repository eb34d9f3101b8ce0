/*
 * Returns e-voucher totals for a date range and status, one row per money value with its count.
 * The endpoint reads token, channel, fromDate, toDate and status from the JSON body, and empty
 * filters become "-1". It reuses or rebuilds the Redis connection held in the memory cache under
 * "redis" and checks the token against it. THAILAN_CMS_TOTAL_EVOUCHER is then called and its first
 * table is mapped into totalEvoucherObj entries. Results and failures both return through Ok, with
 * responseCode "0", "-2", "35" or the initial "-1".
 */
using System;
using CommonObj;
using System.Linq;
using ResfullApi.Models;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using CommonObj.model;
using CommonObj.common;
using System.Data;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Primitives;
using System.Data.Common;
using Newtonsoft.Json.Linq;


namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {



        [HttpPost]
        public IActionResult cmsTotalEvoucher([FromBody] Object sendData)
        {
            // The response starts as "-1"/"Err unknow", and that is the answer when an exception
            // is caught before the query finishes.
            CommonObj.lotoModel.totalEvoucherList response = new CommonObj.lotoModel.totalEvoucherList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI cmsTotalEvoucher: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string token = string.Empty;
            string fromdate = string.Empty;
            string todate = string.Empty;
            string terms = string.Empty;
            string status = string.Empty;
            string channel = string.Empty;
            string scheduleTime = string.Empty;
            string merchantCode = string.Empty;
            string countryCode = string.Empty;
            try
            {
                // Invalid JSON throws during this parse and the request ends in the catch block
                // with the default code.
                JObject json = JObject.Parse(sendData.ToString());
                token = Convert.ToString(json["token"]);
                channel = Convert.ToString(json["channel"]);
                fromdate = Convert.ToString(json["fromDate"]);
                todate = Convert.ToString(json["toDate"]);
                status = Convert.ToString(json["status"]);

                // Empty or missing filters become "-1" so the data-access call never receives an
                // empty string; token is not defaulted.
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(fromdate)) fromdate = "-1";
                if (string.IsNullOrEmpty(todate)) todate = "-1";
                if (string.IsNullOrEmpty(status)) status = "-1";
                string redisip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisport = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redispass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                common.redisConnection redis;
                // The cached connection is shared with the other endpoints of this class through
                // the "redis" key; a miss leaves redis null.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    
                    // An entry nobody reads for two minutes expires through the sliding window,
                    // long before the twelve-month absolute limit; Size applies if the cache has a
                    // size limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);
                    redis = new common.redisConnection(redisip, redisport, redispass);
                    // This connect result is not checked, because the isConnet test right after
                    // handles a failed first attempt.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // One reconnect is tried; failure returns "-2" with "System Update", and success
                // re-caches the instance with renewed expiry.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";

                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetSize(1024);
                    
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // The token is validated with the client IP and channel over the Redis connection
                // before any database work.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // The text for code "35" comes from Redis, keyed by channel and code.
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, "0");
                    logger.Info("cmsTotalEvoucher response : " + response.ToString());
                    return Ok(response);
                }
                DataSet totalEvoucherObj = ResfullApi.Models.bet.lotoDataAccess.THAILAN_CMS_TOTAL_EVOUCHER(fromdate, todate, status);
                // "0" is set before rows are read, so a null or empty DataSet returns success with
                // list unassigned.
                response.responseCode = "0";
                response.responseMessage = "Success";
                logger.Info("Call database THAILAN_CMS_TOTAL_EVOUCHER success:");
                if (totalEvoucherObj != null && totalEvoucherObj.Tables[0].Rows.Count > 0)
                {

                    response.list = new CommonObj.lotoModel.totalEvoucherObj[totalEvoucherObj.Tables[0].Rows.Count];
                    for (int i = 0; i < totalEvoucherObj.Tables[0].Rows.Count; i++)
                    {

                        CommonObj.lotoModel.totalEvoucherObj lotoMatchObj = new CommonObj.lotoModel.totalEvoucherObj();
                        lotoMatchObj.stt = totalEvoucherObj.Tables[0].Rows[i]["stt"].ToString();
                        lotoMatchObj.money = totalEvoucherObj.Tables[0].Rows[i]["money"].ToString();
                        
                        // The sl column is the count that fills total; money and stt are copied as
                        // text, and NULLs become "".
                        lotoMatchObj.total = totalEvoucherObj.Tables[0].Rows[i]["sl"].ToString();
 
                        response.list[i] = lotoMatchObj;

                    }

                }
                return Ok(response);

            }
            catch (Exception ex)
            {

                // The caught exception is only logged; execution continues to the return below.
                logger.Info("getCurentTerm exception: " + ex.ToString());

            }

            logger.Info("confirmTicket response : " + response.ToString());
            return Ok(response);
        }



    }
}
