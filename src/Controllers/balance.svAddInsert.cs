/*
 * Handles a request that creates one service-add record. The JSON body is parsed and only code,
 * users and language get defaults. The Redis connection cached under "redis" is reused or created,
 * and the token is checked before the insert runs. The response code and message are copied
 * directly from the status and msg columns of the first row the database returns, so their values
 * are set by the database, not by this method.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using CommonObj.common;
using log4net;
using Microsoft.Extensions.Configuration;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using CommonObj.model;


namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult svAddInsert([FromBody] object sendData)
        {
            logger.Info("New request income balanceInsert :" + maskRequestToken(sendData));
            CommonObj.model.Response response = new CommonObj.model.Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            try
            {
                JObject objSend = JObject.Parse(sendData.ToString());
                // The JSON key "code" feeds accountNo and "name" feeds accountName, so the
                // variable names here differ from the request keys.
                string accountNo = Convert.ToString(objSend["code"]);
                string accountName = Convert.ToString(objSend["name"]);
                string addType = Convert.ToString(objSend["addType"]);
                string numberDisplay = Convert.ToString(objSend["numberDisplay"]);
                string priority = Convert.ToString(objSend["priority"]);
                string serviceId = Convert.ToString(objSend["serviceId"]);
                string note = Convert.ToString(objSend["note"]);
                string users = Convert.ToString(objSend["users"]);
                string token = Convert.ToString(objSend["token"]);
                string channel = Convert.ToString(objSend["channel"]);
                string language = Convert.ToString(objSend["language"]);

                // Only these three fields default to "-1"; the rest go to the insert as empty
                // strings when absent.
                if (string.IsNullOrEmpty(accountNo)) accountNo = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";


                string address = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //connect to redis
                CommonObj.common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // These options match the other actions: 2-minute sliding expiry, 12-month
                    // cap, high priority and a size of 1024 for a size-limited cache.
                    MemoryCacheEntryOptions options = new MemoryCacheEntryOptions()
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    redis = new CommonObj.common.redisConnection(address, port, pass);
                    redis.connet();
                    memoryCache.Set("redis", redis, options);
                }

                //check connect to redis
                if (!redis.isConnet())
                {
                    // A dropped connection gets one reconnect attempt; failure answers "-2" before
                    // any database work.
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
                        MemoryCacheEntryOptions options = new MemoryCacheEntryOptions()
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024,

                        };
                        memoryCache.Set("redis", redis, options);
                    }
                }
                tokenObj tokenObj = null;
                // The insert only runs once the token is accepted; otherwise the answer is "35"
                // with a message read from Redis.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }

                // The argument order must match the data-access method: code, name, addType,
                // numberDisplay, priority, serviceId, note, then the user.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.svAddInsert(accountNo, accountName,addType , numberDisplay, priority, serviceId, note, users);
                logger.Info("Call database svAddInsert success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success svAddInsert not null");
                    // Whatever the first row holds in status and msg is passed through verbatim as
                    // the response code and message.
                    response.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    // No row back means the outcome of the insert is unknown to this method, so
                    // the generic "-1" is returned.
                    logger.Info("Call database success svAddInsert is null");
                    response.responseCode = "-1";
                    response.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, Redis, the token check or the insert all end here as
                // "-2".
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }



    }
}
