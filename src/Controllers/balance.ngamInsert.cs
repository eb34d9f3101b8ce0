/*
 * Inserts a record through balanceDataAccess.ngamInsert from a JSON request body, behind the same
 * Redis and token gate as the other balance actions. The body is logged with the token value
 * masked by an inline regular expression, and its fields are read and partly defaulted. A
 * redisConnection shared through memoryCache under "redis" is then reused, created or reconnected
 * before CommonFunction.checkToken runs. The reply is "0" / "Success" whenever ngamInsert returns
 * without throwing, since the returned DataSet is not examined; "35" marks a rejected token and
 * "-2" a Redis or exception failure.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Data;
using System.Net.Http;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult ngamInsert([FromBody] object sendData)
        {
            // The pattern keeps "token": and its opening quote and replaces the value up to the
            // closing quote, so {"token": "abc"} is logged as {"token": "***"}; a token sent as a
            // non-string value is logged as is.
            logger.Info("New request income balanceInsert :" + System.Text.RegularExpressions.Regex.Replace(sendData.ToString(), "(\"token\"\\s*:\\s*\")[^\"]*\"", "$1***\""));
            CommonObj.model.Response resObj = new CommonObj.model.Response();
            resObj.responseCode = "-1";
            resObj.responseMessage = "Err unknow";
            try
            {
                // A body that is not a JSON object throws here and the catch answers -2.
                dynamic request = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                string name = Convert.ToString(request["name"]);
                string serviceId = Convert.ToString(request["serviceId"]);
                string serviceAddId = Convert.ToString(request["serviceAddId"]);
                string message = Convert.ToString(request["message"]);
                string fromDate = Convert.ToString(request["fromDate"]);
                string toDate = Convert.ToString(request["toDate"]);
                string percent = Convert.ToString(request["percent"]);
                string addType = Convert.ToString(request["addType"]);
                string users = Convert.ToString(request["users"]);
                // Only serviceId, serviceAddId, percent and users get defaults, with percent set
                // to "0"; name, message, the dates and addType reach the database as sent or
                // empty.
                if (String.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (String.IsNullOrEmpty(serviceAddId)) serviceAddId = "-1";
                if (String.IsNullOrEmpty(percent)) percent = "0";
                if (String.IsNullOrEmpty(users)) users = "-1";
                string token = Convert.ToString(request["token"]);
                string channel = Convert.ToString(request["channel"]);
                string language = Convert.ToString(request["language"]);
                if (String.IsNullOrEmpty(language)) language = "-1";
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // Request.HttpContext is the same context as HttpContext; a missing remote address
                // makes ToString throw into the catch.
                string IP = Request.HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                bool isFoundRedis = memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // TimeSpan.FromMinutes(3 - 1) gives the same 2-minute sliding window as the
                    // other actions, under a 12-month absolute cap and a size of 1024 units.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                               .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                               .SetPriority(CacheItemPriority.High)
                               .SetSlidingExpiration(TimeSpan.FromMinutes(3 - 1))
                                .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // The connection gets one reconnect attempt; on failure the request returns -2
                    // without checking the token.
                    bool isConnectRedis = redis.connet();
                    if (!isConnectRedis)
                    {
                        logger.Info("Connect to redis false");
                        resObj.responseCode = "-2";
                        resObj.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + resObj.ToString());
                        return Ok(resObj);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                               .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                               .SetPriority(CacheItemPriority.High)
                               .SetSlidingExpiration(TimeSpan.FromMinutes(3 - 1))
                                .SetSize(1024);
                        // Setting the entry again after a successful reconnect restarts its
                        // expiration.
                        memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, cacheEntryOptions);
                    }
                }
                CommonObj.model.tokenObj tokenObj = null;
                if (!CommonObj.common.CommonFunction.checkToken(IP, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resObj.responseCode = "35";
                    resObj.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, resObj.responseCode, language);
                    logger.Info("confirmTicket response : " + resObj.ToString());
                    return Ok(resObj);
                }
                // Arguments run name, serviceId, message, fromDate, toDate, percent, addType,
                // users.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.ngamInsert(name, serviceId, message, fromDate, toDate, percent,
                              addType, users);
                 logger.Info("Call database balInsert success:");
                // Success is reported because the call returned, without reading any rows.
                resObj.responseCode = "0";
                resObj.responseMessage = "Success";
            }
            catch (Exception ex)
            {
                logger.Info("exception: " + ex.ToString());
                resObj.responseCode = "-2";
                resObj.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + resObj.ToString());
            return Ok(resObj);
        }

    }
}
