/*
 * Accepts a batch of blacklist rows from the UI, checks the caller's token against a Redis
 * connection cached in process memory, and passes the rows to the data layer as one bulk insert.
 * The request is read twice. It is read as a JObject for token, channel and language, and as a
 * typed batch for the shared fields and each row's msisdn and action. The Redis handle is looked
 * up under the memory-cache key "redis", created or reconnected when needed and stored back, and
 * only then is the token checked. Every outcome, failures included, is returned with HTTP 200 and
 * a responseCode in the body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using ResfullApi;
using ResfullApi.Models;
using ResfullApi.Models.balance;
using log4net;
using CommonObj.common;
using CommonObj.model;
using ApiProcess.Models.balance;
using CommonObj;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult blacklistInsertData([FromBody]dynamic sendData)
        {
            // Starts as -1 with "Err unknow". Each exit path overwrites it: -2 when Redis fails or
            // an exception is thrown, 35 when the token is rejected, 0 on success.
            CommonObj.model.Response e = new CommonObj.model.Response();
            e.responseCode = "-1";
            e.responseMessage = "Err unknow";

            JObject obj = JObject.Parse(sendData.ToString());
            // The clone lets the token be stripped for logging while obj keeps it for the token
            // check further down.
            JObject logData = (JObject)obj.DeepClone();
            logData.Remove("token");
            logger.Info("Request from UI blacklistInsertData: " + logData.ToString());

            blackImportDataList sendRequest = JsonConvert.DeserializeObject<blackImportDataList>(sendData.ToString());
            // Empty shared fields become "-1", so every row gets a non-empty type, campaign and
            // user.
            if (string.IsNullOrEmpty(sendRequest.type)) sendRequest.type = "-1";
            if (string.IsNullOrEmpty(sendRequest.serviceId)) sendRequest.serviceId = "-1";
            if (string.IsNullOrEmpty(sendRequest.campaignId)) sendRequest.campaignId = "-1";
            if (string.IsNullOrEmpty(sendRequest.users)) sendRequest.users = "-1";

            try
            {
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);
                string language = Convert.ToString(obj["language"]);

                if (string.IsNullOrEmpty(language)) language = "-1";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // On a miss a new connection is built, connected and cached. Its connect result is
                // not checked here because the isConnet test below covers it. The entry expires
                // after two minutes without reads, or after twelve months at most, and its size of
                // 1024 counts toward any size limit the cache has.
                if (!memoryCache.TryGetValue<redisConnection>("redis", out redis))
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }



                // A cached handle may have dropped, so one reconnect is tried. If that fails, the
                // request ends with -2 before any token check.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        e.responseCode = "-2";
                        e.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + e.ToString());
                        return Ok(e);
                    }
                    // Storing the handle again after a successful reconnect restarts its expiry
                    // window.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetPriority(CacheItemPriority.High)
                       .SetSize(1024);
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                tokenObj tokenObj = null;
                // checkToken validates the token against the client IP and channel through Redis
                // and may fill tokenObj through ref. On refusal, the text for code 35 is fetched
                // from Redis in the caller's language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    e.responseCode = "35";
                    e.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, e.responseCode, language);
                    logger.Info("confirmTicket response : " + e.ToString());
                    return Ok(e);
                }
                // The rows are turned into five parallel columns, where index i of every list
                // belongs to data row i. For two rows, msisdns holds both numbers and actions
                // holds both actions, while types, campaignids and users each hold the batch value
                // twice.
                List<List<string>> arrParam = new List<List<string>>();

                List<string> msisdns = new List<string>();
                List<string>  types = new List<string>();
                List<string>  campaignids = new List<string>();
                List<string>  actions = new List<string>();
                List<string>  users = new List<string>();

                // If data is absent the loop throws inside the try, and the request ends with -2.
                foreach(blackListObj blackRow in sendRequest.data)
                {
                    types.Add(sendRequest.type);
                    campaignids.Add(sendRequest.campaignId);
                    users.Add(sendRequest.users);
                    msisdns.Add(blackRow.msisdn);
                    actions.Add(blackRow.action);
                }

                // The five lists are added in a fixed order, so each column is identified to the
                // bulk insert by its position in arrParam.
                arrParam.Add(msisdns);
                arrParam.Add(types);
                arrParam.Add(campaignids);
                arrParam.Add(actions);
                arrParam.Add(users);

                // Insert black list rows into table black
                balanceDataAccess.InsertBulkBlackList("BALANCE_PKG.BLACK_INSERT", arrParam);
                logger.Info("Call database export_created success:" );
                // Success is set only after the insert call returns without throwing.
                e.responseCode = "0";
                e.responseMessage = "Success";
            }
            catch (Exception ex)
            {
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                e.responseCode = "-2";
                e.responseMessage = "System upgrade";
            }

            return Ok(e);
        }
    }
}
