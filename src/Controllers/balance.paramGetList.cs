/*
 * Returns the parameter rows for a given id and users value. The JSON body is parsed into string
 * fields. A Redis connection is then taken from, or stored in, memoryCache under "redis". The
 * caller's token is checked against that connection, and only then is
 * balanceDataAccess.paramGetList queried and its first table copied row by row into response.list.
 * Each exit returns HTTP 200 with the outcome in responseCode: -2 for a Redis failure or an
 * exception, 35 for a rejected token, 0 for success.
 */
using System;
using System.Data;
using System.Dynamic;
using System.Runtime.CompilerServices;
using ApiProcess.Models;
using CommonObj;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult paramGetList([FromBody] dynamic sendData)
        {
            // The body is logged through maskRequestToken before parsing, so a body that later
            // fails to parse still appears in the log.
            logger.Info("New request income balanceGetList :" + maskRequestToken(sendData));

            // These defaults are replaced on every return path below: -2, 35 or 0.
            var response = new Models.balance.paramObjList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            try
            {
                // A missing key gives a null JToken, and Convert.ToString(null) returns "", so
                // absent fields arrive as empty strings rather than null.
                JObject obj = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);
                string user = Convert.ToString(obj["users"]);
                string id = Convert.ToString(obj["id"]);
                string language = Convert.ToString(obj["language"]);

                // Empty user, id and language become the sentinel "-1". Token and channel stay
                // empty and are left for checkToken to judge.
                if(String.IsNullOrEmpty(user))
                    user = "-1";
                if(String.IsNullOrEmpty(id))
                    id = "-1";
                if(String.IsNullOrEmpty(language))
                    language = "-1";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                // If RemoteIpAddress is null, ToString throws and the request ends in the catch
                // block with -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // All balance actions share one redisConnection under the key "redis". On a miss,
                // TryGetValue leaves redis null, which the next check relies on.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry is dropped after 2 minutes without access, or after 12 months at
                    // most. SetSize counts against the cache's size limit only when one is
                    // configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    //Get thong tin redis va tao moi object redis
                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is ignored; the isConnet check below
                    // retries once if it failed.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A cached connection may have dropped since it was stored, so its state is
                // checked on every request.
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
                        // Storing the reconnected object again restarts its 2-minute sliding
                        // window.
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                .SetPriority(CacheItemPriority.High)
                                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                .SetSize(1024);

                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;
                // checkToken fills tokenObj by ref, but this action never reads it afterwards.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                        // The text for code 35 comes from Redis per channel and language, so "-1"
                        // is used as the language when the client sent none.
                        response.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }

                DataSet ds =  ResfullApi.Models.balance.balanceDataAccess.paramGetList(id, user);
                logger.Info("Call database balGetList success:");
                // Success is set before the rows are read, so an empty result still returns 0
                // "Success" with list unset.
                response.responseCode = "0";
                response.responseMessage = "Success";
                if(ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // The array is sized to the row count, so index i maps to row i; for example,
                    // 3 rows fill list[0..2].
                    response.list = new Models.balance.paramObj[ds.Tables[0].Rows.Count];
                    for(int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        Models.balance.paramObj obj2 = new Models.balance.paramObj();
                        // Each column is read by name. DBNull.ToString gives "", and a missing
                        // column throws, which turns the whole reply into -2.
                        obj2.id = ds.Tables[0].Rows[i]["ID"].ToString();
                        obj2.code = ds.Tables[0].Rows[i]["CODE"].ToString();
                        obj2.values = ds.Tables[0].Rows[i]["SVALUES"].ToString();
                        obj2.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        obj2.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        obj2.codeGroup = ds.Tables[0].Rows[i]["CODE_GROUP"].ToString();
                        obj2.display0 = ds.Tables[0].Rows[i]["DISPLAY0"].ToString();
                        obj2.display1 = ds.Tables[0].Rows[i]["DISPLAY1"].ToString();
                        obj2.display2 = ds.Tables[0].Rows[i]["DISPLAY2"].ToString();
                        obj2.display3 = ds.Tables[0].Rows[i]["DISPLAY3"].ToString();
                        obj2.display4 = ds.Tables[0].Rows[i]["DISPLAY4"].ToString();
                        obj2.display5 = ds.Tables[0].Rows[i]["DISPLAY5"].ToString();
                        obj2.gameId = ds.Tables[0].Rows[i]["GAME_ID"].ToString();
                        obj2.channel = ds.Tables[0].Rows[i]["CHANNEL"].ToString();
                        response.list[i] = obj2;
                    }
                }
            }

            catch(Exception ex)
            {
                // Any exception, from JSON parsing through row mapping, is logged in full and
                // answered as -2 with HTTP 200.
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
