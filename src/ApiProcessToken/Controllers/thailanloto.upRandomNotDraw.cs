/*
 * Handles a POST that passes the body's randomId and seq values to the THAILAN_UP_RANDOM_NOT_DRAW
 * data call. Before that it gets the shared Redis connection from the memory cache, creating or
 * reconnecting it as needed, and rejects the request with 35 when the token is not valid for the
 * channel. A call that completes returns code 0 "Success"; a Redis failure returns -2, and an
 * exception leaves the initial -1.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj;
using CommonObj.common;
using CommonObj.model;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using log4net;
using ResfullApi.Models.bet;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult upRandomNotDraw ([FromBody] Object sendData)
        {
            // Code -1 stays the reply whenever an exception is thrown, because the catch logs and
            // falls through.
            Response response = new Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: "+common.CommonFunction.maskSecrets(sendData.ToString()));
            string requestId = "";
            string language = String.Empty;
            string regCode = String.Empty;
            string token = String.Empty;
            string channel = String.Empty;
            string msisdn = String.Empty;
            string userId =String.Empty;
            try
            {
                

                JObject obj = JObject.Parse(sendData.ToString());

                requestId = Convert.ToString(obj["requestId"]);
                token = Convert.ToString(obj["token"]);
                channel = Convert.ToString(obj["channel"]);
                msisdn = Convert.ToString(obj["msisdn"]);
                // The body's randomId and seq are read into regCode and terrmId, the two arguments
                // of the data call.
                regCode = Convert.ToString(obj["randomId"]);
                string terrmId = Convert.ToString(obj["seq"]);
                language = Convert.ToString(obj["language"]);
                
                // Both values default to "-1" when missing or empty.
                if(string.IsNullOrEmpty(regCode)) regCode="-1";
                if(string.IsNullOrEmpty(terrmId)) terrmId="-1";
                
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                
                // The address is used only in checkToken's log lines.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                
                
                // The connection object lives in the process memory cache under "redis" and is
                // shared with the other actions of this controller.
                memoryCache.TryGetValue("redis", out redisConnection connection);
                if (connection == null)
                {
                    // Absolute expiry is twelve months ahead, with a two-minute sliding window:
                    // the entry leaves the cache after two minutes without access.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    connection = new redisConnection(redisIp, redisPort, redisPass);
                    // The connect result isn't checked here; the isConnet test below decides.
                    connection.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", connection, cacheEntryOptions);
                }
                
                // A dropped connection gets one reconnect; if it succeeds, the entry is stored
                // again to reset its expiry.
                if (!connection.isConnet())
                {
                    if (!connection.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    
                    // Save data in cache.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    memoryCache.Set("redis", connection, cacheEntryOptions);
                }
                
                tokenObj tokenObj = null;
                // Validates and renews the token for the channel before the database is called.
                if (!CommonFunction.checkToken(clientIp, token,channel, connection, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage  = CommonFunction.getErrCodeObjFromRedis(connection, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                
                // The returned DataSet is not read: code 0 only reports that the call returned
                // without throwing.
                DataSet ds = lotoDataAccess.THAILAN_UP_RANDOM_NOT_DRAW(regCode, terrmId);

                response.responseCode = "0";
                response.responseMessage  = "Success";
                return Ok(response);
            }
            catch (Exception exception)
            {
                logger.Info("getCurentTerm exception: "  + exception.ToString());
            }

            logger.Info("confirmTicket response : " + response.ToString());
            return Ok(response);
        }
    }
    
}
