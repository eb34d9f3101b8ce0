/*
 * Inserts a parameter record and returns the database's own status and message. The body is parsed
 * into the record fields plus token, channel and language. The shared Redis connection cached as
 * "redis" is reused or created, and reconnected once if it is down. The token is validated before
 * balanceDataAccess.paramInsert runs. The first returned row supplies responseCode and
 * responseMessage. An empty result gives -1, a Redis failure or exception gives -2, and a rejected
 * token gives 35.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using CommonObj.common;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult paramInsert([FromBody] object sendData)
        {
            // The body is logged through maskRequestToken before it is parsed.
            logger.Info("New request income balanceInsert :" + maskRequestToken(sendData));
            CommonObj.model.Response rs = new CommonObj.model.Response();
            rs.responseCode = "-1";
            rs.responseMessage = "Err unknow";
            try
            {
                // sendData is a plain object, so its ToString output is what gets parsed as JSON.
                // A body that is not a JSON object throws here and ends as -2.
                var reqInsert = JObject.Parse(sendData.ToString());

                // Missing keys convert to "", so every field below is a non-null string.
                String code = Convert.ToString(reqInsert["code"]);
                String values = Convert.ToString(reqInsert["values"]);
                String codeGroup = Convert.ToString(reqInsert["codeGroup"]);
                String note = Convert.ToString(reqInsert["note"]);
                String status = Convert.ToString(reqInsert["status"]);
                String display0 = Convert.ToString(reqInsert["display0"]);
                String display1 = Convert.ToString(reqInsert["display1"]);
                String display2 = Convert.ToString(reqInsert["display2"]);
                String display3 = Convert.ToString(reqInsert["display3"]);
                String display4 = Convert.ToString(reqInsert["display4"]);
                String display5 = Convert.ToString(reqInsert["display5"]);
                String gameId = Convert.ToString(reqInsert["gameId"]);

                // channelParam is the record's own channel value sent to the database. It is
                // separate from channel, which is used only for the token check and the
                // error-message lookup.
                String channelParam = Convert.ToString(reqInsert["channelParam"]);
                String users = Convert.ToString(reqInsert["users"]);

                // Only code, codeGroup and users get the "-1" sentinel. values, note, status,
                // display0-5, gameId and channelParam reach the database as "" when omitted.
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(codeGroup)) codeGroup = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";

                // Validate token
                String token = Convert.ToString(reqInsert["token"]);
                String channel = Convert.ToString(reqInsert["channel"]);
                String language = Convert.ToString(reqInsert["language"]);
                if (String.IsNullOrEmpty(language)) language = "-1";
                #region checkToken
                String REDIS_HOST = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String REDIS_PORT = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String REDIS_PASSWORD = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null, this line throws and the catch block returns -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                bool checkToken = false;
                /// Redis connection 
                redisConnection redis;
                // The Redis connection is shared with the other balance actions through
                // memoryCache. A miss leaves redis null, which triggers creation below.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {

                    // The entry expires after 2 minutes idle or 12 months at most. SetSize matters
                    // only if the cache has a size limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);
                    //Connect to Redis


                    redis = new redisConnection(REDIS_HOST, REDIS_PORT, REDIS_PASSWORD);
                    // The result of the first connect is not checked here; the isConnet test below
                    // handles a failed attempt with one retry.
                    redis.connet();

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");

                        rs.responseCode = "-2";
                        rs.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + rs);
                        return Ok(rs);
                    }
                    // This branch is reached only after a successful reconnect. Re-storing the
                    // entry resets its sliding expiration.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                CommonObj.model.tokenObj tokenObj=null;
                // tokenObj is filled by ref but is not used later in this action.
                checkToken = CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj);

                if (!checkToken)
                {
                    logger.Info("Authen token false");

                    rs.responseCode = "35";
                    // The code 35 message is resolved from Redis using channel and language, with
                    // language "-1" when the client sent none.
                    rs.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, rs.responseCode, language);
                    logger.Info("confirmTicket response : " + rs.ToString());
                    return Ok(rs);
                }
                #endregion

               
                // The insert runs only after the token passes.
                DataSet result = ResfullApi.Models.balance.balanceDataAccess.paramInsert(code, values, note, status,
                    codeGroup, display0, display1, display2, display3,
                    display4, display5, gameId, channelParam, users);
                logger.Info("Call database paramInsert success:");
                // Only the first table's first row is read. Any extra rows are ignored.
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success paramInsert not null");
                    // The database's status and msg columns are passed to the client unchanged.
                    // For example, a row with status "0" and msg "Success" becomes responseCode
                    // "0".
                    rs.responseCode = result.Tables[0].Rows[0]["status"].ToString();
                    rs.responseMessage = result.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    // A null or empty result falls back to -1.
                    logger.Info("Call database success paramInsert is null");
                    rs.responseCode = "-1";
                    rs.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing status or msg column, is logged and answered
                // as -2 with HTTP 200.
                logger.Info("exception: " + ex.ToString());
                rs.responseCode = "-2";
                rs.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + rs.ToString());
            return Ok(rs);
        }

    }
}
