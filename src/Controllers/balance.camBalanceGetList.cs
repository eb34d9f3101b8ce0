/*
 * Returns a page of campaign balance records for an authenticated caller. The request JSON gives
 * filters (campaignId, date range), sort order and paging, and empty values are replaced with
 * defaults. A Redis connection taken from or added to the shared memory cache is used to validate
 * the token. getListCommon.getListBalanceOfCam then supplies both the list and the paging figures
 * that are copied into campaignBalObjList. The reply is "0"/"Success" when that call returns, "35"
 * on a token failure, and "-2" on a Redis failure or any exception.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models;
using CommonObj;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Microsoft.Extensions.Caching.Memory;
using ApiProcess.Models;
using Newtonsoft.Json.Linq;
using ApiProcessToken.Models.banlance;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult camBalanceGetList([FromBody] object sendData)
        {
            // The body is logged through maskRequestToken instead of being written as raw text.
            logger.Info("New request income camBalanceGetList :" + maskRequestToken(sendData));
  
            // responseObj keeps "-1"/"Err unknow" only until one of the paths below overwrites it.
            ApiProcess.Models.balance.campaignBalObjList responseObj = new ApiProcess.Models.balance.campaignBalObjList();
            responseObj.responseCode = "-1";
            responseObj.responseMessage = "Err unknow";
            try
            {
                JObject obj = JObject.Parse(sendData.ToString());
                // The "users" key feeds sendId and "id" feeds userId; both are passed separately
                // to getListBalanceOfCam.
                String sendId = Convert.ToString(obj["users"]);
                String userId = Convert.ToString(obj["id"]);
                String campaignId = Convert.ToString(obj["campaignId"]);
                String fromDate = Convert.ToString(obj["fromDate"]);
                String toDate = Convert.ToString(obj["toDate"]);
                String order = Convert.ToString(obj["order"]);
                String rowsOnPage = Convert.ToString(obj["rowsOnPage"]);
                String seqPage = Convert.ToString(obj["seqPage"]);

                // Defaults for the list query: "-1" for an absent campaign or date bound, "asc"
                // order, page "1", and the literal "1000000000000" as rowsOnPage when none is
                // given.
                if (String.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (String.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (String.IsNullOrEmpty(toDate)) toDate = "-1";
                if (String.IsNullOrEmpty(order)) order = "asc";
                if (String.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000000";
                if (String.IsNullOrEmpty(seqPage)) seqPage = "1";

                if (String.IsNullOrEmpty(sendId)) sendId = "-1";
                if (String.IsNullOrEmpty(userId)) userId = "-1";
                String token = Convert.ToString(obj["token"]);
                String channel = Convert.ToString(obj["channel"]);
                String language = Convert.ToString(obj["language"]);
                if (String.IsNullOrEmpty(language)) language = "-1";

                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();


                common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                // A connection is created only when the cache has none; the isConnet test below
                // covers it and a cached one alike.
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    {

                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // If the connection is down and one reconnect fails, the request stops with "-2"
                // "System Update".
                if (!redis.isConnet())
                {
                    // Call check connect again
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseObj.responseCode = "-2";
                        responseObj.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responseObj.ToString());
                        return Ok(responseObj);
                    }
                    // Recall add to cache
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    {

                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    // Re-adding the entry after a successful reconnect restarts its two-minute
                    // sliding window.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // Check token ok
                CommonObj.model.tokenObj tokenObj = null;
                // Paging and filters are not used unless the token passes; a failure returns "35"
                // with a Redis-looked-up message for the channel and language.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    responseObj.responseCode = "35";
                    responseObj.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, responseObj.responseCode, language);
                    logger.Info("confirmTicket response : " + responseObj.ToString());
                    return Ok(responseObj);
                }

                String total = "";
                String seq = "";
                String totalPage = "";
                // The out values come back in this order: the first is written to rowsOnPage, the
                // second to seqPage, the third to totalPage, so the reply shows what the data
                // layer reports, not the values the caller sent.
                List<ApiProcess.Models.balance.campaignBalObj> campaignList = ApiProcessToken.Models.banlance.getListCommon.getListBalanceOfCam(userId, sendId, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language, out total, out seq, out totalPage);
                logger.Info("Call database balGetList success:");
                // "0" is set whenever the call returns without throwing, including when the list
                // is empty.
                responseObj.responseCode = "0";
                responseObj.responseMessage = "Success";
                responseObj.rowsOnPage = total;
                responseObj.seqPage = seq;
                responseObj.totalPage = totalPage;
                responseObj.list = campaignList;
            }
            catch (Exception ex)
            {
                // Any exception, such as unparsable JSON or a data-layer error, yields "-2"
                // "System upgrade" with no list.
                logger.Info("exception: " + ex.ToString());
                responseObj.responseCode = "-2";
                responseObj.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + responseObj.ToString());
            return Ok(responseObj);
        }
    }
}
