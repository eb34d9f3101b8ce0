/*
 * Returns one page of winner records filtered by user, game, date range and payment flags. It
 * follows the same sequence as the other actions in this controller: load three settings through
 * the memory cache, parse the body, connect to Redis, check the token, compare the decrypted key,
 * then query. Here the cache is reloaded when TryGetValue reports a miss or yields an empty value.
 * Missing filters are replaced with the sentinel "-1" before they reach export_winner_get_data.
 * The paging fields come from the first row of the first table, and every row of that table is
 * mapped to one lotoExportData in the response.
 */
using log4net;
using Microsoft.AspNetCore.Diagnostics;
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Extensions.Caching.Memory;
using ApiProcess.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
     

        /// <summary>
        /// All outcomes are returned as HTTP 200. Callers tell them apart by responseCode: -1
        /// unknown, -2 Redis or exception, 35 token, -3 key, 0 success, 1 no rows.
        /// </summary>
        [HttpPost]
        public IActionResult exportWinnerGetData([FromBody] object sendData)
        {
            string addErrCodeUrl = string.Empty;
            string addErrCodeKey = string.Empty;
            string _keyConfig = string.Empty;
            // The condition is true when TryGetValue finds no entry or finds a null or empty
            // string. Either way the value is read from app settings and cached again.
            if (!memoryCache.TryGetValue("urlPostGetErrCodeMessage", out addErrCodeUrl) || String.IsNullOrEmpty(addErrCodeUrl))
            {
                // Key not in cache, so get data.
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                // A refreshed value expires 5 minutes after it is set, or after 2 idle minutes.
                addErrCodeUrl = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", addErrCodeUrl, cacheEntryOptions);
            }

            if (!memoryCache.TryGetValue("keyPostGetErrCodeMessage", out addErrCodeKey) || String.IsNullOrEmpty(addErrCodeKey))
            {
                // Key not in cache, so get data.
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                addErrCodeKey = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", addErrCodeKey, cacheEntryOptions);
            }

            // This is the expected plain key that the decrypted request key is compared with in
            // the try block.
            if (!memoryCache.TryGetValue("_keyConfig", out _keyConfig) || String.IsNullOrEmpty(_keyConfig))
            {
                // Key not in cache, so get data.
                MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // lotoExportDataList carries both the status fields and the paging fields. On any path
            // other than success, only the status fields are set.
            lotoExportDataList result = new lotoExportDataList();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";

            // The log line uses the MaskRequestSecrets output. The parse below uses the original
            // text, so key and token stay readable for the checks.
            logger.Info("Request from UI getTotalWinnerByBet: " + MaskRequestSecrets(sendData.ToString()));
            JObject jsonObj = JObject.Parse(sendData.ToString());
            // Convert.ToString on a missing property yields an empty string or null. Both are
            // caught by the IsNullOrEmpty defaults below.
            string usersName = Convert.ToString(jsonObj["usersName"]);
            string gameId = Convert.ToString(jsonObj["gameId"]);
            string fromDate = Convert.ToString(jsonObj["fromDate"]);
            string toDate = Convert.ToString(jsonObj["toDate"]);
            string isPayOnline = Convert.ToString(jsonObj["isPayOnline"]);
            string rowsOnPage = Convert.ToString(jsonObj["rowsOnPage"]);
            string seqPage = Convert.ToString(jsonObj["seqPage"]);
            string isPayType = Convert.ToString(jsonObj["isPayType"]);
            string key = Convert.ToString(jsonObj["key"]);
            

            // "-1" is the value sent to the database for an unset filter. It applies to usersName,
            // gameId, both dates, isPayOnline and isPayType.
            if (string.IsNullOrEmpty(usersName))
                usersName = "-1";
            if (string.IsNullOrEmpty(gameId))
                gameId = "-1";
            if (string.IsNullOrEmpty(fromDate))
            fromDate = "-1";
            if (string.IsNullOrEmpty(toDate))
                toDate = "-1";
            if (string.IsNullOrEmpty(isPayOnline))
                isPayOnline = "-1";
            // With no page size given, 10000000 rows per page is requested, so a request without
            // paging asks for one very large page.
            if (string.IsNullOrEmpty(rowsOnPage))
                rowsOnPage = "10000000";
            // Pages start at 1 when seqPage is omitted.
            if (string.IsNullOrEmpty(seqPage))
                seqPage = "1";
            if (string.IsNullOrEmpty(isPayType))
                isPayType = "-1";
            // The language default is computed here, but the error-message lookups in this method
            // pass "0".
            string language = Convert.ToString(jsonObj["language"]);
            if (string.IsNullOrEmpty(language))
                language = "0";


            if (string.IsNullOrEmpty(key))
                key = "-1";
           
            try
            {
                // token and channel are read without defaults. Empty values go straight to
                // checkToken.
                string token = Convert.ToString(jsonObj["token"]);
                string channel = Convert.ToString(jsonObj["channel"]);

                string ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string password = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // This line throws if RemoteIpAddress is null, and the exception is handled by the
                // catch below as -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(ip, port, password);
                // Checking the Redis connection first means a Redis outage is reported as -2
                // "System Update" instead of as an authentication failure.
                if (redis.connet() == false)
                {
                    logger.Info("Connect to redis false");
                    result.responseCode = "-2";
                    result.responseMessage = "System Update";
                    return Ok(result);
                }
                // A token failure returns 35 with a fixed message, without calling the
                // error-message service.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = "Check Authen false";
                    return Ok(result);
                }

                // The key is decrypted and compared only after the token passes. A mismatch gets
                // its message from the error-message service.
                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    result.responseCode = "-3";
                    result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, "0", addErrCodeUrl, addErrCodeKey, "APP");
                    logger.Info("Responase to web: " + result.ToString());
                    return Ok(result);
                }

                // The eight arguments are positional. Their order must match the signature of
                // export_winner_get_data.
                DataSet ds = ResfullApi.Models.bet.balanceDataAccess.export_winner_get_data(usersName, gameId, fromDate, toDate, isPayOnline, rowsOnPage, seqPage, isPayType);
                logger.Info("Call database export_winner_get_data success:");
                // A null DataSet or an empty first table both produce code 1, "Nodata".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    result.responseCode = "0";
                    result.responseMessage = "Success";
                    // ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE are read from the first row only,
                    // because the query repeats them on every row.
                    result.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    result.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    result.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count of this page, not the total. For
                    // example, 3 rows yield listLotoExportData[0..2].
                    result.listLotoExportData = new lotoExportData[ds.Tables[0].Rows.Count];
                    // Each column is converted with ToString, so a DBNull value becomes an empty
                    // string.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        lotoExportData lotoExportData = new lotoExportData();
                        lotoExportData.seq = ds.Tables[0].Rows[i]["seq"].ToString();
                        lotoExportData.winnerId = ds.Tables[0].Rows[i]["WINNER_ID"].ToString();
                        lotoExportData.msisdn = ds.Tables[0].Rows[i]["MSISDN"].ToString();
                        lotoExportData.date = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        lotoExportData.gameId = ds.Tables[0].Rows[i]["GAME_ID"].ToString();
                        lotoExportData.randomId = ds.Tables[0].Rows[i]["RANDOM_ID"].ToString();
                        lotoExportData.betId = ds.Tables[0].Rows[i]["BET_ID"].ToString();
                        lotoExportData.isPayOnline = ds.Tables[0].Rows[i]["IS_PAY_ONLINE"].ToString();
                        lotoExportData.isPay = ds.Tables[0].Rows[i]["IS_PAY"].ToString();
                        lotoExportData.winnerCode = ds.Tables[0].Rows[i]["WINNER_CODE"].ToString();
                        lotoExportData.winnerName = ds.Tables[0].Rows[i]["WINNER_NAME"].ToString();
                        lotoExportData.money = ds.Tables[0].Rows[i]["MONEY"].ToString();
                        result.listLotoExportData[i] = lotoExportData;
                    }
                }
                else
                {
                    // This code is also used when the query ran but matched nothing.
                    result.responseCode = "1";
                    result.responseMessage = "Nodata";

                }

            }
            catch (Exception ex)
            {
                // Any exception, from the database call or from a missing column in the row
                // mapping, is logged in full and answered with -2.
                logger.Info("getResultOfTerm exception: "+ ex.ToString());
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
                result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, "0", addErrCodeUrl, addErrCodeKey, "APP");
            }

            // The success, no-data and exception paths all end here. The early returns above leave
            // before reaching this line.
            return Ok(result);
        }    

    }


   

}
