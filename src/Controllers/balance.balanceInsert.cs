/*
 * Handles a request that creates a balance record from code, name, min, max, note and users in the
 * JSON body. The steps follow the other balance actions: missing fields default to "-1", the Redis
 * connection cached under "redis" is fetched or reopened, and the token is validated. Only after
 * that is balInsert called. The status and msg columns of the first returned row become the
 * response code and message, so the database result decides what the caller sees.
 */
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.CSharp;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult balanceInsert([FromBody] dynamic sendData)
        {
            logger.Info("New request income balanceInsert :" + maskRequestToken(sendData));

            // These starting values remain whenever nothing later overwrites them.
            Response rs = new Response { responseCode = "-1", responseMessage = "Err unknow" };
            try
            {
                /*checkParam*/
                dynamic objects = JObject.Parse(sendData.ToString());
                string code = Convert.ToString(objects["code"]);
                string name = Convert.ToString(objects["name"]);
                string min = Convert.ToString(objects["min"]);
                string max = Convert.ToString(objects["max"]);
                string note = Convert.ToString(objects["note"]);
                string users = Convert.ToString(objects["users"]);
                // Empty or missing fields are passed as "-1"; for example, a body without note
                // passes note "-1" to balInsert.
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(name)) name = "-1";
                if (string.IsNullOrEmpty(min)) min = "-1";
                if (string.IsNullOrEmpty(max)) max = "-1";
                if (string.IsNullOrEmpty(note)) note = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";

                /*check token*/
                string token = Convert.ToString(objects["token"]);
                string channel = Convert.ToString(objects["channel"]);
                string language = Convert.ToString(objects["language"]);
                if (string.IsNullOrEmpty(language)) language = "-1";
                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // This is the same shared cache entry the other balance actions use, so a
                // connection opened here serves them too.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                    // A failed first connect is not reported here; the isConnet check below
                    // retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // If the retry also fails, the request stops with -2 and neither the token
                    // check nor the database is reached.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        rs.responseCode = "-2";
                        rs.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + rs.ToString());
                        return Ok(rs);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    // Storing the connection again after a reconnect gives the entry new expiry
                    // options: 2 minutes sliding and 12 months absolute.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                tokenObj tokenObj = null;
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    // Code 35 marks a rejected token; its message text comes from Redis for the
                    // given channel and language.
                    rs.responseCode = "35";
                    rs.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, rs.responseCode, language);
                    logger.Info("confirmTicket response : " + rs.ToString());
                    return Ok(rs);
                }

                // The arguments go in the order code, name, min, max, note, users, which must line
                // up with balInsert's parameters.
                DataSet rs_2 = ResfullApi.Models.balance.balanceDataAccess.balInsert(code, name, min, max, note, users);
                logger.Info("Call database balInsert success:");
                if (rs_2 != null && rs_2.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success balInsert not null");
                    // status is passed to the caller unchanged as responseCode, so the database's
                    // own result codes reach the client.
                    rs.responseCode = rs_2.Tables[0].Rows[0]["status"].ToString();
                    rs.responseMessage = rs_2.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    logger.Info("Call database success balInsert is null");
                    // An empty or null result set is treated as an unknown error, the same -1 as
                    // the starting value.
                    rs.responseCode = "-1";
                    rs.responseMessage = "Err unknow";
                }

            }
            catch (Exception e)
            {
                // The exception is logged in full, and the caller gets -2 with HTTP 200.
                logger.Info("exception: " + e.ToString());
                rs.responseCode = "-2";
                rs.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + rs.ToString());
            return Ok(rs);
        }


    }
}
