/*
 * Adds a balance entry to a campaign. It parses campaignId, balanceId, note and users from the
 * body, obtains or rebuilds the shared Redis connection held in the memory cache, and validates
 * the token with it. balanceDataAccess.camBalInsert then receives the values, along with channel
 * and language. The status and msg of the first result row become the reply. A Redis failure or
 * exception gives "-2", a rejected token "35", and an empty result "-1".
 */
using System;
using System.Runtime.CompilerServices;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ResfullApi.Models;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using CommonObj.model;
using CommonObj.common;
using ResfullApi.Models.balance;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {


        public IActionResult camBalanceInsert([FromBody] Object sendData)
        {
            logger.Info("New request income camBalanceInsert :" + maskRequestToken(sendData));
            CommonObj.model.Response datt = new CommonObj.model.Response();
            datt.responseCode = "-1";
            datt.responseMessage = "Err unknow";
            try

            {
                Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                // The "campaignId" key is stored as sourceId and is the first argument to
                // camBalInsert.
                string sourceId = Convert.ToString(json["campaignId"]);
                string balanceId = Convert.ToString(json["balanceId"]);
                string note = Convert.ToString(json["note"]);
                string users = Convert.ToString(json["users"]);
                // Empty ids and users become "-1"; note has no fallback and may be sent as an
                // empty string.
                if (string.IsNullOrEmpty(sourceId)) sourceId = "-1";
                if (string.IsNullOrEmpty(balanceId)) balanceId = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";


                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);
                string language = Convert.ToString(json["language"]);
                if (string.IsNullOrEmpty(language)) language = "-1";

                string REDISHOST = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string REDISPORT = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string REDISPASS = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // This branch runs only when the cache has no "redis" entry; the connection made
                // here gets the same isConnet check as a cached one.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // Key not in cache, so get data.  
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);


                    redis = new CommonObj.common.redisConnection(REDISHOST, (REDISPORT), REDISPASS);
                    redis.connet();
                    // Save data in cache.  
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A connection that is down gets one reconnect attempt; failure returns "-2"
                // "System Update" without touching the database.
                if (redis.isConnet() == false)
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        datt.responseCode = "-2";
                        datt.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + datt);
                        return Ok(datt);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);
                    // Storing the reconnected object again refreshes its cache timers, so other
                    // requests keep reusing it.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                CommonObj.model.tokenObj tokenObj = null;
                // Token validation needs the client IP, token and channel; a rejection gives "35"
                // and a message from Redis for that channel and language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    datt.responseCode = "35";
                    datt.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, datt.responseCode, language);
                    logger.Info("confirmTicket response : " + datt);
                    return Ok(datt);
                }
                // Unlike camAddUpdate, this call also passes channel and language to the database
                // layer.
                DataSet ds = balanceDataAccess.camBalInsert(sourceId, balanceId, note, users, channel, language);
                logger.Info("Call database camBalInsert success:");
                // The && skips the row count when ds is null, so a null result lands in the
                // fallback branch instead of throwing.
                if ((ds != null) && (ds.Tables[0].Rows.Count > 0))
                {
                    logger.Info("Call database success camBalInsert not null");
                    datt.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    datt.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    logger.Info("Call database success ds_regist is null");


                    datt.responseCode = "-1";
                    datt.responseMessage = "Err unknow";
                }


            }

            catch (Exception ex)
            {
                // Any exception in parsing, Redis or the database call ends as "-2" "System
                // upgrade".
                logger.Info("exception: " + ex.ToString());

                datt.responseCode = "-2";
                datt.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + datt);

            return Ok(datt);
        }
    }
}
