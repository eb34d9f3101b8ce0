/*
 * Produces a per-campaign totals report for a users value, a date range, a status and an isDefault
 * flag. The body is parsed, and empty filters become "-1". The Redis connection cached as "redis"
 * is reused or created, and reconnected once if it is down. The token is checked before
 * balanceDataAccess.reportTotalByCampaign runs. Each row of the first table becomes a
 * reportTotalByCampaign item in obj.list. The reply is always HTTP 200, with responseCode -2 for a
 * Redis failure or exception, 35 for a bad token and 0 for success.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;

using System.Collections.Generic;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult reportByCampaign([FromBody] object sendData)
        {
            // The body is passed through maskRequestToken before logging.
            logger.Info($"New request income reportByCampaign :" + maskRequestToken(sendData));

            ApiProcess.Models.balance.reportTotalByCampaignList obj = new ApiProcess.Models.balance.reportTotalByCampaignList();
            obj.responseCode = "-1";
            obj.responseMessage = "Err unknow";
            try
            {
                
                // sendData is an object, so its ToString output is parsed. A body that is not a
                // JSON object throws and yields -2.
                Newtonsoft.Json.Linq.JObject request = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                string users = Convert.ToString(request["users"]);
                string status = Convert.ToString(request["status"]);
                string isDefault = Convert.ToString(request["isDefault"]);

                string fromDate = Convert.ToString(request["fromDate"]);
                string toDate = Convert.ToString(request["toDate"]);

                // Each of the five filters becomes "-1" when empty. Missing keys have already
                // become "" through Convert.ToString. For example, a body with only users gives
                // status, fromDate, toDate and isDefault all "-1".
                if (String.IsNullOrEmpty(status)) status = "-1";
                if (String.IsNullOrEmpty(users)) users = "-1";
                if (String.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (String.IsNullOrEmpty(toDate)) toDate = "-1";
                if (String.IsNullOrEmpty(isDefault)) isDefault = "-1";

                string token = Convert.ToString(request["token"]);

                string channel = Convert.ToString(request["channel"]);

                string language = Convert.ToString(request["language"]);

                // language feeds only the error-message lookup, where "-1" stands in for no
                // language.
                if (String.IsNullOrEmpty(language)) language = "-1";

                //connecet to redis have to connect
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                // A null RemoteIpAddress throws here and is reported as -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;

                // The boolean result of TryGetValue decides whether a new connection is created,
                // rather than a null test on redis.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    // The entry expires after 2 minutes idle or 12 months at most. Its size of
                    // 1024 counts only when the cache has a size limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // This connect's result is not checked; the isConnet test below gives one
                    // retry.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A cached connection may have dropped since it was stored, so it is checked on
                // every request.
                if (!redis.isConnet())
                {
                    // If the single reconnect fails, the request ends with -2 and neither the
                    // token nor the database is touched.
                    if (!redis.connet())
                    {
                        logger.Info($"Connect to redis false");

                        obj.responseCode = "-2";
                        obj.responseMessage = "System Update";

                        logger.Info("confirmTicket response : " + obj.ToString());

                        return Ok(obj);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                .SetPriority(CacheItemPriority.High)
                                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                .SetSize(1024);

                        // Re-storing after a successful reconnect restarts the sliding window.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;
                // tokenObj is filled by ref but not used afterwards.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info($"Authen token false");

                    obj.responseCode = "35";
                    // The code 35 text comes from Redis for this channel and language.
                    obj.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, obj.responseCode, language);

                    logger.Info("confirmTicket response : " + obj.ToString());

                    return Ok(obj);
                }

                // The arguments are positional: users, fromDate, toDate, status, isDefault. This
                // differs from the order in which they were read from the body.
                DataSet dsRequest = ResfullApi.Models.balance.balanceDataAccess.reportTotalByCampaign(users, fromDate, toDate, status, isDefault);
                logger.Info($"Call database reportTotalByCampaign success:");

                // Success is set before the rows are read, so an empty table still returns 0 with
                // list unset.
                obj.responseCode = "0";
                obj.responseMessage = "Success";

                if (dsRequest != null & dsRequest.Tables[0].Rows.Count > 0)
                {
                    // Items are collected in a List and assigned to obj.list only after every row
                    // maps. If a row throws, no partial list is returned.
                    List<ApiProcess.Models.balance.reportTotalByCampaign> items = new List<ApiProcess.Models.balance.reportTotalByCampaign>();

                    for (int i = 0; i < dsRequest.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.balance.reportTotalByCampaign item = new ApiProcess.Models.balance.reportTotalByCampaign();
                        
                        // Columns are read by name. DBNull values become "", and a missing column
                        // throws, which turns the reply into -2.
                        item.seq = dsRequest.Tables[0].Rows[i]["SEQ"].ToString();
                        item.campaignId = dsRequest.Tables[0].Rows[i]["CAMPAIGN_ID"].ToString();
                        item.campaignName = dsRequest.Tables[0].Rows[i]["CAMPAIGN_NAME"].ToString();
                        item.priority = dsRequest.Tables[0].Rows[i]["PRIORITY"].ToString();
                        item.campaignType = dsRequest.Tables[0].Rows[i]["CAMPAIGN_TYPE"].ToString();
                        item.serviceType = dsRequest.Tables[0].Rows[i]["SERVICE_TYPE"].ToString();
                        item.serviceName = dsRequest.Tables[0].Rows[i]["SERVICE_NAME"].ToString();
                        item.totalView1 = dsRequest.Tables[0].Rows[i]["VIEW1"].ToString();
                        item.activation1 = dsRequest.Tables[0].Rows[i]["ACTIVATION1"].ToString();
                        item.totalView2 = dsRequest.Tables[0].Rows[i]["VIEW2"].ToString();
                        item.activation2 = dsRequest.Tables[0].Rows[i]["ACTIVATION2"].ToString();
                        item.success = dsRequest.Tables[0].Rows[i]["TOTAL_SUCCESS"].ToString();
                        item.fail = dsRequest.Tables[0].Rows[i]["TOTAL_FALISE"].ToString();

                        items.Add(item);
                    }

                    obj.list = items;
                }
            }
            catch (Exception ex)
            {
                // Any failure from parsing through row mapping is logged in full and answered as
                // -2 with HTTP 200.
                logger.Info("exception: " + ex.ToString());

                obj.responseCode = "-2";
                obj.responseMessage = "System upgrade";

            }

            logger.Info("Responase to web: " + obj.ToString());

            return Ok(obj);
        }
    }
}
