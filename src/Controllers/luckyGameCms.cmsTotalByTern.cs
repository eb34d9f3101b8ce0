/*
 * Serves a POST that returns total rows for a channel, service, game and date range, each carrying
 * ID, start and end dates, result, status, money, money_win and rate. Like the other actions of
 * this partial class, it resolves the shared cached settings, parses the body, logs a cloned copy
 * with token and key masked, and defaults empty filters to "-1". It then requires a Redis
 * connection, a valid token and a matching decrypted key, in that order, before it calls
 * cmsTongHopTheoKyQuay and copies each row of its first table into a cmsTotalByTerm.
 */
using System;
using System.Data;
using System.Linq;
using ApiProcess.Models.bet;
using CommonObj;
using log4net.Repository.Hierarchy;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsTotalByTern([FromBody] dynamic sendData)
        {
            // These are filled from the shared memory cache, or from app settings on a miss, and
            // are used later for the error-message lookup and the key comparison.
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            // An empty value is a miss, so a blank setting is reloaded on each request.
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // Key not in cache, so get data.
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                // The entry is stored with a 2-minute sliding and a 5-minute absolute expiration,
                // so the value is read from app settings again at least every 5 minutes.
                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                // Key not in cache, so get data.
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                // Key not in cache, so get data.
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                // This is the configured key that the decrypted request key is compared with.
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                ;

                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // Each branch below overwrites this initial -1 code and message.
            cmsTotalByTermList responseObj = new cmsTotalByTermList();
            responseObj.responseCode = "-1";
            responseObj.responseMessage = "Err unknow";
            // The body is parsed outside the try, so a non-JSON body throws out of the action
            // instead of becoming -2.
            JObject obj = JObject.Parse(sendData.ToString());
            // The deep clone lets the log copy be masked while obj keeps the real token and key
            // for the checks below.
            JObject logObj = (JObject)obj.DeepClone();
            // The indexer returns null only for an absent property, so an explicit JSON null is
            // masked too, and absent fields are not added.
            if (logObj["token"] != null) logObj["token"] = "***";
            if (logObj["key"] != null) logObj["key"] = "***";
            logger.Info("Request from UI cmsTotalByTern: " + logObj.ToString());
            string channel = Convert.ToString(obj["channel"]);
            ;
            string serviceId = Convert.ToString(obj["serviceId"]);
            ;
            string gameId = Convert.ToString(obj["gameId"]);
            ;
            string fromDate = Convert.ToString(obj["fromDate"]);
            ;
            string toDate = Convert.ToString(obj["toDate"]);
            ;
            string key = Convert.ToString(obj["key"]);
            ;
            // Empty filters become "-1". A body without fromDate and toDate sends both as "-1" to
            // the query.
            if (string.IsNullOrEmpty(channel)) channel = "-1";
            if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            string language = Convert.ToString(obj["language"]);
            ;
            if (string.IsNullOrEmpty(language)) language = "0";
            try
            {
                string token = Convert.ToString(obj["token"]);
                // Redis settings come straight from app settings on each call, not through the
                // cache.
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // A null RemoteIpAddress throws here and ends in the catch as -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                common.redisConnection redis = new common.redisConnection(redisIp, redisPort, redisPass);
                // The same flag is reused for the token check. A failed connect returns -2 with a
                // fixed text and no error-code lookup.
                Boolean check = redis.connet();
                if (!check)
                {
                    logger.Info("Connect to redis false");
                    responseObj.responseCode = "-2";
                    responseObj.responseMessage = "System Update";
                    return Ok(responseObj);
                }

                // Token validation runs on the open Redis connection with the caller's IP and
                // channel. A rejection answers 35 before the key is looked at.
                check = common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                if (!check)
                {
                    logger.Info("Authen token false");
                    responseObj.responseCode = "35";
                    responseObj.responseMessage = "Check Authen false";
                    return Ok(responseObj);
                }

                // A missing key arrives as "-1". An exception from Decrypt is caught below as -2,
                // and a mismatch answers -3.
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    responseObj.responseCode = "-3";
                    responseObj.responseMessage =
                        ResfullApi.Models.Common.GetErrMessageFromErrCode(responseObj.responseCode, "0",
                            urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + responseObj.ToString());
                    return Ok(responseObj);
                }

                // Only the first table of the returned DataSet is read.
                DataSet ds = balanceDataAccess.cmsTongHopTheoKyQuay(channel, serviceId, gameId, fromDate, toDate);
                logger.Info("Call database param_get_list success:");
                // A null DataSet or an empty first table gives 1 "Nodata". A DataSet with no
                // tables throws at Tables[0] and ends as -2.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    responseObj.responseCode = "0";
                    responseObj.responseMessage = "Success";
                    // The array is sized to the row count so that row n fills slot n. With 4 rows,
                    // the list has slots 0 to 3 in query order.
                    responseObj.list = new cmsTotalByTerm[ds.Tables[0].Rows.Count];
                    for (int row = 0; row < ds.Tables[0].Rows.Count; ++row)
                    {
                        cmsTotalByTerm item = new cmsTotalByTerm();
                        // Columns are read by name. DBNull becomes an empty string, and a missing
                        // column throws into the catch as -2.
                        item.randomId = ds.Tables[0].Rows[row]["ID"].ToString();
                        item.startDate = ds.Tables[0].Rows[row]["DATE_START"].ToString();
                        item.endDate = ds.Tables[0].Rows[row]["DATE_END"].ToString();
                        item.result = ds.Tables[0].Rows[row]["RESULT"].ToString();
                        item.status = ds.Tables[0].Rows[row]["STATUS"].ToString();
                        item.money = ds.Tables[0].Rows[row]["money"].ToString();
                        item.moneyWin = ds.Tables[0].Rows[row]["money_win"].ToString();
                        item.rate = ds.Tables[0].Rows[row]["rate"].ToString();
                        responseObj.list[row] = item;
                    }
                }
                else
                {
                    responseObj.responseCode = "1";
                    responseObj.responseMessage = "Nodata";
                }
            }
            catch (Exception e)
            {
                // Any failure inside the try, whether from Redis, decryption, the query or the row
                // mapping, ends here.
                logger.Info("getResultOfTerm exception: " + e.ToString());
                responseObj.responseCode = "-2";
                responseObj.responseMessage = "System upgrade";
                // This replaces the fixed text just set with the message the lookup returns for
                // -2.
                responseObj.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(responseObj.responseCode,
                    "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }

            // All outcomes return HTTP 200, so clients must read responseCode.
            return Ok(responseObj);
        }
    }
}
