/*
 * Serves one page of a ticket search result that is held in Redis per msisdn. After the shared
 * Redis connection and token checks, it also requires the token to belong to the requested msisdn.
 * It reads the stored searchTicketResult JSON and writes it back so its expiry restarts at
 * TOKEN_TIMEOUT_DEFAULT seconds. It then cuts the page numbered seqPage from listTicket using
 * searchInfo.rowOnPage. Error codes follow the other actions: "35" for token problems, "41" when
 * no stored search exists, and "-1" on an exception.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using CommonObj.model;
using CommonObj.lotoModel;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult search([FromBody] Object sendData)
        {
            searchTicketResult result = new searchTicketResult();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";

            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
           

            String token = String.Empty;
            String responseCode = String.Empty;
            String seqPage = String.Empty;
            String requestId = String.Empty;
            String channel = String.Empty;
            String msisdn = String.Empty;

            try
            {
                string jsonString = sendData.ToString();
                JObject receivedData = JObject.Parse(jsonString);
                requestId = Convert.ToString(receivedData["requestId"]);
                
                seqPage = Convert.ToString(receivedData["seqPage"]);
                token = Convert.ToString(receivedData["token"]);
                channel = Convert.ToString(receivedData["channel"]);
                msisdn = Convert.ToString(receivedData["msisdn"]);
                string language = Convert.ToString(receivedData["language"]);


                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisAuth = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();



                redisConnection redis;
                // Unlike the other actions, this one creates a new client only when the key is
                // absent. A present entry is used as is.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                   
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisAuth);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // One reconnect attempt; failure returns "-2"/"System Update", success re-stores
                // the client.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        result.responseCode = "-2";
                        result.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + result.ToString());
                        return Ok(result);
                    }
                   
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                  .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                  .SetPriority(CacheItemPriority.High)
                  .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                  .SetSize(1024);

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                tokenObj tokenObj = null;
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger ,ref tokenObj))
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }
                // check token and msisdn
                if (tokenObj != null)
                {
                    if (tokenObj.msisdn != msisdn)
                    {
                        logger.Info("Authen token false");
                        result.responseCode = "35";
                        result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                        logger.Info("buyTicket response : " + result.ToString());
                        return Ok(result);
                    }
                }


                

                // A search must already be stored for this msisdn in the search database;
                // otherwise "41" is returned.
                if (!redis.existsByKey(Convert.ToInt16(redis.DB_INDEX_DATA_TICKET_SEARCH), msisdn))
                {
                    logger.Info("Request search");
                    result.responseCode = "41";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }




                String redisGetResult = redis.getByKey(redis.DB_INDEX_DATA_TICKET_SEARCH, msisdn);
                // Writing the same value back with TOKEN_TIMEOUT_DEFAULT seconds restarts its
                // expiry, so each page request keeps the stored search alive.
                int redisGetResultTimeout = redis.TOKEN_TIMEOUT_DEFAULT;
                TimeSpan redisGetResultTimeoutSpan = new TimeSpan(0, 0, redisGetResultTimeout);
                redis.setByKey(redis.DB_INDEX_DATA_TICKET_SEARCH, msisdn, redisGetResult, redisGetResultTimeoutSpan);

                searchTicketResult searhResult = Newtonsoft.Json.JsonConvert.DeserializeObject<searchTicketResult>(redisGetResult);

                // Pages are 1-based. For example, rowOnPage 10 and seqPage 2 give rowFrom 10 and
                // rowTo 19. A non-numeric seqPage throws and is caught, giving "-1".
                int rowOnPage = Convert.ToInt16(searhResult.searchInfo.rowOnPage);
                int rowFrom = ((Convert.ToInt16(seqPage)-1) * rowOnPage);
                int rowTo = (Convert.ToInt16(seqPage) * rowOnPage) -1;


                List<String> tmplistTicket = new List<string>();
                for(int i = rowFrom; i <= rowTo; i++)
                {
                    // Indexes past the end are skipped, so the last page may be short and a page
                    // beyond the list is empty but still "0". With seqPage 0 or below, rowFrom is
                    // negative; indexing with it throws, which is caught.
                    if(i <= searhResult.listTicket.Count-1)
                    tmplistTicket.Add(searhResult.listTicket[i]);
                }

                // searchInfo is taken from the stored result, and only seqPage is replaced with
                // the requested page.
                result.searchInfo = searhResult.searchInfo;
                result.searchInfo.seqPage = seqPage;
                result.listTicket =tmplistTicket;

                result.responseCode = "0";
                result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);


                logger.Info("Search response : " + result.ToString());
                return Ok(result);
            }
            catch (Exception e)
            {
                // Any exception leaves result at its "-1" defaults.
                logger.Info("getCurentTerm exception: " + e.ToString());
            }
           
            logger.Info("confirmTicket response : " + result.ToString());
            return Ok(result);
        }
    }
}
