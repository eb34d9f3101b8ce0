/*
 * Returns a filtered, paged list of campaigns. Filters from the JSON body (id, users, name, code,
 * date range, status, isDefault, isMyservice) and the paging fields are given defaults when
 * missing, and the token is checked through the Redis connection cached under redis.
 * getListCommon.getListCam then builds the list and also reports the final page size, page number
 * and total page count. Unlike the insert and update actions, the success code 0 is set here in
 * the controller rather than read from a database row. Every outcome returns HTTP 200, with -2 for
 * Redis or exception failures and 35 for a rejected token.
 */
using ApiProcess.Models;
using log4net;
using ResfullApi.Models;
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj.common;
using CommonObj.model;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {

        [HttpPost]
        public IActionResult camGetList([FromBody] dynamic sendData)
        {
            logger.Info("New request income camGetList :" + maskRequestToken(sendData));
            // campaignObjList carries the paging fields and the list in addition to responseCode
            // and responseMessage.
            ApiProcess.Models.balance.campaignObjList resObj = new ApiProcess.Models.balance.campaignObjList();
            resObj.responseCode = "-1";
            resObj.responseMessage = "Err unknow";

            try
            {
                // Malformed JSON throws here and is reported as -2 by the catch.
                JObject objSend = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(objSend["users"]);
                string id = Convert.ToString(objSend["id"]);
                string isDefault = Convert.ToString(objSend["isDefault"]);
                string isMyservice = Convert.ToString(objSend["isMyservice"]);
                string status = Convert.ToString(objSend["status"]);
                string name = Convert.ToString(objSend["name"]);
                string code = Convert.ToString(objSend["code"]);
                string fromDate = Convert.ToString(objSend["fromDate"]);
                string toDate = Convert.ToString(objSend["toDate"]);
                // The sort direction arrives under the JSON key order and is held as colSort.
                string colSort = Convert.ToString(objSend["order"]);
                string rowsOnPage = Convert.ToString(objSend["rowsOnPage"]);
                string seqPage = Convert.ToString(objSend["seqPage"]);

                if (string.IsNullOrEmpty(name)) name = "-1";
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                // Without paging input, the request sorts asc and asks for page 1 with a page size
                // of 1000000000000. That size stays a string here and is never parsed in this
                // method.
                if (string.IsNullOrEmpty(colSort)) colSort = "asc";
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                // The remaining filters fall back to -1 when omitted, so getListCam receives a
                // non-empty string for each of them.
                if (string.IsNullOrEmpty(isDefault)) isDefault = "-1";
                if (string.IsNullOrEmpty(isMyservice)) isMyservice = "-1";
                if (string.IsNullOrEmpty(status)) status = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(id)) id = "-1";

                string token = Convert.ToString(objSend["token"]);
                string channel = Convert.ToString(objSend["channel"]);
                string language =  Convert.ToString(objSend["language"]);

                if (string.IsNullOrEmpty(language)) language = "-1";

                var redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // A null RemoteIpAddress throws here and ends as -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // This test treats a cached null the same as a missing key, so both lead to a new
                // connection.
                if (!memoryCache.TryGetValue("redis", out redis) || redis == null)
                {
                    // Key not in cache, so get data.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The outcome of this connet is not checked here; the isConnet test below
                    // retries once.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A cached connection may have dropped, so it is re-tested on every request and
                // reconnected once before the request is refused with -2.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resObj.responseCode = "-2";
                        resObj.responseMessage = "System Update"  ;

                        logger.Info("confirmTicket response : " + resObj.ToString());

                        return Ok(resObj);
                    }
                    // After a successful reconnect the entry is stored again, which restarts its
                    // expiration timers.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                tokenObj tokenObj = null;
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis,logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resObj.responseCode = "35";
                    // The text for code 35 is fetched from Redis by channel, code and language.
                    resObj.responseMessage =  CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis,channel, resObj.responseCode,language);

                    logger.Info("confirmTicket response : " + resObj.ToString());
                    return Ok(resObj);
                }


                // rowsOnPage and seqPage are passed both as inputs and as out arguments. Their
                // request values are read at the call, and afterwards the variables hold what
                // getListCam reports; totalPage is declared inline as an out variable.
                List<ApiProcess.Models.balance.campaignObj> list = ApiProcessToken.Models.banlance.getListCommon.getListCam(id,
                                                                        users,
                                                                        name,
                                                                        code,
                                                                        fromDate,
                                                                        toDate,
                                                                        colSort,
                                                                        rowsOnPage,
                                                                        seqPage,
                                                                        status,
                                                                        out  rowsOnPage,
                                                                        out seqPage,
                                                                        out  string totalPage,
                                                                        isDefault,
                                                                        isMyservice);

                logger.Info("Call database balGetList success:");
                // Reaching this line only means getListCam returned without throwing, so the
                // response reports 0 Success whatever the list holds.
                resObj.responseCode = "0";
                resObj.responseMessage = "Success";
                resObj.rowsOnPage = rowsOnPage;
                resObj.seqPage = seqPage;
                resObj.totalPage = totalPage;

                resObj.list = list ;
            }
            catch (Exception e)
            {
                // A failure here leaves rowsOnPage, seqPage, totalPage and list unset on resObj,
                // so only the code and message change.
                logger.Info("exception: " + e.ToString());
                resObj.responseCode = "-2";
              
                resObj.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + resObj.ToString()); 
            return Ok(resObj);

        }
    }
}
