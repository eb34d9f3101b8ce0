/*
 * Serves a POST action that lists e-voucher records, filtered by date range, phone number, voucher
 * code and status. It reads the filters from JSON, replaces blanks with "-1", and obtains or
 * reconnects the Redis connection kept in the memory cache. After the token check, it maps each
 * row of the first result table into response.list. Once the query returns, the code is 0
 * "Success" whether or not there are rows. Redis failure gives -2, a rejected token gives 35, and
 * an exception before the query leaves the initial -1.
 */
using System;
using System.Data;
using System.Linq;

using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;

using Oracle.ManagedDataAccess.Client;

using CommonObj;
using CommonObj.model;
using CommonObj.common;
using ResfullApi.Models;
using ResfullApi.Models.bet;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsDetailEvoucher([FromBody] object sendData)
        {
            // Because the catch only logs, this initial code -1 is what the caller sees when an
            // exception occurs before any later code is set.
            lotoModel.detailEvoucherList response = new lotoModel.detailEvoucherList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI cmsDetailEvoucher: " + common.CommonFunction.maskSecrets(sendData.ToString()));

            string fromDate = string.Empty;
            string toDate = string.Empty;
            string msisdn = string.Empty;
            string evoucher = string.Empty;
            string token = string.Empty;
            string channel = string.Empty;
            string status = string.Empty;
            try
            {
                // Missing keys become empty strings through Convert.ToString and then "-1" below.
                // Token is the only field left without a default.
                var parData = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                token = Convert.ToString(parData["token"]);
                channel = Convert.ToString(parData["channel"]);
                fromDate = Convert.ToString(parData["fromDate"]);
                toDate = Convert.ToString(parData["toDate"]);
                msisdn = Convert.ToString(parData["msisdn"]);
                evoucher = Convert.ToString(parData["evoucher"]);
                status = Convert.ToString(parData["status"]);

                // Example: {"channel":"WEB","status":"1"} leaves fromDate, toDate, msisdn and
                // evoucher all "-1", while status stays "1".
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(evoucher)) evoucher = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(status)) status = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // A miss leaves redis null, so a new connection is built, connected and stored
                // under "redis".
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                      // Set cache entry size by extension method.
                      .SetSize(1024)
                      // Keep in cache for this time, reset time if accessed.
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      // Remove from cache after this time, regardless of access.
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      // Priority on removing when reaching size limit.
                      .SetPriority(CacheItemPriority.High)
                      ;

                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // This connect result is not checked; the isConnet test below retries once.
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect. If that fails, the request returns -2
                // without touching the database.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    var reconnectEntryOptions = new MemoryCacheEntryOptions()
                      .SetSize(1024)
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetPriority(CacheItemPriority.High)
                      ;
                    // Storing the reconnected object replaces the entry and restarts both of its
                    // expirations.
                    memoryCache.Set("redis", redis, reconnectEntryOptions);
                }

                // This checkToken overload takes no tokenObj, so only its pass or fail result
                // matters here.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // No language field is read by this action, so the message is looked up with
                    // the language fixed at "0".
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, "0");
                    logger.Info("cmsDetailEvoucher response : " + response.ToString());
                    return Ok(response);
                }
                DataSet ds = lotoDataAccess.THAILAN_CMS_DETAIL_EVOUCHER(fromDate, toDate, msisdn, evoucher, status);
                // The success text is the literal "Success" rather than a Redis lookup.
                response.responseCode = "0";
                response.responseMessage = "Success";

                logger.Info("Call database THAILAN_CMS_DETAIL_EVOUCHER success:");
                // With a null DataSet or no rows, list stays unset and the success response is
                // still returned. A DataSet without tables throws here and ends with -1.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.list = new lotoModel.detailEvoucherObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        lotoModel.detailEvoucherObj tmp = new lotoModel.detailEvoucherObj();

                        tmp.stt = ds.Tables[0].Rows[i]["stt"].ToString();
                        tmp.msisdn = ds.Tables[0].Rows[i]["msisdn"].ToString();
                        tmp.evoucher = ds.Tables[0].Rows[i]["evoucher"].ToString();
                        tmp.money = ds.Tables[0].Rows[i]["money"].ToString();
                        tmp.status = ds.Tables[0].Rows[i]["status"].ToString();
                        // The e_expire_date column feeds expireDate and update_date feeds
                        // sendDate; all values are copied as text.
                        tmp.expireDate = ds.Tables[0].Rows[i]["e_expire_date"].ToString();
                        tmp.createDate = ds.Tables[0].Rows[i]["create_date"].ToString();
                        tmp.sendDate = ds.Tables[0].Rows[i]["update_date"].ToString();
                        response.list[i] = tmp;
                    }
                }
                return Ok(response);

            }
            catch (Exception ex)
            {
                // The exception is only logged. One thrown before the query leaves code -1, while
                // one thrown while reading rows leaves code 0 with the list partly filled.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }
            logger.Info("confirmTicket response : " + response.ToString());
            return Ok(response);
        }
    }
}
