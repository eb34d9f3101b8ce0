/*
 * Serves a token-guarded read of parameter rows. The JSON body is parsed, and the cached Redis
 * connection is fetched, created or reconnected. The caller's token is then checked against client
 * IP and channel, and only after that is lotoDataAccess.paramGetList queried. Each returned row
 * becomes a paramObj in the response list. Every outcome is sent with HTTP 200, and responseCode
 * carries the result: 0 success, 35 refused token, -2 Redis failure or any exception.
 */
using ApiProcess.Models.balance;
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;
using System.Text.Json;
using ResfullApi.Models;

namespace ApiProcessToken.Controllers
{
    /// <summary>
    /// Api for play
    /// </summary>
    public partial class loto : ControllerBase
    {
        [HttpPost]
        public IActionResult paramGetList([FromBody] object sendData)
        {
            // The body is logged only after passing through common.CommonFunction.maskSecrets.
            logger.Info("New request income balanceGetList :" + common.CommonFunction.maskSecrets(sendData.ToString()));
            paramObjList result = new paramObjList();
            // The -1 default never reaches the client here, because every later path overwrites it
            // with 0, 35 or -2.
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";
            try
            {
                // Reparsing the body's text into a JObject means any body that is not a JSON
                // object throws and ends in the catch with code -2.
                dynamic jObj = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                string os = Convert.ToString(jObj["users"]);
                string id = Convert.ToString(jObj["id"]);
                string token = Convert.ToString(jObj["token"]);
                string channel = Convert.ToString(jObj["channel"]);
                string language = Convert.ToString(jObj["language"]);
                // An absent or empty value gets a placeholder: language 1, and os (read from
                // "users") and id -1. The database call therefore never receives empty id or os
                // strings.
                if (string.IsNullOrEmpty(language)) language = "1";
                if (string.IsNullOrEmpty(os)) os = "-1";
                if (string.IsNullOrEmpty(id)) id = "-1";
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // The connection is kept in the memory cache under "redis", and the other loto
                // actions read the same key. A miss or an evicted entry builds a fresh connection.
                memoryCache.TryGetValue<redisConnection>("redis", out redis);
                if (redis == null)
                {
                    // The entry expires after two minutes without access, or after twelve months
                    // at most. Size counts against the cache's size limit if one is configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // A failure here is caught by the isConnet test below, which retries once and
                    // answers -2 if that also fails.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                //check connect
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        result.responseCode = "-2";
                        result.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + result.ToString());
                        return Ok(result);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    // Storing the reconnected instance again restarts its expiration with fresh
                    // options.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                //check token authen. ip xac thuc su dung token duy nhat dc call.
                tokenObj tokenObj = null;
                // checkToken decides from client IP, token and channel whether the call may
                // proceed. On refusal the response is code 35, with its text looked up in Redis by
                // channel and language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, result.responseCode, language);
                    logger.Info("confirmTicket response : " + result.ToString());
                    return Ok(result);
                }
                //call db
                System.Data.DataSet ds = ResfullApi.Models.bet.lotoDataAccess.paramGetList(id, os);
                logger.Info("Call database balGetList success:");
                //end call db
                //responase data to client
                result.responseCode = "0";
                result.responseMessage = "Success";
                // When ds is null or its first table has no rows, list stays unset and the client
                // still gets code 0 with "Success".
                if (ds != null && (ds.Tables[0].Rows.Count > 0))
                {
                    // Columns map by name, e.g. SVALUES to values and CODE_GROUP to codeGroup. A
                    // database null becomes an empty string, and a missing column throws into the
                    // catch.
                    result.list = new paramObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        paramObj fObj = new paramObj();
                        fObj.id = ds.Tables[0].Rows[i]["ID"].ToString();
                        fObj.code = ds.Tables[0].Rows[i]["CODE"].ToString();
                        fObj.values = ds.Tables[0].Rows[i]["SVALUES"].ToString();
                        fObj.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        fObj.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        fObj.codeGroup = ds.Tables[0].Rows[i]["CODE_GROUP"].ToString();
                        fObj.display0 = ds.Tables[0].Rows[i]["DISPLAY0"].ToString();
                        fObj.display1 = ds.Tables[0].Rows[i]["DISPLAY1"].ToString();
                        fObj.display2 = ds.Tables[0].Rows[i]["DISPLAY2"].ToString();
                        fObj.display3 = ds.Tables[0].Rows[i]["DISPLAY3"].ToString();
                        fObj.display4 = ds.Tables[0].Rows[i]["DISPLAY4"].ToString();
                        fObj.display5 = ds.Tables[0].Rows[i]["DISPLAY5"].ToString();
                        fObj.gameId = ds.Tables[0].Rows[i]["GAME_ID"].ToString();
                        fObj.channel = ds.Tables[0].Rows[i]["CHANNEL"].ToString();
                        result.list[i] = fObj;
                    }
                }
                //end data responase
            }
            catch (Exception err)
            {
                logger.Info("exception: " + err.ToString());
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
            }
            // Every path that does not return early, the exception path included, logs the final
            // result here.
            logger.Info("Responase to web: " + result.ToString());
            return Ok(result);
        }
    }
}
