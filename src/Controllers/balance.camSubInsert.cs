/*
 * Takes campaignId, subId, note and users from a JSON request and passes them, with channel and
 * language, to balanceDataAccess.camSubInsert. First it makes sure the Redis connection cached
 * under the key "redis" is connected, and it validates the token through it. The status and msg of
 * the first returned row become the response. A token failure returns 35 with a message looked up
 * in Redis, and any exception returns -2.
 */
using CommonObj.common;
using CommonObj.model;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.balance;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camSubInsert([FromBody]dynamic sendData)
        {
            // The request is logged through maskRequestToken rather than as raw text.
            logger.Info("New request income camSubInsert :" + maskRequestToken(sendData));
            // Defaults to -1 / Err unknow so that an empty database result still yields a defined
            // reply.
            CommonObj.model.Response r_reg = new CommonObj.model.Response();
            r_reg.responseCode = "-1";
            r_reg.responseMessage = "Err unknow";

            try
            {
                // A body that does not parse as a JSON object throws here and produces -2.
                dynamic jData = JObject.Parse(sendData.ToString());
                string campaignId = Convert.ToString(jData["campaignId"]);
                string subId = Convert.ToString(jData["subId"]);
                string note = Convert.ToString(jData["note"]);
                string users = Convert.ToString(jData["users"]);
                string token = Convert.ToString(jData["token"]);
                string channel = Convert.ToString(jData["channel"]);
                string language = Convert.ToString(jData["language"]);

                // campaignId, subId, users and language default to "-1". note keeps whatever was
                // sent, including null.
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (string.IsNullOrEmpty(subId)) subId = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // The out variable is declared inline. If the key is absent, redis is null and the
                // branch below creates and caches a connection.
                memoryCache.TryGetValue("redis", out redisConnection redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSize(1024);

                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // A failed first connect is not handled here. The isConnet check below tries
                    // once more before giving up with -2.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        r_reg.responseCode = "-2";
                        r_reg.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + r_reg.ToString());
                        return Ok(r_reg);

                    }
                    // The cache entry is reset after a reconnect, which restarts both the
                    // two-minute sliding window and the twelve-month limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                tokenObj tokenObj = null;
                // Token validation needs the connected redis object, which is why it follows the
                // connection steps. tokenObj is filled but not read later.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    r_reg.responseCode = "35";
                    r_reg.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, r_reg.responseCode, language);
                    logger.Info("confirmTicket response : " + r_reg.ToString());
                    return Ok(r_reg);
                }

                // All arguments are strings, so their order must match camSubInsert's parameters;
                // a swap would compile silently.
                DataSet ds_balance = balanceDataAccess.camSubInsert(campaignId,  subId, note,users, channel, language);
                logger.Info($"Call database camSubInsert success:");
                // Only the first row of the first table is read, and its status and msg columns
                // are copied as text.
                if (ds_balance != null && ds_balance.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success camSubInsert not null");
                    r_reg.responseCode = ds_balance.Tables[0].Rows[0]["status"].ToString();
                    r_reg.responseMessage = ds_balance.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    r_reg.responseCode = "-1";
                    r_reg.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Any exception, from parsing through the database call, is logged in full and
                // reported as -2.
                logger.Info("exception: " + ex.ToString());
                r_reg.responseCode = "-2";
                r_reg.responseMessage = "System upgrade";

            }

            logger.Info("Responase to web: " + r_reg.ToString());
            return Ok(r_reg);
        }

    }





}
