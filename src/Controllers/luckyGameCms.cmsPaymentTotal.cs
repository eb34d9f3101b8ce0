/*
 * Returns payout totals per game for the CMS, following the same sequence as the other
 * luckyGameCms actions. That sequence is: cached settings, request parsing, Redis connection,
 * token check, encrypted key check, then balanceDataAccess.cmsTraThuongTongHop over channel,
 * serviceId, gameId and a date range. Each row of the first result table becomes a cmsTraficTotal
 * in the response list. MaskSecrets produces the logged copy of the request with token and key
 * blanked, and falls back to a fixed placeholder when the body does not parse, so logging itself
 * does not throw. Early exits use -2, 35 and -3; a query with rows returns 0, otherwise 1 with
 * "Nodata".
 */
using System;
using log4net;
using System.Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// The body arrives as dynamic and is parsed from its ToString text. The three cache blocks
        /// below use DateTimeOffset for the absolute expiry but keep the same 5-minute absolute and
        /// 2-minute sliding policy as elsewhere.
        /// </summary>
        [HttpPost]
        public IActionResult cmsPaymentTotal([FromBody] dynamic sendData)
        {
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;

            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                     .SetAbsoluteExpiration(DateTimeOffset.Now.AddMinutes(5))
                     .SetPriority(CacheItemPriority.High)
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                     .SetSize(1024);
                urlPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");

                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                     .SetAbsoluteExpiration(DateTimeOffset.Now.AddMinutes(5))
                     .SetPriority(CacheItemPriority.High)
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                     .SetSize(1024);
                keyPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }

            // _keyConfig holds the "key" app setting that the decrypted request key is compared
            // against.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                     .SetAbsoluteExpiration(DateTimeOffset.Now.AddMinutes(5))
                     .SetPriority(CacheItemPriority.High)
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                     .SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);

            }
            // Default -1 result; every return path below sets its own code.
            ApiProcess.Models.bet.cmsTraficTotalList data = new Models.bet.cmsTraficTotalList();
            data.responseCode = "-1";
            data.responseMessage = "Err unknow";

            // MaskSecrets parses the body separately, so a body it cannot parse is logged as a
            // placeholder, but the parse on the next line still throws.
            logger.Info("Request from UI cmsGetParamList: " + MaskSecrets(sendData.ToString()));

            // Held as dynamic, so the indexers and Convert.ToString calls below bind at run time;
            // a malformed body throws here, outside the try.
            dynamic parsed = JObject.Parse(sendData.ToString());

            string channel = Convert.ToString(parsed["channel"]);
            string serviceId = Convert.ToString(parsed["serviceId"]);
            string gameId = Convert.ToString(parsed["gameId"]);
            string fromDate = Convert.ToString(parsed["fromDate"]);
            string toDate = Convert.ToString(parsed["toDate"]);
            string key = Convert.ToString(parsed["key"]);
            string language = Convert.ToString(parsed["language"]);

            // Absent or empty fields become "-1". Channel is substituted before it is used for the
            // token check, so checkToken may see "-1".
            if (string.IsNullOrEmpty(channel)) channel = "-1";
            if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            if (string.IsNullOrEmpty(language)) language = "0";
            try
            {
                string token = Convert.ToString(parsed["token"]);

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIp,
                           redisPort, redisPass);
                
                // A failed connect returns -2 before the token check, which needs this connection.
                if (redis.connet() == false)
                {
                    logger.Info("Connect to redis false");
                    data.responseCode = "-2";
                    data.responseMessage = "System Update";
                    return Ok(data);
                }

                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    data.responseCode = "35";
                    data.responseMessage = "Check Authen false";
                    return Ok(data);

                }
                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                // Only an exact match with the cached config value continues to the database.
                if (keyDecrypted != _keyConfig)
                {
                    data.responseCode = "-3";

                    data.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(data.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");

                    logger.Info("Responase to web: " + data.ToString());
                    return Ok(data);
                }

                // The same channel used for authentication also filters the totals query.
                System.Data.DataSet dt = ResfullApi.Models.bet.balanceDataAccess.cmsTraThuongTongHop(channel,serviceId,gameId,fromDate,toDate);

                logger.Info("Call database param_get_list success:");
                // && short-circuits, so a null DataSet goes to the Nodata branch instead of
                // throwing.
                if (dt != null && dt.Tables[0].Rows.Count > 0)
                {
                    data.responseCode = "0";
                    data.responseMessage = "Success";
                    // Sized to the row count; this action assigns list only on this branch.
                    data.list = new Models.bet.cmsTraficTotal[dt.Tables[0].Rows.Count];
                    for (int i = 0; i < dt.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.bet.cmsTraficTotal obj1 = new Models.bet.cmsTraficTotal();
                        // Columns are copied as text in query order: DBNull becomes an empty
                        // string, and a missing column throws into the catch, giving -2.
                        obj1.seq = dt.Tables[0].Rows[i]["seq"].ToString();
                        obj1.gameName = dt.Tables[0].Rows[i]["tenGiai"].ToString();
                        obj1.total = dt.Tables[0].Rows[i]["tongBet"].ToString();
                        obj1.moneyAfterTax = dt.Tables[0].Rows[i]["tienSauThue"].ToString();
                        obj1.moneyBeforeTax = dt.Tables[0].Rows[i]["tienTruocThue"].ToString();
                        obj1.tax = dt.Tables[0].Rows[i]["thue"].ToString();
                        obj1.moneyTax = dt.Tables[0].Rows[i]["tienThue"].ToString();
                        data.list[i] = obj1;
                    }
                }
                else
                {
                    data.responseCode = "1";
                    data.responseMessage = "Nodata";
                }
            }
            catch (Exception e)
            {
                // Any exception inside the try ends here, and the fetched message for -2 replaces
                // the literal.
                logger.Info("getResultOfTerm exception: " + e.ToString());
                data.responseCode = "-2";
                data.responseMessage = "System upgrade";
                data.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(data.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            return Ok(data);
        }

        /// <summary>
        /// Returns the request JSON with token and key replaced by "***" when present; absent keys
        /// are not added. For example, {"token":"t","a":1} is logged as {"token":"***","a":1}. Any
        /// parse failure, including a body that is valid JSON but not an object, returns "(unparsed
        /// request)".
        /// </summary>
        private static string MaskSecrets(string body)
        {
            try
            {
                JObject masked = JObject.Parse(body);
                if (masked["token"] != null) masked["token"] = "***";
                if (masked["key"] != null) masked["key"] = "***";
                return masked.ToString();
            }
            catch (Exception)
            {
                return "(unparsed request)";
            }
        }
    }
}
