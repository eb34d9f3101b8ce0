/*
 * Handles a request that updates one service-add record identified by id. Each request field is
 * read by parsing the body again, and missing fields default to an empty string, "-1" or "0". The
 * Redis connection cached under "redis" is reused or created, and the token is checked before the
 * update runs. The response code and message are taken from the status and msg columns of the
 * first row the database returns.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using CommonObj.model;
using log4net;
using CommonObj.common;
using ResfullApi.Models.balance;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult svAddUpdate([FromBody] object sendData)
        {
            // Only a fixed message is logged on entry; the request body, including its token, is
            // not written to the log here.
            logger.Info("New request income companyGetList");
            Response myRes = new Response();
            myRes.responseCode = "-1";
            myRes.responseMessage = "Err unknow";
            try
            {
                // Every field parses the whole body twice, once for the null test and once for the
                // value. The 13 fields read in this method therefore cost 26 parses per request,
                // and a body that is not valid JSON throws on the first one.
                String balanceId = JObject.Parse(sendData.ToString())["id"]!= null ? Convert.ToString(JObject.Parse(sendData.ToString())["id"]) : "-1";
                String code = JObject.Parse(sendData.ToString())["code"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["code"]) : "";
                String name = JObject.Parse(sendData.ToString())["name"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["name"]) : "";
                String addType = JObject.Parse(sendData.ToString())["addType"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["addType"]) : "";
                String numberDisplay = JObject.Parse(sendData.ToString())["numberDisplay"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["numberDisplay"]) : "";
                String priority = JObject.Parse(sendData.ToString())["priority"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["priority"]) : "";
                String serviceId = JObject.Parse(sendData.ToString())["serviceId"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["serviceId"]) : "";
                String note = JObject.Parse(sendData.ToString())["note"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["note"]) : "";
                String type = JObject.Parse(sendData.ToString())["type"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["type"]) : "";
                // The JSON key "users" is held in the variable add and passed to the update as the
                // acting user.
                String add = JObject.Parse(sendData.ToString())["users"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["users"]) : "";

                // id and users default to "-1" and type to "0"; the other fields stay empty
                // strings when absent.
                if (string.IsNullOrEmpty(balanceId)) balanceId = "-1";
                if (string.IsNullOrEmpty(type)) type = "0";
                if (string.IsNullOrEmpty(add)) add = "-1";




                String token = JObject.Parse(sendData.ToString())["token"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["token"]) : "";
                String channel = JObject.Parse(sendData.ToString())["channel"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["channel"]) : "";
                String language = JObject.Parse(sendData.ToString())["language"] != null ? Convert.ToString(JObject.Parse(sendData.ToString())["language"]) : "";
                if (string.IsNullOrEmpty(language)) language = "-1";
                String REDIS_IP_Conf = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String REDIS_PORT_Conf = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String REDIS_PASS_Conf = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // Unlike the sibling actions, this checks TryGetValue's result rather than testing
                // redis for null.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    // Absolute expiration - the time relative to now when the cache entry should be evicted.
                     .SetAbsoluteExpiration(new DateTimeOffset(DateTime.Now.AddMonths(12))) // put cache in 12 months
                                                                                             // Priority on removing when reaching size limit (memory pressure)
                     .SetPriority(CacheItemPriority.High)
                     // Sliding expiration - the time relative to now that a cache entry will be evicted if not accessed.
                     // This essentially evicts the item approximately 2 minutes after it was last accessed.
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                            // Size - the size of this particular cache item.
                                            .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(REDIS_IP_Conf, REDIS_PORT_Conf, REDIS_PASS_Conf);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                if (!redis.isConnet())
                {

                    // One reconnect attempt is made; on failure the method returns "-2", otherwise
                    // execution falls through to re-cache the connection.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        myRes.responseCode = "-2";
                        myRes.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + myRes.ToString());
                        return Ok(myRes);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    // Absolute expiration - the time relative to now when the cache entry should be evicted.
                     .SetAbsoluteExpiration(new DateTimeOffset(DateTime.Now.AddMonths(12))) // put cache in 12 months
                                                                                             // Priority on removing when reaching size limit (memory pressure)
                     .SetPriority(CacheItemPriority.High)
                     // Sliding expiration - the time relative to now that a cache entry will be evicted if not accessed.
                     // This essentially evicts the item approximately 2 minutes after it was last accessed.
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                            // Size - the size of this particular cache item.
                                            .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                tokenObj tokenObj = null;
                // The update runs only for an accepted token; a rejection answers "35" with a
                // message read from Redis by channel and language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger,ref tokenObj))
                {
                    logger.Info("Authen token false");
                    myRes.responseCode = "35";
                    myRes.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, myRes.responseCode, language);
                    logger.Info("confirmTicket response : " + myRes.ToString());
                    return Ok(myRes);
                }




                // The argument order must match the data-access method, with the acting user
                // second to last and type last.
                DataSet data = balanceDataAccess.svAddUpdate(balanceId,code,name,addType,numberDisplay,priority,serviceId,note,add, type);
                logger.Info("Call database comInsert success:");
                if (data != null && data.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success svAddUpdate not null");
                    // Status and message are passed through exactly as the database returns them
                    // in the first row.
                    myRes.responseCode = data.Tables[0].Rows[0]["status"].ToString();
                    myRes.responseMessage = data.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    // No row back is reported as the generic "-1", since this method cannot tell
                    // whether the update happened.
                    logger.Info("Call database success svAddUpdate is null");
                    myRes.responseCode = "-1";
                    myRes.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a body that fails to parse, ends here as "-2".
                logger.Info("exception: " + ex.ToString());
                myRes.responseCode = "-2";
                myRes.responseMessage = "System upgrade";

            }
            // The final response is logged and always sent with HTTP 200; callers must read
            // responseCode to tell success from failure.
            logger.Info("Responase to web: " + myRes.ToString());
            return Ok(myRes);
        }




    }
}
