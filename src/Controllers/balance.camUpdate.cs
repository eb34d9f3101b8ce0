/*
 * Updates a campaign definition: about twenty string fields read from the JSON body are passed to
 * balanceDataAccess.camUpdate. Before that, the method makes sure the Redis connection cached
 * under the key "redis" is connected and validates the caller's token through it. Only id, type,
 * numberDisplay, addType, users and language get defaults, and the rest pass through as sent. The
 * status and msg of the first returned row become the response, a failed token check returns 35,
 * and any exception or Redis failure returns -2.
 */
using System;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models;
using ResfullApi.Models.balance;
using CommonObj.model;


namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camUpdate([FromBody] Object sendData)
        {
            // Unlike the other balance endpoints, this entry log contains no request body, masked
            // or raw.
            logger.Info("New request income companyGetList");
            // The response starts as -1 / Err unknow, so an empty database result still gives a
            // defined reply.
            Response responseToAGW = new Response { responseCode = "-1", responseMessage = "Err unknow" };
            try
            {

                // A body that is not a JSON object throws here and ends in the catch with -2.
                JObject rootRequest = JObject.Parse(sendData.ToString());

                string id = Convert.ToString(rootRequest["id"]);

                string code = Convert.ToString(rootRequest["code"]);

                string name = Convert.ToString(rootRequest["name"]);
                string fromDate = Convert.ToString(rootRequest["fromDate"]);
                string toDate = Convert.ToString(rootRequest["toDate"]);
                string fromHour = Convert.ToString(rootRequest["fromHour"]);
                string toHour = Convert.ToString(rootRequest["toHour"]);
                string rule = Convert.ToString(rootRequest["rule"]);
                string priority = Convert.ToString(rootRequest["priority"]);
                string balanceId = Convert.ToString(rootRequest["balanceId"]);
                string expireDateId = Convert.ToString(rootRequest["expireDateId"]);
                string status = Convert.ToString(rootRequest["status"]);
                string note = Convert.ToString(rootRequest["note"]);
                string type = Convert.ToString(rootRequest["type"]);
                string numberDisplay = Convert.ToString(rootRequest["numberDisplay"]);
                string addType = Convert.ToString(rootRequest["addType"]);
                string title = Convert.ToString(rootRequest["title"]);
                string isDefault = Convert.ToString(rootRequest["isDefault"]);
                string isMyservice = Convert.ToString(rootRequest["isMyservice"]);
                // code, name, dates, hours, rule, priority, balanceId, expireDateId, status, note,
                // title, isDefault and isMyservice get no defaults. An absent field reaches the
                // database as null or empty.
                string users = Convert.ToString(rootRequest["users"]);

                //---begin------------------------ Request logic 

                if (string.IsNullOrEmpty(id))
                    id = "-1";

                // Defaults differ by field: id and users become "-1", type "0", numberDisplay and
                // addType "1". For example, a body without type or addType sends "0" and "1".
                if (string.IsNullOrEmpty(type))
                    type = "0";

                if (string.IsNullOrEmpty(numberDisplay))
                    numberDisplay = "1";

                if (string.IsNullOrEmpty(addType))
                    addType = "1";

                if (string.IsNullOrEmpty(users))
                    users = "-1";

                string token = Convert.ToString(rootRequest["token"]);
                string channel = Convert.ToString(rootRequest["channel"]);
                string language = Convert.ToString(rootRequest["language"]);

                // language is used only for the error-text lookup below and is not sent to
                // camUpdate.
                if (string.IsNullOrEmpty(language))
                    language = "-1";

                var redisip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisport = Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redispass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // Only the key's absence is tested here. An existing entry is used as stored, and
                // its connection state is checked next.
                if (!memoryCache.TryGetValue("redis", out redis))
                {

                    // Set cache options.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                    redis = new redisConnection(redisip, redisport, redispass);
                    // This connect result is ignored; the isConnet test below retries once and
                    // returns -2 if that fails.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // The same test also catches a cached connection that dropped after it was stored.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseToAGW.responseCode = "-2";
                        responseToAGW.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responseToAGW.ToString());
                        return Ok(responseToAGW);
                    }
                    else
                    {
                        // Set cache options.
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                        // Save data in cache.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }//end                  

                //--------------- Check token  
                tokenObj tokenObj = null;

                // The token is validated in Redis with the caller's IP and channel. tokenObj is
                // filled by reference but not read later.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {

                    logger.Info("Authen token false");
                    responseToAGW.responseCode = "35";
                    // The text for code 35 comes from Redis by channel and language, with "-1" as
                    // the language when none was sent.
                    responseToAGW.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responseToAGW.responseCode, language);
                    logger.Info("confirmTicket response : " + responseToAGW.ToString());
                    return Ok(responseToAGW);

                }

                //-------------------- Call store get Data
                var ds_regist = balanceDataAccess.camUpdate(id, code, name, fromDate, toDate, fromHour, toHour, rule, priority, balanceId, expireDateId, status, note, users, type, numberDisplay, addType, title, isDefault, isMyservice);
                // The camUpdate call above receives users but neither channel nor language.
                // Because all its arguments are strings, their order must match its parameters
                // exactly.
                logger.Info("Call database comInsert success:");

                // Only row 0 of the first table is read; its status and msg columns are copied as
                // text.
                if (ds_regist != null && ds_regist.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success ds_regist not null");
                    responseToAGW.responseCode = ds_regist.Tables[0].Rows[0]["status"].ToString();
                    responseToAGW.responseMessage = ds_regist.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    responseToAGW.responseCode = "-1";
                    responseToAGW.responseMessage = "Err unknow";

                }

            }
            catch (Exception e)
            {
                // Any failure, from parsing to the database call, is logged in full and reported
                // as -2.
                logger.Info("exception: " + e.ToString());
                responseToAGW.responseCode = "-2";
                responseToAGW.responseMessage = "System upgrade";

            }
            logger.Info("Responase to web: " + responseToAGW.ToString());
            return Ok(responseToAGW);
        }
    }
}
