/*
 * Inserts one parameter row through lotoDataAccess.paramInsert, behind the same Redis-backed token
 * check as the other loto actions. The body's fields are read into positional locals, and a few of
 * them get placeholder defaults. The cached "redis" connection is then fetched, created or
 * reconnected before checkToken runs. The first row of the database result supplies status and
 * msg, which are returned unchanged as responseCode and responseMessage. Redis failure and any
 * exception give -2, and a refused token gives 35, all with HTTP 200.
 */
using CommonObj.common;
using CommonObj.model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        public IActionResult paramInsert([FromBody] object sendData)
        {
            // Unlike the read action, this one does not log the request body.
            logger.Info("New request income balanceInsert");
            Response response = new Response();
            response.responseCode = "-1";
            // This -1 default is what the client receives when the insert returns no data set or
            // no rows.
            response.responseMessage = "Err unknow";
            
            try
            {
               
                // A body that is not a JSON object throws here and is answered with -2 in the
                // catch.
                JObject data = JObject.Parse(sendData.ToString());
                string code = Convert.ToString(data["code"]);
                // colum1 to colum11 carry, in order, values, note, status, codeGroup, display0 to
                // display5 and gameId. That order is the parameter order of the insert call.
                string colum1 = Convert.ToString(data["values"]);
                string colum2 = Convert.ToString(data["note"]);
                string colum3 = Convert.ToString(data["status"]);
                string colum4 = Convert.ToString(data["codeGroup"]);
                string colum5 = Convert.ToString(data["display0"]);
                string colum6 = Convert.ToString(data["display1"]);
                string colum7 = Convert.ToString(data["display2"]);
                string colum8 = Convert.ToString(data["display3"]);
                string colum9 = Convert.ToString(data["display4"]);
                string colum10 = Convert.ToString(data["display5"]);
                string colum11 = Convert.ToString(data["gameId"]);
                string channel = Convert.ToString(data["channel"]);
                string token = Convert.ToString(data["token"]);
                string collection = Convert.ToString(data["users"]);
                string key = Convert.ToString(data["key"]);
                string language = Convert.ToString(data["language"]);

             

                // Only code, codeGroup (colum4), users and key get -1, and language gets 1. The
                // other columns pass through as empty strings when absent.
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(colum4)) colum4 = "-1";
                if (string.IsNullOrEmpty(language)) language = "1";
                if (string.IsNullOrEmpty(collection)) collection = "-1";
                if (string.IsNullOrEmpty(key)) key = "-1";

                //Redis config;
                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // Ins not found init  
                    MemoryCacheEntryOptions mcOption = new MemoryCacheEntryOptions();
                    mcOption.AbsoluteExpiration = DateTime.Now.AddMonths(12);
                    mcOption.Priority = CacheItemPriority.High;
                    mcOption.SlidingExpiration = TimeSpan.FromMinutes(2);
                    mcOption.Size = 1024;
                    redis = new redisConnection(
                    redisIp, redisPort, redisPass);
                    // A failure here is caught by the isConnet test below, which retries once and
                    // returns -2 on a second failure.
                    redis.connet();
                    // Save data in cache.  
                    memoryCache.Set("redis", redis, mcOption);

                }
                //check connect to redis before authentication
                if (!redis.isConnet())
                {
                    //reconnect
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
                        // A successful reconnect stores the same instance again, so its expiration
                        // restarts.
                        MemoryCacheEntryOptions mcOption = new MemoryCacheEntryOptions();
                        mcOption.AbsoluteExpiration = DateTime.Now.AddMonths(12);
                        mcOption.Priority = CacheItemPriority.High;
                        mcOption.SlidingExpiration = TimeSpan.FromMinutes(2);
                        mcOption.Size = 1024;
                        // Save data in cache.  
                        memoryCache.Set("redis", redis, mcOption);
                    }
                }
                tokenObj tokenObj = null;
                // The token must validate for this client IP and channel. Otherwise code 35 is
                // returned, with a Redis-held message for the caller's channel and language.
                if (!CommonFunction.checkToken(clientIp,
                        token,
                        channel,
                        redis,
                        logger,
                        ref tokenObj
                        ))
                {
                    logger.Info("Authen token false");

                    response.responseCode = "35";
                    response.responseMessage =
                        CommonFunction.getErrCodeObjFromRedis(redis,
                        channel,
                        response.responseCode,
                        language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                // The call takes code, the eleven columns, channel and users in exactly this
                // order, so any change to the data-access signature must keep this mapping
                // aligned.
                DataSet result = ResfullApi.Models.bet.lotoDataAccess.paramInsert(code, colum1, colum2, colum3, colum4, colum5, colum6, colum7, colum8, colum9, colum10, colum11, channel, collection);
                logger.Info("Call database balInsert success:");
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    // The data layer's status and msg pass straight through, so the meaning of the
                    // response code is set there rather than in this method.
                    response.responseCode = result.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = result.Tables[0].Rows[0]["msg"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Parse errors, a missing remote IP address and database exceptions all end here
                // with -2.
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
      

    }
}
