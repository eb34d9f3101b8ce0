/*
 * Returns a per-campaign report listing each campaign's codes, dates, status and registration
 * counts. The body is parsed through a dynamic JObject, the Redis connection cached as "redis" is
 * reused or reconnected once, and the token is checked. After that,
 * balanceDataAccess.reportByCampaign is called, and each row of its first table is copied into a
 * reportByCampaign element of responseToClient.list. Every reply is HTTP 200, with -2 for a Redis
 * failure or exception, 35 for a rejected token and 0 for success.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using log4net;
using Newtonsoft.Json.Linq;
using CommonObj.model;
using CommonObj.common;
using ResfullApi.Models;
using System.Data;
using Microsoft.CSharp.RuntimeBinder;
using System.Net.Http;
using Microsoft.Extensions.Caching.Memory;
using System.Net.Http.Headers;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult reportByCampaign_kodung([FromBody] object sendData)
        {
            // This uses the same log text as the reportByCampaign action, so the two cannot be
            // told apart in the log by this line alone.
            logger.Info("New request income reportByCampaign :" + maskRequestToken(sendData));
            ApiProcess.Models.balance.reportByCampaignList responseToClient = new Models.balance.reportByCampaignList();
            responseToClient.responseCode = "-1";
            responseToClient.responseMessage = "Err unknow";
            try
            {
                // Because obj is dynamic, each index and each Convert.ToString call below is bound
                // at runtime. A missing key still converts to "".
                dynamic obj = JObject.Parse(sendData.ToString());
                string language = Convert.ToString(obj["language"]);
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);
                // Locals take the JSON keys in brackets, not the keys their names suggest. cp
                // holds "status", requestId holds "users", service holds "fromDate" and
                // serviceType holds "toDate".
                string cp = Convert.ToString(obj["status"]);
                string requestId = Convert.ToString(obj["users"]);
                string service = Convert.ToString(obj["fromDate"]);
                string serviceType = Convert.ToString(obj["toDate"]);
                // All four filters and language become "-1" when empty. Token and channel are left
                // as sent.
                if(string.IsNullOrEmpty(cp)) cp = "-1";
                if(string.IsNullOrEmpty(requestId)) requestId="-1";
                if(string.IsNullOrEmpty(service)) service="-1";
                if(string.IsNullOrEmpty(serviceType))serviceType = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";
                // If RemoteIpAddress is null, ToString throws and the catch block returns -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                string ipRedis = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string portRedis = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string passwordRedis = Common.GetValuesAppSetting("webConfig", "RedisPass");

                redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);// get connect redis

                // A miss on "redis" leaves redis null, so a new connection is built and cached for
                // the other balance actions too.
                if (redis == null)
                {
                    var cacheEntryOptions1 = new MemoryCacheEntryOptions()
                               .SetSlidingExpiration(TimeSpan.FromMinutes(2))// gian cach thoi gian reset data cache
                               .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                               .SetPriority(CacheItemPriority.High)
                               .SetSize(1024);
                    redis = new redisConnection(ipRedis, portRedis, passwordRedis);
                    // The first connect's outcome is ignored; the isConnet check below retries
                    // once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions1);
                }
                if (!redis.isConnet())// check ket noi redis
                {
                    // A failed reconnect ends the request with -2 before the token or database is
                    // used.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseToClient.responseCode = "-2";
                        responseToClient.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responseToClient.ToString());
                        return Ok(responseToClient);
                    }
                    else
                    {
                        var cacheEntryOptions1 = new MemoryCacheEntryOptions()
                              .SetSlidingExpiration(TimeSpan.FromMinutes(2))// gian cach thoi gian reset data cache
                              .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                              .SetPriority(CacheItemPriority.High)
                              .SetSize(1024);
                        // Re-storing the reconnected object resets its sliding expiration.
                        memoryCache.Set("redis", redis, cacheEntryOptions1);
                    }
                }
                tokenObj tokenObj = null;
                // tokenObj is filled by ref but not read in this action.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    responseToClient.responseCode = "35";
                    // The code 35 message is resolved from Redis for this channel and language.
                    responseToClient.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responseToClient.responseCode, language);
                    logger.Info("confirmTicket response : " + responseToClient.ToString());
                    return Ok(responseToClient);
                }
                //end check token
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.reportByCampaign(requestId, cp, service, serviceType);
                logger.Info("Call database reportByCampaign success:");
                // Success is set before mapping, so an empty table returns 0 with list unset.
                responseToClient.responseCode = "0";
                responseToClient.responseMessage = "Success";
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // The array length equals the row count, so row i lands in list[i]; for
                    // example, 2 rows fill list[0] and list[1].
                    responseToClient.list = new Models.balance.reportByCampaign[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        Models.balance.reportByCampaign response = new Models.balance.reportByCampaign();
                        // Columns are read by name. DBNull values become "", and a missing column
                        // throws, which makes the whole reply -2.
                        response.seq = ds.Tables[0].Rows[i]["SEQ"].ToString();
                        response.code = ds.Tables[0].Rows[i]["CAM_CODE"].ToString();
                        response.name = ds.Tables[0].Rows[i]["CAM_NAME"].ToString();
                        response.priority = ds.Tables[0].Rows[i]["CAM_PRIORITY"].ToString();
                        response.ruleAdd = ds.Tables[0].Rows[i]["CAM_RULE_ADD"].ToString();
                        response.addType = ds.Tables[0].Rows[i]["CAM_ADD_TYPE"].ToString();
                        response.createDate = ds.Tables[0].Rows[i]["CAM_DATE_CREATED"].ToString();
                        response.fromDate = ds.Tables[0].Rows[i]["CAM_FROM_DATE"].ToString();
                        response.toDate = ds.Tables[0].Rows[i]["CAM_TO_DATE"].ToString();
                        response.status = ds.Tables[0].Rows[i]["CAM_STATUS"].ToString();
                        response.serviceCode = ds.Tables[0].Rows[i]["S_CODE"].ToString();
                        response.serviceName = ds.Tables[0].Rows[i]["S_NAME"].ToString();
                        response.totalView = ds.Tables[0].Rows[i]["TOTAL_VIEW"].ToString();
                        response.activation = ds.Tables[0].Rows[i]["ACTIVATION"].ToString();
                        response.success = ds.Tables[0].Rows[i]["REGIST_SUCCESS"].ToString();
                        response.fail = ds.Tables[0].Rows[i]["REGIST_FAIL"].ToString();
                                             
                        responseToClient.list[i] = response;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with their full text and answered as -2 with HTTP 200.
                logger.Info("exception: " + e.ToString());
                responseToClient.responseCode = "-2";
                responseToClient.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + responseToClient.ToString());
            return Ok(responseToClient);
        }
    }
}
