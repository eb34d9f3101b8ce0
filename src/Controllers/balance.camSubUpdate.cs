/*
 * Updates a campaign-subscriber record from a JSON request. It reads type, id, campaignId, subId,
 * note and users, defaulting most of them to "-1". It ensures the Redis connection cached under
 * the key "redis" is live and validates the token through it. Then it calls
 * balanceDataAccess.camSubUpdate and copies the status and msg of the first returned row into the
 * response. Redis failure or any exception returns -2, and a bad token returns 35 with a message
 * from Redis.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.model;
using log4net;
using Newtonsoft.Json.Linq;
namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {

        /// <summary>
        /// /api/balance/camSubUpdate/data
        /// </summary>
       
        [HttpPost]
        public IActionResult camSubUpdate([FromBody] object sendData)
        {
            // The request is logged through maskRequestToken rather than as raw text.
            logger.Info("New request income camSubUpdate :" + maskRequestToken(sendData));
            Response responseData = new Response();
            responseData.responseCode = "-1";
            responseData.responseMessage = "Err unknow";    
           
            try
            {
                dynamic jsonData = JObject.Parse(sendData.ToString());
                string type = Convert.ToString(jsonData["type"]);
                string id = Convert.ToString(jsonData["id"]);
                string campaignId = Convert.ToString(jsonData["campaignId"]);
                string subId = Convert.ToString(jsonData["subId"]);
                string note = Convert.ToString(jsonData["note"]);
                string users = Convert.ToString(jsonData["users"]);
                // Missing ids, type and users become "-1", while note keeps what was sent. For
                // example, a body with only subId 7 sends campaignId, id, type and users as "-1".
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (string.IsNullOrEmpty(subId)) subId = "-1";
                if (string.IsNullOrEmpty(id)) id = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";
                string token = Convert.ToString(jsonData["token"]);
                string channel = Convert.ToString(jsonData["channel"]);
                string language = Convert.ToString(jsonData["language"]);
                // language defaults to "-1" because it is used both by the database call and by
                // the error-text lookup.
                if (string.IsNullOrEmpty(language)) language = "-1";
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // A connection is created both when the key is absent and when it maps to null.
                if (!memoryCache.TryGetValue("redis", out redis) || redis == null)
                {

                    // These settings match the other endpoints: an entry idle for two minutes is
                    // evicted, and twelve months is the hard limit. The size is required if the
                    // cache has a size limit.
                    MemoryCacheEntryOptions cacheOptions = new MemoryCacheEntryOptions()
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };

                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The outcome of this first connect is not checked; the isConnet test below
                    // retries once before returning -2.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                // This reconnect path also serves a cached connection that has dropped since it
                // was stored.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseData.responseCode = "-2";
                        responseData.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responseData.ToString());
                        return Ok(responseData);
                    }
                    MemoryCacheEntryOptions cacheOptions = new MemoryCacheEntryOptions()
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };

                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                tokenObj tokenObj = null;
                // The token check needs the live connection, so it can only run after the steps
                // above. tokenObj is filled by reference but not used afterwards.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    responseData.responseCode = "35";
                    responseData.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, responseData.responseCode, language);
                    logger.Info("confirmTicket response : " + responseData.ToString());
                    return Ok(responseData);
                }
                // All eight arguments are strings, so their order must match camSubUpdate's
                // parameters exactly.
                System.Data.DataSet dsRegist = ResfullApi.Models.balance.balanceDataAccess.camSubUpdate(campaignId, subId, note, users, channel, language, id, type);
                logger.Info("Call database camBalanceUpdate success:");
                // Only the status and msg of row 0 in the first table are used. A null result or
                // an empty table keeps -1.
                if ((dsRegist != null) && (dsRegist.Tables[0].Rows.Count > 0))
                {
                    logger.Info("Call database success camBalanceUpdate not null");
                    responseData.responseCode = dsRegist.Tables[0].Rows[0]["status"].ToString();
                    responseData.responseMessage = dsRegist.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    responseData.responseCode = "-1";
                    responseData.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged in full and reported as -2.
                logger.Info("exception: " + ex.ToString());

                responseData.responseCode = "-2";
                responseData.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + responseData.ToString());
            return Ok(responseData);
        } //camSubUpdate

    }
}
