/*
 * Returns blacklist entries filtered by msisdn, type, campaignId and users, and supplies a helper
 * that hides the token in log output. The action follows the same order as the other balance
 * actions: defaults for missing fields, then the Redis connection cached under "redis", then the
 * token check, and only then the blackGettList query. Rows of the first table become
 * blackListGetList items. maskTokenForLog is used for the incoming-request log line, so when the
 * body parses as JSON its token value is not written out.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using ApiProcess.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using log4net;
using log4net.Config;
using Microsoft.Extensions.Hosting;
using System.Net.Http;
using System.Net.Http.Headers;
using ResfullApi.Models;
using CommonObj.model;
using CommonObj.common;
namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult blacklistGetList([FromBody] object sendData)
        {
            // The body is logged through maskTokenForLog below, which replaces the token value
            // with *** before it is written.
            logger.Info("New request income blacklistGetList :" + maskTokenForLog(sendData));
            ApiProcess.Models.balance.blackListGetListArr response = new ApiProcess.Models.balance.blackListGetListArr();

            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            try
            {
                // If the body text is not a JSON object, Parse throws and the catch block answers
                // -2.
                JObject jsonMsg = JObject.Parse(sendData.ToString());
                String token = Convert.ToString(jsonMsg["token"]);
                String msisdn = Convert.ToString(jsonMsg["msisdn"]);
                String type = Convert.ToString(jsonMsg["type"]);
                String serviceId = Convert.ToString(jsonMsg["serviceId"]);
                String campaignId = Convert.ToString(jsonMsg["campaignId"]);
                String users = Convert.ToString(jsonMsg["users"]);
                // Missing or empty filters are sent as "-1"; a body carrying only msisdn passes
                // type, campaignId and users as "-1".
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";

                String channel = Convert.ToString(jsonMsg["channel"]);
                String language = Convert.ToString(jsonMsg["language"]);
                // language defaults to "-1" for the error-text lookup; channel is used as read.
                if (string.IsNullOrEmpty(language)) language = "-1";

                String RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                redisConnection redis;
                // This is the same key the other balance actions use, so they all share one
                // connection object.
                string key = "redis";
                memoryCache.TryGetValue(key, out redis);
                if (redis == null)
                {
                    // Key not in cache, so get data.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);

                    // Save data in cache.
                    redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                    // A failed connect here is still cached; the isConnet check below retries it
                    // once.
                    redis.connet();
                    memoryCache.Set(key, redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // If the single reconnect fails, the request ends with -2 before the token or
                    // database is touched.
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
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetPriority(CacheItemPriority.High)
                      .SetSize(1024);
                        // Storing the entry again after a reconnect refreshes its expiry options.
                        memoryCache.Set(key, redis, cacheEntryOptions);


                    }
                }
                tokenObj tokenObj = null;
                // The client IP is read inline; a null RemoteIpAddress throws here and ends in the
                // -2 catch.
                if (!CommonFunction.checkToken(HttpContext.Connection.RemoteIpAddress.ToString(), token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                // The filters are passed in the order msisdn, type, campaignId, users.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.blackGettList(msisdn, type, campaignId, users);
                logger.Info("Call database blackGettList success:");
                // Success is set before the rows are read, so a query with no matches returns 0
                // with list unset.
                response.responseCode = "0";
                response.responseMessage = "Success";

                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    response.list = new ApiProcess.Models.balance.blackListGetList[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.balance.blackListGetList dataRow = new ApiProcess.Models.balance.blackListGetList();
                        dataRow.id = ds.Tables[0].Rows[i]["ID"].ToString();
                        dataRow.msisdn = ds.Tables[0].Rows[i]["msisdn"].ToString();
                        dataRow.type = ds.Tables[0].Rows[i]["type"].ToString();
                        // The response's campaignId is filled from the SV_ID column, and sysdate
                        // from VSYSDATE.
                        dataRow.campaignId = ds.Tables[0].Rows[i]["SV_ID"].ToString();
                        dataRow.sysdate = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        dataRow.users = ds.Tables[0].Rows[i]["USERS"].ToString();
                        dataRow.campaignName = ds.Tables[0].Rows[i]["campaign_name"].ToString();


                        response.list[i] = dataRow;
                    }
                }

            }
            catch (Exception e)
            {
                logger.Info("exception: " + e.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }

        /// <summary>
        /// Returns the request as compact one-line JSON with the token value replaced; for example,
        /// {"token":"abc","users":"u1"} becomes {"token":"***","users":"u1"}. A null input gives an
        /// empty string.
        /// </summary>
        private static string maskTokenForLog(object sendData)
        {
            if (sendData == null) return "";
            try
            {
                JObject logMsg = JObject.Parse(sendData.ToString());
                // Only an existing token property is overwritten; a body without one gets no token
                // key added.
                if (logMsg["token"] != null) logMsg["token"] = "***";
                return logMsg.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception)
            {
                // When the text cannot be parsed as a JSON object, the raw text is returned
                // unchanged, so the log line still shows the body.
                return sendData.ToString();
            }
        }
 }
}
