/*
 * Handles a request that changes the balance record named by id, passing a type field along with
 * the edited values. The order of steps matches the other balance actions: defaults for missing
 * fields, then the Redis connection shared through the memory cache, then the token check, and
 * only then balUpdate. The first returned row's status and msg become the response. Any exception
 * is answered as -2 rather than as an HTTP error.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using log4net;
using CommonObj.model;
using CommonObj;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Options;
using CommonObj.common;
using System.Dynamic;
using Microsoft.AspNetCore.Http;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult balanceUpdate([FromBody] dynamic sendData)
        {
            logger.Info("New request income balanceUpdate :" + maskRequestToken(sendData));
            Response model = new Response();
            model.responseCode = "-1";
            model.responseMessage = "Err unknow";

            try
            {
                // The dynamic body is turned back into text and parsed; if that text is not a JSON
                // object, Parse throws and the catch block returns -2.
                JObject jsonResponse = JObject.Parse(sendData.ToString());
                String id = Convert.ToString(jsonResponse["id"]);
                String code = Convert.ToString(jsonResponse["code"]);
                String name = Convert.ToString(jsonResponse["name"]);
                String min = Convert.ToString(jsonResponse["min"]);
                String max = Convert.ToString(jsonResponse["max"]);
                String note = Convert.ToString(jsonResponse["note"]);
                String type = Convert.ToString(jsonResponse["type"]);
                String users = Convert.ToString(jsonResponse["users"]);

                // Every empty or missing field, id included, becomes "-1", so an update sent
                // without id still reaches balUpdate with id "-1".
                if (String.IsNullOrEmpty(id)) id = "-1";
                if (String.IsNullOrEmpty(code)) code = "-1";
                if (String.IsNullOrEmpty(name)) name = "-1";
                if (String.IsNullOrEmpty(min)) min = "-1";
                if (String.IsNullOrEmpty(max)) max = "-1";
                if (String.IsNullOrEmpty(note)) note = "-1";
                if (String.IsNullOrEmpty(type)) type = "-1";
                if (String.IsNullOrEmpty(users)) users = "-1";

                String token = Convert.ToString(jsonResponse["token"]);
                String channel = Convert.ToString(jsonResponse["channel"]);
                // Only language is defaulted below; token and channel are checked as read, which
                // means empty when absent.
                String language = Convert.ToString(jsonResponse["language"]);

                if (String.IsNullOrEmpty(language)) language = "-1";
                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // The connection under the "redis" key is the one shared by the other balance
                // actions.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The absolute limit is 12 months ahead, but the 2-minute sliding window drops
                    // an idle entry much sooner.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTimeOffset.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The outcome of this connect is not checked here; the isConnet test below
                    // handles a failed connection.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // One retry is made; if it fails, the request ends with -2 before the token is
                    // checked.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        model.responseCode = "-2";
                        model.responseMessage = "System Update";
                        logger.Info($"confirmTicket response : {model}");
                        return Ok(model);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTimeOffset.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                tokenObj tokenObj = null;
                // The token must pass before any database call; a rejection returns code 35 with
                // text read from Redis.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    model.responseCode = "35";
                    model.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, model.responseCode, language);
                    logger.Info($"confirmTicket response : {model}");
                    return Ok(model);
                }

                // users comes before type here, unlike the order in which the fields were read;
                // the positions must match balUpdate's parameters.
                System.Data.DataSet ds = ResfullApi.Models.balance.balanceDataAccess.balUpdate(id, code, name, min, max, note, users, type);
                logger.Info("Call database balUpdate success:");
                if (ds != null && (ds.Tables[0].Rows.Count > 0))
                {
                    logger.Info("Call database success balUpdate not null");
                    // The database's status and msg are passed through as the response code and
                    // message without being interpreted.
                    model.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    model.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    // A null or empty result set gives the same -1 "Err unknow" as the starting
                    // values.
                    logger.Info("Call database success balUpdate is null");
                    model.responseCode = "-1";
                    model.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the caller receives -2 "System upgrade" with HTTP
                // 200.
                logger.Info($@"exception: {ex}");
                model.responseCode = "-2";
                model.responseMessage = "System upgrade";
            }
            logger.Info($@"Responase to web: {model}");
            return Ok(model);
        }
    }
}
