/*
 * Links a short code to a campaign. campaignId, shortCodeId, note and users are read from the JSON
 * body, and the token is checked through the Redis connection shared in the memory cache under the
 * key redis. balanceDataAccess.camScInsert then stores the link. The status and msg of the first
 * returned row become the response, and every outcome returns HTTP 200, with -2 for Redis or
 * exception failures, 35 for a rejected token and -1 for an empty result.
 */
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Data;
using ResfullApi.Models;
using CommonObj;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camShortCodeInsert([FromBody] Object sendData)
        {
            logger.Info("New request income camShortCodeInsert :" + "" + maskRequestToken(sendData));
            // model.Response resolves through the CommonObj namespace import, as do
            // common.redisConnection and model.tokenObj below.
            model.Response response = new model.Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            try
            {
                // sendData is typed as Object here, so the parsed JObject is cast to dynamic at
                // each read in order to index it by key.
                var camSC = JObject.Parse(sendData.ToString());
                string campaignId = Convert.ToString(((dynamic)camSC)["campaignId"]);
                string shortCodeId = Convert.ToString(((dynamic)camSC)["shortCodeId"]);
                string note = Convert.ToString(((dynamic)camSC)["note"]);
                string users = Convert.ToString(((dynamic)camSC)["users"]);
                string token = Convert.ToString(((dynamic)camSC)["token"]);
                string channel = Convert.ToString(((dynamic)camSC)["channel"]);
                string language = Convert.ToString(((dynamic)camSC)["language"]);
                // Empty or missing campaignId, shortCodeId, users and language become -1, while
                // note is passed on unchanged.
                if (string.IsNullOrEmpty(campaignId))
                    campaignId = "-1";
                if (string.IsNullOrEmpty(shortCodeId))
                    shortCodeId = "-1";
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                if (string.IsNullOrEmpty(language))
                    language = "-1";
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // A null RemoteIpAddress throws here and ends in the catch as -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // The discard drops the bool result of TryGetValue; the null test below covers a
                // missing key.
                _ = memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // These are the same settings the other actions use, written as an object
                    // initializer: two-minute sliding, twelve-month absolute, high priority, size
                    // 1024.
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Size = 1024,
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                    };

                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this connet is ignored; the isConnet check that follows
                    // retries once if it failed.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection may have dropped, so it is checked on every request before
                // the token lookup needs it.
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Size = 1024,
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                        };
                        // Storing the entry again after a successful reconnect restarts its
                        // expiration timers.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }

                }

                model.tokenObj tokenObj = null;
                if (common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // The text for code 35 comes from Redis, keyed by channel, code and language.
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }

                DataSet ds_regist = ResfullApi.Models.balance.balanceDataAccess.camScInsert(campaignId, shortCodeId, note, users, channel, language);
                logger.Info("Call database camShortCodeInsert success:" );
                // Row zero of table zero supplies status and msg. A set with no tables, or a row
                // missing either column, throws and is reported as -2.
                if (ds_regist != null && ds_regist.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success camShortCodeInsert not null");
                    response.responseCode = ds_regist.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = ds_regist.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    response.responseCode = "-1";
                    response.responseMessage = "Err unknow";
                }

            }
            catch (Exception e)
            {
                // Any exception in parsing, the Redis steps or the database call ends here as -2
                // System upgrade.
                logger.Info("exception: " + e.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
