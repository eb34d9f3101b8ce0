/*
 * Returns a paged list of the services attached to campaigns, gated by the caller's token. The
 * body is parsed once into a JObject, and filters and paging fields get defaults when blank. A
 * Redis connection is fetched from the memory cache under key "redis" or created and cached, with
 * one reconnect attempt if it has dropped. The token check runs against that connection, and only
 * when it passes is getListServiceOfCam called; its out parameters fill the paging fields of the
 * response next to the list. Every result goes back with HTTP 200 and is told apart by
 * responseCode.
 */
using CommonObj;
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using ApiProcess.Models;
using ApiProcess.Models.balance;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ApiProcessToken.Models.banlance;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult camAddGetList([FromBody]dynamic sendData)
        {
            // The regex rewrites each "token":"..." pair in the raw body text to "token":"***",
            // hiding the token without parsing. Whitespace around the colon is allowed.
            logger.Info("New request income balanceGetList :" + Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));
            // Begins as -1 with "Err unknow", and the later paths replace it with -2, 35 or 0.
            campaignAddObjList returnData = new campaignAddObjList();
            returnData.responseCode = "-1";
            returnData.responseMessage = "Err unknow";
           
            try
            {
                JObject result = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(result["users"]);
                string id = Convert.ToString(result["id"]);
                string campaignId = Convert.ToString(result["campaignId"]);
                string fromDate = Convert.ToString(result["fromDate"]);
                string toDate = Convert.ToString(result["toDate"]);
                string order = Convert.ToString(result["order"]);
                string rowsOnPage = Convert.ToString(result["rowsOnPage"]);
                string seqPage = Convert.ToString(result["seqPage"]);
                // Blank filters become "-1". Order falls back to asc, page size to a very large
                // number and page to 1, so an unpaged request asks for page 1 at that size.
                if (string.IsNullOrEmpty(campaignId))
                    campaignId = "-1";
                if (string.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (string.IsNullOrEmpty(toDate))
                    toDate = "-1";
                logger.Info("order truc" +order);
                if (string.IsNullOrEmpty(order))
                    order = "asc";
                logger.Info("order sau" +order);
                if (string.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage))
                    seqPage = "1";

                string _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                if (string.IsNullOrEmpty(id))
                    id = "-1";
                string token = Convert.ToString(result["token"]);

                string channel = Convert.ToString(result["channel"]);

                string language = Convert.ToString(result["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "-1";
                string RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
            
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                
                redisConnection redis;
                // On a miss, TryGetValue sets redis to null, which triggers the creation below.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry is dropped after two minutes without reads and after twelve months
                    // regardless. Its size of 1024 counts against the cache's size limit if one is
                    // set.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024)
                        //Keep in cache for this time, reset time if accessed.
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2));
                    // The connection is cached even if this first connect fails, because the
                    // isConnet test that follows retries it.
                    redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }
                // One reconnect attempt is made. If it fails, the request ends with -2 before the
                // token is checked; if it succeeds, the handle is stored again to restart its
                // sliding expiry.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        returnData.responseCode = "-2";
                        returnData.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + returnData.ToString());
                        return Ok(returnData);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetPriority(CacheItemPriority.High)
                      .SetSize(1024)
                      //Keep in cache for this time, reset time if accessed.
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2));
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                tokenObj tokenObj = null;
                // The token is validated with the client IP and channel through Redis and may fill
                // tokenObj. A rejection returns 35 with its text read from Redis for the channel
                // and language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    returnData.responseCode = "35";
                    returnData.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, returnData.responseCode, language);
                    logger.Info("confirmTicket response : " + returnData.ToString());
                    return Ok(returnData);
                }
                
                string totalRow, seqPageR, totalPage;


                List<campaignAddObj> listData;
                
                // The lookup fills totalRow, seqPageR and totalPage through out parameters. Note
                // that totalRow is the value placed in the response's rowsOnPage.
                listData = getListCommon.getListServiceOfCam(id, users, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language, out totalRow, out seqPageR, out totalPage);
                logger.Info("Call database balGetList success:");
                // Code 0 is reached only when the lookup has returned without throwing.
                returnData.responseCode = "0";
                returnData.responseMessage = "Success";
                returnData.rowsOnPage = totalRow;
                returnData.seqPage = seqPageR;
                returnData.totalPage = totalPage;
                returnData.list = listData;
            }
            catch (Exception ex)
            {
                // Any exception, including an unparsable body, is logged and ends with -2.
                logger.Info("exception: " + ex.ToString());
                returnData.responseCode = "-2";
                returnData.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + returnData.ToString());
            return Ok(returnData);
        }
      
    }
}
