/*
 * Updates one parameter row through lotoDataAccess.paramUpdate, behind a Redis-backed token check.
 * The body is logged with its token value masked, then reparsed into a JObject. Its display0 to
 * display5 fields are read under descriptive local names. The shared "redis" cache entry supplies
 * the connection, created or reconnected when needed, before checkToken runs. The first row of the
 * database result gives responseCode and responseMessage. Redis failure and exceptions give -2,
 * and a refused token gives 35.
 */
using System;
using System.Data;
using ResfullApi.Models.bet;
using ResfullApi.Models;
using Microsoft.AspNetCore.Mvc;
using log4net;
using System.Text.Json.Serialization;
using log4net.Repository.Hierarchy;
using log4net.Core;
using log4net.Appender;
using Newtonsoft.Json.Linq;
using CommonObj;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using CommonObj.model;


namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {

        /// <summary>
        /// sendData is dynamic, so its ToString calls are bound at run time.
        /// </summary>
        public IActionResult paramUpdate([FromBody] dynamic sendData)
        {

            string requestText = sendData.ToString();
            // The regex rewrites a string-valued token, e.g. "token": "abc" is logged as
            // "token":"***". A token value that is not in double quotes does not match and is
            // logged as sent.
            logger.Info("New request income companyGetList :" + System.Text.RegularExpressions.Regex.Replace(requestText, "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));
            CommonObj.model.Response s = new CommonObj.model.Response();
            s.responseCode = "-1";
            s.responseMessage = "Err unknow";
            try
            {
                JObject reqbody = JObject.Parse(sendData.ToString());

                // display0 to display5 are read as oddOrEven, lowOrHigh, front5, front3, back3 and
                // back2, in that order.
                string oddOrEven = Convert.ToString(reqbody["display0"]);
                string lowOrHigh = Convert.ToString(reqbody["display1"]);
                string front5 = Convert.ToString(reqbody["display2"]);
                string front3 = Convert.ToString(reqbody["display3"]);
                string back3 = Convert.ToString(reqbody["display4"]);
                string back2 = Convert.ToString(reqbody["display5"]);
                string gameId = Convert.ToString(reqbody["gameId"]);
                string id = Convert.ToString(reqbody["id"]);
                string channel = Convert.ToString(reqbody["channel"]);
                string type = Convert.ToString(reqbody["type"]);
                string token = Convert.ToString(reqbody["token"]);
                string language = Convert.ToString(reqbody["language"]);
                string code = Convert.ToString(reqbody["code"]);
                string status = Convert.ToString(reqbody["status"]);
                // The "money" field becomes the third argument of the update call.
                string totalMmoney = Convert.ToString(reqbody["money"]);
                string note = Convert.ToString(reqbody["note"]);
                string users = Convert.ToString(reqbody["users"]);
                string codeGroup = Convert.ToString(reqbody["codeGroup"]);
                string env = Convert.ToString(reqbody["env"]);

                // gameId defaults to -1 and status to 0, unlike the -1 used elsewhere. id, code
                // and the remaining fields are passed as read, possibly empty.
                if (String.IsNullOrEmpty(gameId)) gameId = "-1";
                if (String.IsNullOrEmpty(status)) status = "0";
                if (String.IsNullOrEmpty(language)) language = "1";

                //fill input
                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                

                CommonObj.common.redisConnection redis = null;
                _memoryCache_TryGet:
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // A failure here is caught by the isConnet test right after, which retries
                    // once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if(!redis.isConnet())
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        s.responseCode = "-2";
                        s.responseMessage = "System Update";

                        logger.Info("confirmTicket response : " + s.ToString());
                        return Ok(s);
                    }
                    else
                    {

                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                .SetPriority(CacheItemPriority.High)
                                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                .SetSize(1024);
                        // Storing the reconnected instance again restarts its cache expiration.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                
                tokenObj tokenObj = null;
                // A token that fails for this IP and channel ends the request with code 35 and a
                // message looked up in Redis.
                if (CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
                {
                    logger.Info("Authen token false");
                    s.responseCode = "35";
                    s.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, s.responseCode, language);

                    logger.Info("confirmTicket response : " + s.ToString());
                    return Ok(s);
                }
                

                // Argument order: id, code, money, note, status, codeGroup, the six display
                // values, gameId, channel, users, type.
                System.Data.DataSet respon = lotoDataAccess.paramUpdate(id, code, totalMmoney, note, status, codeGroup, oddOrEven,
                    lowOrHigh, front5, front3, back3, back2, gameId, channel, users, type);
                
                logger.Info("Call database comInsert success:");

                // Without a result row, the -1 "Err unknow" default is what gets returned.
                if (respon != null && respon.Tables[0].Rows.Count > 0)
                {
                    s.responseCode = respon.Tables[0].Rows[0]["status"].ToString();
                    s.responseMessage = respon.Tables[0].Rows[0]["msg"].ToString();
                }
                

            }
            catch (Exception lbex)
            {
                logger.Info("exception: " + lbex.ToString());

                // Any exception, including a body that is not a JSON object, becomes -2 with the
                // fixed "System upgrade" text.
                s.responseCode = "-2";
                s.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + s.ToString());
            return Ok(s);

        }


    }
}
