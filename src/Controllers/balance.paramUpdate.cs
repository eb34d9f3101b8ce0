/*
 * Updates a parameter record and returns the database's status and message. The body's fields are
 * read into local variables. The Redis connection cached as "redis" is reused or rebuilt, and the
 * token is validated. The values are then passed to balanceDataAccess.paramUpdate in a fixed
 * order. The first row of the result supplies responseCode and responseMessage. An empty result
 * gives -1, a Redis failure or exception gives -2, and a rejected token gives 35.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using log4net;
using CommonObj.model;
using CommonObj.common;
using Newtonsoft.Json.Linq;

using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        #region String log

        public IActionResult paramUpdate([FromBody] dynamic sendData)
        {
            // The body goes through maskRequestToken before it is logged and before parsing.
            logger.Info("New request income companyGetList :"+maskRequestToken(sendData));
            // These defaults survive only if no later branch runs; every path below sets its own
            // code.
            Response responseOut = new Response();
            responseOut.responseCode = "-1";
            responseOut.responseMessage = "Err unknow";

            try
            {
                // sendData is dynamic, so ToString is bound at runtime. Its output must be a JSON
                // object, or the parse throws and the reply becomes -2.
                var objJson = JObject.Parse(sendData.ToString());
                // Each local takes the JSON key shown in its brackets, not the key its name
                // suggests. For example, amount_bet holds "code" and bet_id holds "values".
                // Missing keys yield "".
                string account_id = Convert.ToString(objJson["id"]);
                string amount_bet = Convert.ToString(objJson["code"]);
                string bet_id = Convert.ToString(objJson["values"]);
                string bet_ip = Convert.ToString(objJson["note"]);
                string bet_mac = Convert.ToString(objJson["status"]);
                string bet_dt = Convert.ToString(objJson["codeGroup"]);
                string changed_after = Convert.ToString(objJson["display0"]);
                string changed_before = Convert.ToString(objJson["display1"]);
                string confirm_dt = Convert.ToString(objJson["display2"]);
                string currency = Convert.ToString(objJson["display3"]);
                string game = Convert.ToString(objJson["display4"]);
                string game_server = Convert.ToString(objJson["display5"]);
                string gameId = Convert.ToString(objJson["gameId"]);
                string cmd = Convert.ToString(objJson["channelParam"]);
                string env = Convert.ToString(objJson["type"]);
                string @for = Convert.ToString(objJson["users"]);
                string token = Convert.ToString(objJson["token"]);
                string channel = Convert.ToString(objJson["channel"]);
                string language = Convert.ToString(objJson["language"]);
                // The sentinels are "-1" for account_id, @for and language, but env defaults to
                // "0". The other fields are sent to the database as "" when absent.
                if (String.IsNullOrEmpty(account_id)) account_id = "-1";
                if (String.IsNullOrEmpty(env)) env = "0";
                if (String.IsNullOrEmpty(@for)) @for = "-1";
                if (String.IsNullOrEmpty(language)) language = "-1";

                string redisIP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                // A null RemoteIpAddress makes this throw, which the catch block turns into -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // The Redis connection is shared across the balance actions under the key "redis".
                // A miss leaves redis null.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The object-initializer form sets the same options as the fluent calls in the
                    // sibling actions: a 12-month absolute limit, a 2-minute sliding window, high
                    // priority, size 1024.
                    var cacheEntryStoreDb = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    redis = new CommonObj.common.redisConnection(redisIP, redisPort, redisPass);
                    // The outcome of this connect is not checked; the isConnet test below gives
                    // one more attempt.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryStoreDb);
                }

                // A cached connection may have dropped, so it is tested on every request before
                // use.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseOut.responseCode = "-2";
                        responseOut.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responseOut.ToString());
                        return Ok(responseOut);
                    }
                    var cacheEntryStoreDb = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    // Re-storing after a successful reconnect restarts the sliding expiration.
                    memoryCache.Set("redis", redis, cacheEntryStoreDb);
                }
                tokenObj tokenObj = null;
                // tokenObj is populated by ref but not read in this action.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    responseOut.responseCode = "35";
                    responseOut.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responseOut.responseCode, language);
                    logger.Info("confirmTicket response : " + responseOut.ToString());
                    return Ok(responseOut);
                }
                // The arguments are positional. gameId, cmd and @for follow game_server, and env
                // comes last, so reordering locals here changes what each database parameter
                // receives.
                var tables=ResfullApi.Models.balance.balanceDataAccess.paramUpdate(account_id, amount_bet, bet_id, bet_ip, bet_mac,
                    bet_dt, changed_after, changed_before, confirm_dt, currency, game,
                    game_server, gameId,cmd,@for, env);
                
                logger.Info("Call database paramUpdate success:");
                if (tables != null && tables.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success paramUpdate not null");
                    // The first row's status and msg columns are returned to the client as they
                    // are. A missing column throws and yields -2.
                    responseOut.responseCode = tables.Tables[0].Rows[0]["status"].ToString();
                    responseOut.responseMessage = tables.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success paramUpdate is null");
                    responseOut.responseCode = "-1";
                    responseOut.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {

                // Any exception between parsing and row reading is logged and answered as -2 with
                // HTTP 200.
                logger.Info("exception: " + ex.ToString());
                responseOut.responseCode = "-2";
                responseOut.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + responseOut.ToString());
            return Ok(responseOut);
        }

        #endregion
    }
}
