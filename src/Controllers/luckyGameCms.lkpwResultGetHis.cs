/*
 * Returns the history of lkpw results for a POST body carrying usersName, randomId, channel,
 * language and key. It first loads three settings through the memory cache: the error-message
 * service URL, that service's key and the configured key. Any setting missing from the cache is
 * read from the webConfig app settings. It then checks that the decrypted request key equals the
 * configured key, and only then queries balanceDataAccess.lkpw_result_get_his and copies each row
 * into the reply. The cached URL and key feed Common.GetErrMessageFromErrCode, so the cache step
 * has to run before any error reply is built. Each reply it returns is HTTP 200, and responseCode
 * carries the outcome: 0 for rows found, 1 for none, -3 for a key mismatch and -2 for an
 * exception.
 */
using System;
using System.Security.Cryptography;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult lkpwResultGetHis([FromBody] dynamic sendData)
        {
            // On a cache miss TryGetValue leaves these null, and the IsNullOrEmpty checks below
            // treat null and an empty cached value alike, so an empty setting is read again from
            // app settings on every request.
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // Each entry expires 2 minutes after its last read or 5 minutes after being set,
                // whichever comes first; the size of 1024 counts only against a SizeLimit, if the
                // cache has one.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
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
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                keyPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }
            // _keyConfig is the value the decrypted request key must equal at the check below.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                   .SetPriority(CacheItemPriority.High)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            // Every path that returns overwrites these defaults.
            ApiProcess.Models.bet.lkpwResultHisList result = new Models.bet.lkpwResultHisList();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";
            logger.Info("Request from UI getTotalWinnerByBet: " + sendData.ToString());
            // The body is serialized back to text and parsed before the try block, so a body that
            // is not a JSON object throws out of the action instead of producing code -2.
            JObject jdata = JObject.Parse(sendData.ToString());
            string usersName = Convert.ToString(jdata["usersName"]);
            string randomId = Convert.ToString(jdata["randomId"]);
            string channel = Convert.ToString(jdata["channel"]);
            string language = Convert.ToString(jdata["language"]);
            string key = Convert.ToString(jdata["key"]);
            // Missing or empty fields get placeholders: -1 for randomId, usersName and key, APP
            // for channel and 0 for language. These placeholders go on unchanged to the
            // decryption, database and error-message calls.
            if (string.IsNullOrEmpty(randomId)) randomId = "-1";
            if (string.IsNullOrEmpty(usersName)) usersName = "-1";
            if (string.IsNullOrEmpty(channel)) channel = "APP";
            if (string.IsNullOrEmpty(language)) language = "0";
            if (string.IsNullOrEmpty(key)) key = "-1";
            try
            {
                // Decryption sits inside the try, so if Decrypt throws on the -1 placeholder or a
                // malformed key, the catch answers -2 rather than -3.
                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    result.responseCode = "-3";
                    // Only the error replies (-3 here and -2 in the catch) fetch text by code,
                    // language and channel; the success and no-data messages are fixed strings.
                    result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
                    logger.Info("Responase to web: " + result.ToString());
                    return Ok(result);
                }
                System.Data.DataSet ds = ResfullApi.Models.bet.balanceDataAccess.lkpw_result_get_his(randomId, usersName);
                logger.Info("Call database lkpwResultGetHis success:");
                // The && stops before Tables[0] when ds is null. A DataSet with no tables still
                // throws at Tables[0] and ends in the catch with -2.
                if ((ds != null) && (ds.Tables[0].Rows.Count > 0))
                {
                    result.responseCode = "0";
                    result.responseMessage = "Success";
                    // The array is sized to the row count and filled by index, so listHis keeps
                    // the database row order; 3 rows fill listHis[0] to listHis[2].
                    result.listHis = new ApiProcess.Models.bet.lkpwResultHis[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.bet.lkpwResultHis his = new ApiProcess.Models.bet.lkpwResultHis();
                        // A database NULL becomes an empty string because DBNull.ToString()
                        // returns empty; a missing column throws into the catch.
                        his.id = ds.Tables[0].Rows[i]["ID"].ToString();
                        his.randomId = ds.Tables[0].Rows[i]["RANDOM_ID"].ToString();
                        his.date = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        his.result = ds.Tables[0].Rows[i]["STR"].ToString();
                        his.usersName = ds.Tables[0].Rows[i]["USERS"].ToString();
                        his.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        his.action = ds.Tables[0].Rows[i]["ACTION"].ToString();
                        his.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        result.listHis[i] = his;
                    }
                }
                else
                {
                    result.responseCode = "1";
                    result.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the caller receives only code -2 and
                // the message looked up for it.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
                result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
            }
            return Ok(result);
        }
    }
}
