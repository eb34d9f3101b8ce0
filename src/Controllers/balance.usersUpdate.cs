/*
 * Updates an existing user for an admin caller. The body is parsed once as a dynamic JObject, and
 * the pasword value is encrypted. Defaults are filled in for id, type and language. The action
 * shares the Redis connection cached under "redis" with usersInsert, reconnecting and re-caching
 * it when it has dropped. The token must pass checkToken and be of type "LOGIN_ADMIN" before
 * balanceDataAccess.usersUpdate runs with the token's user as the acting user. The first result
 * row's status and msg become the answer, and any exception gives "-2".
 */
using log4net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// Always returns HTTP 200. The code is "-2" for a Redis failure or exception and "35" for
        /// a token failure. Otherwise it is the database status, or "-1" when no row is returned.
        /// </summary>
        public IActionResult usersUpdate([FromBody] object sendData)
        {
            logger.Info("New request income companyGetList");
            CommonObj.model.Response response = new CommonObj.model.Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            try
            {
                // Parsed once; each field below is read through dynamic member access on this
                // object.
                dynamic data = JObject.Parse(sendData.ToString());
                String strid = Convert.ToString(data.id);
                String struserName = Convert.ToString(data.userName);
                // The password is encrypted before it reaches the database layer, the same way as
                // in usersInsert.
                String strpasword =  CustomEncryption.Encrypt(Convert.ToString(data.pasword)).ToString();
                String strrole  = Convert.ToString(data.role);
                String strcontryCode = Convert.ToString(data.contryCode);
                String strisLock = Convert.ToString(data.isLock);
                String strtimeLock= Convert.ToString(data.timeLock);
                String strtotalFalse = Convert.ToString(data.totalFalse);
                String strnote  = Convert.ToString(data.note);
                String strtype = Convert.ToString(data.type);

                // Fallbacks: id "-1", type "0", language "-1". Channel and the other fields are
                // passed on as read.
                if (string.IsNullOrEmpty(strid)) strid = "-1";
                if (string.IsNullOrEmpty(strtype)) strtype = "0";
                String token = Convert.ToString(data.token);
                String strchannel = Convert.ToString(data.channel);
                String strlanguage = Convert.ToString(data.language);
                if (string.IsNullOrEmpty(strlanguage)) strlanguage = "-1";
                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // A cache miss leaves redis null, and that null is the test used below.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // Same expiration rules as usersInsert: 12 months absolute, 2 minutes sliding,
                    // so an idle connection is rebuilt after two minutes.
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection may have dropped; one reconnect attempt is made before the
                // request gives up with "-2".
                if (!redis.isConnet())
                {
                    //reconnect to redis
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
                        //cap nhat lai cache
                        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                    .SetPriority(CacheItemPriority.High)
                                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                    .SetSize(1024);
                        // Storing the entry again after a reconnect restarts its expiration
                        // windows.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }

                }
                // checkToken fills this through the ref parameter.
                CommonObj.model.tokenObj tokenObj = null;
                if (!CommonObj.common.CommonFunction.checkToken(clientIp,token,strchannel,redis,logger,ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // The error text comes from Redis, looked up by channel, code and language.
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, strchannel, response.responseCode,strlanguage);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                // Only tokens of type "LOGIN_ADMIN" may update users; any other type gets "35".
                if (tokenObj.type != "LOGIN_ADMIN")
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, strchannel, response.responseCode,strlanguage);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }

                // tokenObj.users is the acting user, and strtype is passed last, after it.
                System.Data.DataSet ds = ResfullApi.Models.balance.balanceDataAccess.usersUpdate(strid, struserName, strpasword, strrole, strcontryCode, strisLock, strtotalFalse, strtimeLock, strnote, tokenObj.users, strtype);
                logger.Info("Call database comInsert success:");

                // Only the first row of the first table is read. A DataSet with no tables throws
                // here, and the catch turns that into "-2".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }
            }
            catch (Exception ex)
            {

                // Parse, configuration and database failures all become "-2" with a fixed message.
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
