/*
 * Updates a campaign expiry record. The JSON body yields type, id, campaignId, expireId, note and
 * users, and the token is verified through the Redis connection kept in the memory cache under the
 * key redis. balanceDataAccess.camExpUpdate then applies the change, and status and msg from its
 * first result row become the response. Every path returns HTTP 200 with the outcome coded in
 * responseCode: 35 for a bad token, -2 when Redis is unreachable or an exception occurs, -1 when
 * no rows come back.
 */
using CommonObj.model;
using log4net;
using log4net.Config;
using log4net.Repository;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Security.Cryptography;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using Newtonsoft.Json;
using ResfullApi.Models;
using ResfullApi.Models.balance;

namespace ApiProcess.Controllers
{
	public partial class balance : ControllerBase
	{
        public IActionResult camExpireUpdate([FromBody] dynamic sendData)
        {
            logger.Info("New request income camExpireUpdate :" + maskRequestToken(sendData));
        
            Response response = new Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            try
            {
                // Because sendData is dynamic, ToString yields the JSON text that JObject.Parse
                // reads, and malformed JSON throws into the catch.
                dynamic dataReq = JObject.Parse(sendData.ToString());
                string type = Convert.ToString(dataReq["type"]);
                string id = Convert.ToString(dataReq["id"]);
                // id compaign
                string campaignId = Convert.ToString(dataReq["campaignId"]);
                // expire compaign
                string expireId = Convert.ToString(dataReq["expireId"]);
                // note compaign
                string note = Convert.ToString(dataReq["note"]);
                // list user update
                string users = Convert.ToString(dataReq["users"]);
                // Empty or missing values turn into -1, which is what camExpUpdate receives for an
                // omitted id, type, campaign, expiry or users; note gets no default.
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (string.IsNullOrEmpty(expireId)) expireId = "-1";
                if (string.IsNullOrEmpty(id)) id = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";

                string token = Convert.ToString(dataReq["token"]);
                string channel = Convert.ToString(dataReq["channel"]);
                string language = Convert.ToString(dataReq["language"]);
                if (string.IsNullOrEmpty(language)) language = "-1";

                string host = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string password = Common.GetValuesAppSetting("webConfig", "RedisPass");

                // A null RemoteIpAddress throws here and is reported as -2 by the catch.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;

                // This action shares the redis cache entry with the other balance actions, so a
                // connection created here serves them too.
                memoryCache.TryGetValue("redis", out redis);

                if (redis == null)
                {
                    // Two-minute sliding and twelve-month absolute expiration; Size 1024 matters
                    // only if the cache has a SizeLimit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);

                    redis = new redisConnection(host, port, password);
                    // The return value of connet is ignored here; the isConnet check that follows
                    // deals with a failed first attempt.
                    redis.connet();

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A stored connection can drop between requests, so it is checked every time and
                // reconnected once before the request is refused.
                if (!redis.isConnet())
                {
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
                        // Setting the entry again after a successful reconnect restarts its
                        // sliding and absolute expiration.
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);

                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;

                // checkToken fills tokenObj through ref, but only its boolean result decides what
                // happens here.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");

                    response.responseCode = "35";
                    // The message for code 35 comes from Redis, keyed by channel, code and
                    // language.
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);

                    logger.Info("confirmTicket response : " + response.ToString());

                    return Ok(response);
                }

                // The argument order differs from the order of the JSON fields: id and type are
                // passed last.
                DataSet ds = balanceDataAccess.camExpUpdate(campaignId, expireId, note, users, channel, language, id, type);

                logger.Info("Call database camExpireUpdate success:");

                // Only row zero of table zero is used. If the set has no tables, or status or msg
                // is missing, the exception is reported as -2.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success camExpireUpdate not null");

                    response.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success ds_regist is null");

                    response.responseCode = "-1";
                    response.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // All exceptions, including parse and database errors, collapse into the same -2
                // response.
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + response.ToString());

            return Ok(response);
        }
    }
}
