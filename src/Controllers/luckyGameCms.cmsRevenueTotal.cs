/*
 * Serves a POST that returns revenue totals per game for a channel, service, game and date range,
 * and defines the helper that masks credentials before the request is logged. The action resolves
 * three cached settings, logs the body through RedactRequestLog, parses it and defaults empty
 * filters to "-1". It then requires a Redis connection, a valid token for the client IP and
 * channel, and a request key that decrypts to the configured key, in that order, before it calls
 * the data layer. Each row of the first result table becomes one cmsTraficTotal.
 */
using CommonObj.common;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiProcess.Models.bet;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System;
using System.Data;
using System.Linq;
using Common = ResfullApi.Models.Common;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// summary of luckygame statistically
        /// </summary>
        [HttpPost]
        public IActionResult cmsRevenueTotal([FromBody] object sendData)
        {
            // These cache entries are shared with the other actions of this partial class, so
            // whichever action misses first reloads the value for all of them.
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            // An empty value counts as a miss, so a blank setting is reloaded from app settings on
            // every call.
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // An entry expires 2 minutes after its last read or 5 minutes after it was stored,
                // whichever comes first. For example, an entry stored at minute 0 and read every
                // minute still ends at minute 5.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                   .SetPriority(CacheItemPriority.High)
                   .SetSize(1024);
                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                   .SetPriority(CacheItemPriority.High)
                   .SetSize(1024);
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                   .SetPriority(CacheItemPriority.High)
                   .SetSize(1024);
                // This configured key is the value the decrypted request key is compared with
                // below.
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // Every branch below overwrites this initial -1 code and message.
            cmsTraficTotalList output = new cmsTraficTotalList();
            output.responseCode = "-1";
            output.responseMessage = "Err unknow";

            // The body is masked before it reaches the log. If it cannot be parsed, the log gets a
            // placeholder instead of the raw text.
            logger.Info("Request from UI cmsGetParamList: " + RedactRequestLog(sendData.ToString()));
            // This parse is outside the try, so invalid JSON throws out of the action rather than
            // becoming a -2 response.
            var requestData = JObject.Parse(sendData.ToString());
            var channel = Convert.ToString(requestData["channel"]);
            var serviceId = Convert.ToString(requestData["serviceId"]);
            var gameId = Convert.ToString(requestData["gameId"]);
            var fromDate = Convert.ToString(requestData["fromDate"]);
            var toDate = Convert.ToString(requestData["toDate"]);
            var key = Convert.ToString(requestData["key"]);

            // Empty filters become "-1". For example, a body with only channel and dates sends
            // serviceId and gameId as "-1" to cmsDoanhThuTongHop.
            if (string.IsNullOrEmpty(channel))
                channel = "-1";
            if (string.IsNullOrEmpty(serviceId))
                serviceId = "-1";
            if (string.IsNullOrEmpty(gameId))
                gameId = "-1";
            if (string.IsNullOrEmpty(fromDate))
                fromDate = "-1";
            if (string.IsNullOrEmpty(toDate))
                toDate = "-1";
            if (string.IsNullOrEmpty(key))
                key = "-1";

            string language = Convert.ToString(requestData["language"]);
            if (string.IsNullOrEmpty(language))
                language = "0";
            try
            {
                var token = Convert.ToString(requestData["token"]);
                // Redis settings are read from app settings on every call rather than through the
                // cache.
                var redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                var redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                var redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null, the exception is caught below and answered with -2.
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                var conntRedis = new redisConnection(redisIp, redisPort, redisPass);
                // A connection failure returns -2 with a fixed text and skips the error-code
                // lookup used on the other failure paths.
                if (conntRedis.connet() == false)
                {
                    logger.Info("Connect to redis false");
                    output.responseCode = "-2";
                    output.responseMessage = "System Update";
                    return Ok(output);
                }
                else
                {
                    // Token validation uses the open Redis connection and the caller's IP, so it
                    // can run only after connet succeeds. A failure answers 35 before the key is
                    // examined.
                    if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, conntRedis, logger))
                    {
                        logger.Info("Authen token false");
                        output.responseCode = "35";
                        output.responseMessage = "Check Authen false";
                        return Ok(output);
                    }
                }

                // A missing key reaches this point as "-1". An exception from Decrypt is caught
                // below as -2, and a mismatch answers -3.
                var keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    output.responseCode = "-3"; // Lỗi dữ liệu(-3)
                    output.responseMessage = Common.GetErrMessageFromErrCode(output.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + output.ToString());
                    return Ok(output);
                }

                // Only the first table of the returned DataSet is read.
                DataSet ds = balanceDataAccess.cmsDoanhThuTongHop(channel, serviceId, gameId, fromDate, toDate);
                logger.Info("Call database param_get_list success:");
                // A null DataSet or an empty first table gives 1 "Nodata". A DataSet without
                // tables throws at Tables[0] and ends as -2.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    output.responseCode = "0";
                    output.responseMessage = "Success";
                    // The array is sized to the row count so that row i fills slot i in query
                    // order.
                    output.list = new cmsTraficTotal[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        cmsTraficTotal ct = new cmsTraficTotal();
                        // Columns are read by name. DBNull becomes an empty string, and a missing
                        // column throws and is reported as -2.
                        ct.seq = ds.Tables[0].Rows[i]["seq"].ToString();
                        ct.gameName = ds.Tables[0].Rows[i]["tenGiai"].ToString();
                        ct.total = ds.Tables[0].Rows[i]["tongBet"].ToString();
                        ct.moneyAfterTax = ds.Tables[0].Rows[i]["tienSauThue"].ToString();
                        ct.moneyBeforeTax = ds.Tables[0].Rows[i]["tienTruocThue"].ToString();
                        ct.tax = ds.Tables[0].Rows[i]["thue"].ToString();
                        ct.moneyTax = ds.Tables[0].Rows[i]["tienThue"].ToString();
                        output.list[i] = ct;
                    }
                }
                else
                {
                    output.responseCode = "1";
                    output.responseMessage = "Nodata";

                }
            }
            catch (Exception e)
            {
                logger.Info("getResultOfTerm exception: " + e);
                output.responseCode = "-2";
                // This text is overwritten on the next line, so the response carries the message
                // from the error-code lookup.
                output.responseMessage = "System upgrade";
                output.responseMessage = Common.GetErrMessageFromErrCode(output.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            // All outcomes return HTTP 200, so clients must check responseCode.
            return Ok(output);
        }

        /// <summary>
        /// Returns a copy of a JSON request that is fit for logging, with token and key masked, or
        /// a fixed placeholder when the text is not a JSON object, so the logging call never throws
        /// on bad input.
        /// </summary>
        private static string RedactRequestLog(string raw)
        {
            try
            {
                var logData = JObject.Parse(raw);
                // The indexer yields null only when the property is absent, so a token sent as
                // JSON null is still replaced with "***", and properties that are not present are
                // not added.
                if (logData["token"] != null)
                    logData["token"] = "***";
                if (logData["key"] != null)
                    logData["key"] = "***";
                return logData.ToString();
            }
            catch (Exception)
            {
                // Any parse failure, including a body that is a JSON array rather than an object,
                // returns this placeholder and not the raw text, so credentials in malformed input
                // are kept out of the log.
                return "<unparsable request>";
            }
        }
    }
}
