/*
 * Serves a POST that looks up subscriber records by subId and msisdn for the CMS. It shares the
 * cached error-lookup settings and configured key with the other actions, logs only subId and
 * msisdn from the request, and defaults empty inputs to "-1". Inside the try it requires a Redis
 * connection, a valid token for the client IP and channel, and a matching decrypted key, and it
 * returns early with -2, 35 or -3 when one of these fails. The rows of the first table from
 * cmsSearMsisdn are copied into listSeachMsisdn.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ApiProcess.Models.bet;
using CommonObj.common;
using Oracle.ManagedDataAccess.Client;
using log4net;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsSearMsisdn([FromBody] dynamic sendData)
        {
            // All three start empty and are filled either from the shared memory cache or, on a
            // miss, from app settings.
            string urlPostGetErrCodeMessage = string.Empty, keyPostGetErrCodeMessage = string.Empty, _keyConfig = string.Empty;
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            // An empty cached value is treated as a miss, so a blank setting is read again on
            // every request.
            if (String.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // Entries expire 2 minutes after the last read or 5 minutes after being stored,
                // whichever comes first. For example, an entry stored at minute 0 and read every
                // minute still ends at minute 5.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);

                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (String.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);

                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (String.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);

                // This is the value the decrypted request key must match.
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // Each path below replaces this initial -1 code and message.
            cmsSearchMsisdnList obj = new cmsSearchMsisdnList();
            obj.responseCode = "-1";
            obj.responseMessage = "Err unknow";
            // The body is parsed outside the try, so a body that is not JSON throws out of the
            // action instead of yielding -2.
            dynamic dataRequest = JObject.Parse(sendData.ToString());
            String subId = Convert.ToString(dataRequest["subId"]);
            String msisdn = Convert.ToString(dataRequest["msisdn"]);
            String key = Convert.ToString(dataRequest["key"]);
            // Only subId and msisdn are logged, so the token and key never reach the log from this
            // action. The values are logged before the "-1" defaults are applied.
            logger.Info("Request from UI getTotalWinnerByBet: subId=" + subId + ", msisdn=" + msisdn);

            // Empty search values become "-1". A search by msisdn alone sends subId="-1" to the
            // query.
            if (String.IsNullOrEmpty(subId))
            {
                subId = "-1";
            }
            if (String.IsNullOrEmpty(msisdn))
            {
                msisdn = "-1";
            }
            if (String.IsNullOrEmpty(key))
            {
                key = "-1";
            }

            string language = Convert.ToString(dataRequest["language"]);
            if (String.IsNullOrEmpty(language))
            {
                language = "0";
            }
            try
            {
                string token = Convert.ToString(dataRequest["token"]);
                // Unlike subId and msisdn, channel gets no "-1" default and goes to the token
                // check as read.
                string channel = Convert.ToString(dataRequest["channel"]);

                // Redis settings are read from app settings on every call, not through the cache.
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // A null RemoteIpAddress throws here, and the catch answers it with -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                
                redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
                
                // A connection failure returns -2 with a fixed text and no error-code lookup. Only
                // after a successful connect is the token checked.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    obj.responseCode = "-2";
                    obj.responseMessage = "System Update";
                    return Ok(obj);
                }
                // A token rejected for this IP and channel answers 35 before the key is examined.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    obj.responseCode = "35";
                    obj.responseMessage = "Check Authen false";
                    return Ok(obj);
                }

                // A missing key arrives as "-1". A mismatch answers -3 with the message from the
                // lookup, and an exception from Decrypt ends as -2.
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    obj.responseCode = "-3";
                    obj.responseMessage = Common.GetErrMessageFromErrCode(obj.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + obj.ToString());
                    return Ok(obj);
                }

                // Only the first table of the returned DataSet is used.
                System.Data.DataSet dataSetPrize = ResfullApi.Models.bet.balanceDataAccess.cmsSearMsisdn(subId, msisdn);
                logger.Info("Call database cmsSearMsisdn success:");
                // A null DataSet or an empty first table gives 1 "Nodata". A DataSet with no
                // tables throws at Tables[0] and ends as -2.
                if (dataSetPrize != null && dataSetPrize.Tables[0].Rows.Count > 0)
                {
                    obj.responseCode = "0";
                    obj.responseMessage = "Success";
                    // The array is sized to the row count so that row i fills slot i in query
                    // order. For 2 rows, the list gets slots 0 and 1.
                    obj.listSeachMsisdn = new cmsSearchMsisdn[dataSetPrize.Tables[0].Rows.Count];
                    for (int i = 0; i < dataSetPrize.Tables[0].Rows.Count; i++)
                    {
                        cmsSearchMsisdn obj1 = new cmsSearchMsisdn();
                        // Columns are read by name. DBNull becomes an empty string, and a missing
                        // column throws into the catch.
                        obj1.subId = dataSetPrize.Tables[0].Rows[i]["sub_id"].ToString();
                        obj1.msg = dataSetPrize.Tables[0].Rows[i]["msg"].ToString();
                        obj1.msisdn = dataSetPrize.Tables[0].Rows[i]["msisdn"].ToString();
                        obj1.lastLogin = dataSetPrize.Tables[0].Rows[i]["lastLogin"].ToString();
                        obj1.createDate = dataSetPrize.Tables[0].Rows[i]["createDate"].ToString();
                        obj1.note = dataSetPrize.Tables[0].Rows[i]["note"].ToString();
                        obj1.status = dataSetPrize.Tables[0].Rows[i]["status"].ToString();
                        obj1.lockDate = dataSetPrize.Tables[0].Rows[i]["lockDate"].ToString();
                        obj.listSeachMsisdn[i] = obj1;
                    }
                }
                else
                {
                    obj.responseCode = "1";
                    obj.responseMessage = "Nodata";
                }
            }
            catch (Exception e)
            {
                logger.Info("getResultOfTerm exception: " + e.ToString());
                obj.responseCode = "-2";
                obj.responseMessage = "System upgrade";
                // The fixed text set above is replaced here by the message the lookup returns for
                // -2.
                obj.responseMessage = Common.GetErrMessageFromErrCode(obj.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            // Every outcome is HTTP 200, and responseCode distinguishes success (0), no data (1)
            // and the failures.
            return Ok(obj);
        }
    }


}
