/*
 * Returns one page of winner records for a single export, selected by exportId and type. It runs
 * the same checks as the other actions: three settings loaded through the shared memory cache, a
 * Redis connection, a token check against the client IP and channel, and a comparison of the
 * decrypted request key. Only then does it call export_winner_get_data_byId. The logged copy of
 * the body is a deep clone with token and key masked. The rows of the first result table are
 * mapped one-to-one into lotoExportData items, with the paging values taken from the first row.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary> Lấy dữ liệu trúng thưởng theo mã trả thưởng.
        /// </summary> 
        [HttpPost]
        public IActionResult exportWinnerGetDataById([FromBody] object sendData)
        {
            // The three locals take values from the cache, or from app settings on a miss. They
            // are later used for the error-message lookups and the key comparison.
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            // A missing entry leaves the out value null, which triggers the reload below. An empty
            // cached string does the same.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {

                // These options are set with an object initializer but match the fluent calls in
                // the other actions: 5-minute absolute, 2-minute sliding, High priority, size
                // 1024.
                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };
                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {

                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {

                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024

                };
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            // The response defaults to code -1 ("Err unknow") until a path below sets a code.
            ApiProcess.Models.bet.lotoExportDataList resultDeault = new ApiProcess.Models.bet.lotoExportDataList();
            resultDeault.responseCode = "-1";
            resultDeault.responseMessage = "Err unknow";
            // j2 is the only parse of the body. Both the logged clone and the field reads come
            // from it.
            var j2 = JObject.Parse(sendData.ToString());
            // DeepClone keeps j2 unchanged, so masking token and key with "***" affects only the
            // log line. The real values are still read from j2 further on.
            var logData = (JObject)j2.DeepClone();
            if (logData["token"] != null) logData["token"] = "***";
            if (logData["key"] != null) logData["key"] = "***";
            logger.Info("Request from UI getTotalWinnerByBet: " + logData.ToString(Formatting.None));
            string usersName = Convert.ToString(j2["usersName"]);
            string exportId = Convert.ToString(j2["exportId"]);
            string type = Convert.ToString(j2["type"]);
            string rowsOnPage = Convert.ToString(j2["rowsOnPage"]);
            string seqPage = Convert.ToString(j2["seqPage"]);
            string key = Convert.ToString(j2["key"]);
            string language = Convert.ToString(j2["language"]);
            // An empty or missing filter becomes "-1", the value passed to the database for an
            // unset filter.
            if (string.IsNullOrEmpty(usersName)) usersName = "-1";
            if (string.IsNullOrEmpty(exportId)) exportId = "-1";
            if (string.IsNullOrEmpty(type)) type = "-1";
            // The default page size here is 100000000, so an omitted rowsOnPage asks for one very
            // large page.
            if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "100000000";
            if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
            if (string.IsNullOrEmpty(language)) language = "0";
            if (string.IsNullOrEmpty(key)) key = "-1";
            // token and channel are declared outside the try but only assigned inside it. They are
            // used solely by the token check.
            string token = string.Empty, channel = string.Empty;
            try
            {
                token = Convert.ToString(j2["token"]);
                channel = Convert.ToString(j2["channel"]);

                // If RemoteIpAddress is null, ToString throws here and the catch returns -2.
                string ip = Request.HttpContext.Connection.RemoteIpAddress.ToString();

                string _redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(_redisIp, _redisPort, _redisPass);
                // A failed Redis connection returns -2 before authentication is attempted.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    resultDeault.responseCode = "-2";
                    resultDeault.responseMessage = "System Update";
                    return Ok(resultDeault);
                }

                // A token that fails the check against this IP and channel returns 35 without
                // touching the database.
                if (!CommonObj.common.CommonFunction.checkToken(ip, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resultDeault.responseCode = "35";
                    resultDeault.responseMessage = "Check Authen false";
                    return Ok(resultDeault);
                }

                // The decrypted key must equal _keyConfig exactly. A mismatch returns -3, with the
                // message from the error-message service for language "0" and channel "APP".
                string keyDecrypted;
                keyDecrypted = CustomEncryption.Decrypt(key);

                if (keyDecrypted != _keyConfig)
                {
                    resultDeault.responseCode = "-3";
                    resultDeault.responseMessage = Common.GetErrMessageFromErrCode(resultDeault.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + resultDeault.ToString());
                    return Ok(resultDeault);
                }
                DataSet ds;
                // The arguments are passed in the order usersName, exportId, type, rowsOnPage,
                // seqPage, which must match export_winner_get_data_byId.
                ds = ResfullApi.Models.bet.balanceDataAccess.export_winner_get_data_byId(usersName, exportId, type, rowsOnPage, seqPage);
                #region return result

                logger.Info("Call database export_winner_get_data_byId success:");
                // Zero rows in the first table gives code 1, "Nodata".
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    resultDeault.responseCode = "0";
                    resultDeault.responseMessage = "Success";
                    // The paging fields come from row 0 only, because they are the same on every
                    // row of the result.
                    resultDeault.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    resultDeault.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    resultDeault.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array length equals the number of rows returned for this page. For
                    // example, 5 rows fill indexes 0 to 4.
                    resultDeault.listLotoExportData = new ApiProcess.Models.bet.lotoExportData[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {

                        // Each column value is stored as a string through ToString, so DBNull
                        // becomes an empty string and numbers keep their default formatting.
                        ApiProcess.Models.bet.lotoExportData item = new ApiProcess.Models.bet.lotoExportData();
                        item.seq = ds.Tables[0].Rows[i]["seq"].ToString();
                        item.winnerId = ds.Tables[0].Rows[i]["WINNER_ID"].ToString();
                        item.msisdn = ds.Tables[0].Rows[i]["MSISDN"].ToString();
                        item.date = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        item.gameId = ds.Tables[0].Rows[i]["GAME_ID"].ToString();
                        item.randomId = ds.Tables[0].Rows[i]["RANDOM_ID"].ToString();
                        item.betId = ds.Tables[0].Rows[i]["BET_ID"].ToString();
                        item.isPayOnline = ds.Tables[0].Rows[i]["IS_PAY_ONLINE"].ToString();
                        item.isPay = ds.Tables[0].Rows[i]["IS_PAY"].ToString();
                        item.winnerCode = ds.Tables[0].Rows[i]["WINNER_CODE"].ToString();
                        item.winnerName = ds.Tables[0].Rows[i]["WINNER_NAME"].ToString();
                        item.money = ds.Tables[0].Rows[i]["MONEY"].ToString();
                        resultDeault.listLotoExportData[i] = item;
                    }
                }
                else
                {
                    // The query succeeded but returned no rows for this export and type.
                    resultDeault.responseCode = "1";
                    resultDeault.responseMessage = "Nodata";
                }

                #endregion
            }
            catch (Exception e)
            {
                // Any exception, including a missing column name in the mapping above, is logged
                // and becomes -2, with the message fetched through the cached error-message
                // settings.
                logger.Info("getResultOfTerm exception: " + e.ToString());
                resultDeault.responseCode = "-2";
                resultDeault.responseMessage = "System upgrade";
                resultDeault.responseMessage = Common.GetErrMessageFromErrCode(resultDeault.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            // The method returns here after success, no data, or the catch. Earlier checks exit
            // through their own returns.
            return Ok(resultDeault);
        }
    }
}
