/*
 * Handles a campaign add-or-update request. It reads fields from the JSON body and fills empty
 * ones with defaults. It then gets a Redis connection that all requests share through the
 * in-memory cache, uses it to check the caller's token, and only after that passes the values to
 * balanceDataAccess.camAddUpdate. The first row of the first returned table supplies responseCode
 * and responseMessage. A failed Redis reconnect or token check returns early with its own code,
 * and any exception becomes code "-2".
 */
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using ResfullApi.Models;
using ResfullApi.Models.balance;
using System;
using System.Data;
using System.Runtime.Serialization.Json;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase 
    {
        public IActionResult camAddUpdate([FromBody]dynamic sendData)
        {
            logger.Info("New request income companyGetList :"+ maskToken(sendData.ToString()));
            Response resServ = new Response();
            resServ.responseCode = "-1";
            resServ.responseMessage = "Err unknow";
            try
            {
                JObject jsonObj = JObject.Parse(sendData.ToString());
                // JSON keys are read into variables whose names differ from the keys: "id" goes
                // into campaignName, "campaignId" into processType, "keyRegister" into users and
                // "users" into address, and camAddUpdate receives them under those variables.
                String campaignName = Convert.ToString(jsonObj["id"]);
                String processType = Convert.ToString(jsonObj["campaignId"]);
                String serviceId = Convert.ToString(jsonObj["serviceAddId"]);
                String note = Convert.ToString(jsonObj["note"]);
                String type = Convert.ToString(jsonObj["type"]);
                String users = Convert.ToString(jsonObj["keyRegister"]);
                String address = Convert.ToString(jsonObj["users"]);
                String ussdDisplay = Convert.ToString(jsonObj["ussdDisplay"]);
                String token = Convert.ToString(jsonObj["token"]);
                String channel = Convert.ToString(jsonObj["channel"]);
                String language = Convert.ToString(jsonObj["language"]);
                // Empty or missing fields get fixed strings ("-1", or "0" for type); processType,
                // serviceId and note have no fallback and may reach the database as empty strings.
                if (string.IsNullOrEmpty(campaignName))
                    campaignName = "-1";
                if (string.IsNullOrEmpty(type))
                    type = "0";
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                if (string.IsNullOrEmpty(address))
                    address = "-1";
                if (string.IsNullOrEmpty(ussdDisplay))
                    ussdDisplay = "-1";
                if (string.IsNullOrEmpty(language))
                    language = "-1";
                String redis_ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redis_por = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redis_pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                String uri = this.HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // One redisConnection is shared by all requests under the cache key "redis"; redis
                // stays null when the entry is absent or has expired, and then a new one is built.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The two-minute sliding expiration drops the entry after two idle minutes,
                    // long before the twelve-month absolute limit, so the next request after a
                    // quiet spell builds a new connection; Size 1024 counts against the cache's
                    // SizeLimit when one is set.
                    var cacheOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redis_ip, redis_por, redis_pass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                // Both a fresh and a cached connection can be down here; one reconnect is tried,
                // and if it fails the request ends with "-2" before any token or database work.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resServ.responseCode = "-2";
                        resServ.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + resServ.ToString());
                        return this.Ok(resServ);
                    }
                    else
                    {
                        var cacheOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheOptions);
                    }
                }

                tokenObj tokenObj = null;
                // The token is checked against Redis together with the client IP and channel; a
                // rejection returns code "35" with a message looked up in Redis for that channel
                // and language.
                if (!CommonFunction.checkToken(uri, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resServ.responseCode = "35";
                    resServ.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, resServ.responseCode,language);
                    logger.Info("confirmTicket response : " + resServ.ToString());
                    return this.Ok(resServ);
                }
                DataSet ds_regist = balanceDataAccess.camAddUpdate(campaignName, processType, serviceId, note, address, type, ussdDisplay, users);
                logger.Info("Call database comInsert success:");
                // A row is needed before "status" and "msg" can be read; without one the reply
                // falls back to "-1" and "Err unknow".
                if ((ds_regist != null) & (ds_regist.Tables[0].Rows.Count) > 0)
                {
                    logger.Info("Call database success ds_regist not null");
                    resServ.responseCode = ds_regist.Tables[0].Rows[0]["status"].ToString();
                    resServ.responseMessage = ds_regist.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    resServ.responseCode = "-1";
                    resServ.responseMessage = "Err unknow";
                }
            }
            catch (Exception e)
            {
                // A malformed body, a missing status or msg column, or any other thrown error ends
                // here as "-2" with "System upgrade", a different text from the "System Update" of
                // the Redis failure.
                logger.Info("exception: " + e.ToString());
                resServ.responseCode = "-2";
                resServ.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + resServ.ToString());
            return this.Ok(resServ);
        }
    }
}
