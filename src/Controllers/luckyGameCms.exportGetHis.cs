/*
 * Returns the history entries of one export for a user as a list. The error-lookup URL, its key
 * and the expected app key are loaded through the shared memory cache, under the same keys the
 * sibling export actions use. The body arrives as a plain object and is turned back into JSON text
 * for masked logging and parsing. After the Redis connection, the token check and the app-key
 * comparison succeed in that order, export_get_his is queried. Every returned row becomes one
 * lotoExportHis in the response array. MaskRequestSecrets does the log masking.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models.bet;
using ApiProcess.Models.bet;
using ResfullApi.Models;
using log4net;
using log4net.Config;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;
namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// Every outcome is returned with HTTP 200. responseCode carries the result: -1 unknown, -2
        /// Redis or exception, 35 token, -3 app key, 1 no data, 0 success.
        /// </summary>
        [HttpPost]
        
        public IActionResult exportGetHis([FromBody] Object sendData)
        {
            string urlPostGetErrCodeMessage = string.Empty;
            
            string keyPostGetErrCodeMessage = string.Empty;
            
            string _keyConfig = string.Empty;
           
            // A cache miss leaves the out variable null, which triggers the reload from
            // "webConfig" in the block below.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // The entry stays alive while it is read at least every 2 minutes, but never
                // longer than 5 minutes after it was set. Its size of 1024 counts toward any
                // configured SizeLimit.
                var cacheEntryOptionsUrl = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptionsUrl);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptionsKeyErr = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptionsKeyErr);
            }
            // _keyConfig holds the app key that the request's decrypted key must match exactly.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptionsConfig = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptionsConfig);
            }
            // Until a branch below changes it, the response carries "-1" and "Err unknow" with no
            // list.
            lotoExportHisList lotomessage = new lotoExportHisList();
         
            lotomessage.responseCode = "-1"; lotomessage.responseMessage = "Err unknow"; 
           
                // The request is logged through MaskRequestSecrets, so token and key appear as
                // "***" when parsing succeeds.
                logger.Info("Request from UI getTotalWinnerByBet: " + MaskRequestSecrets(sendData.ToString()));
                
            // Only exportId, usersName, key and language are read here; token and channel are read
            // inside the try block.
            var jsonObject = JObject.Parse(sendData.ToString());
            var username = Convert.ToString(jsonObject["usersName"]);
            var exportId = Convert.ToString(jsonObject["exportId"]); 
            var key = Convert.ToString(jsonObject["key"]); 
            
            // Missing exportId, username and key become "-1", and a missing language becomes "0".
            if (string.IsNullOrEmpty(exportId)) exportId = "-1";
            if (string.IsNullOrEmpty(username)) username = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            var language = Convert.ToString(jsonObject["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";

            try
            {
                string token = Convert.ToString(jsonObject["token"]);
                string channel = Convert.ToString(jsonObject["channel"]);
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort= Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass= Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // The Redis connection is opened on every request with the host, port and password
                // read from configuration just above.
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIp,redisPort, redisPass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    lotomessage.responseCode = "-2";
                    lotomessage.responseMessage = "System Update";
                    return Ok(lotomessage);
                }
                else
                {
                    // The token check only runs in the else branch, that is, after the Redis
                    // connection succeeded.
                    bool checkKey = CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                    if (checkKey == false)
                    {
                        logger.Info("Authen token false");
                        lotomessage.responseCode = "35";
                        lotomessage.responseMessage = "Check Authen false";
                        return Ok(lotomessage);
                    }
                }
               // Because a missing key was set to "-1", Decrypt sees that literal. The result
               // still has to equal the configured key exactly.
               var  keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                   lotomessage.responseCode = "-3";
                    // The "-3" message text comes from the error-code service at the cached URL,
                    // requested with "0" and "APP".
                    lotomessage.responseMessage = Common.GetErrMessageFromErrCode(lotomessage.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + lotomessage.ToString());
                    return Ok(lotomessage);

                }
                // Note the argument order: exportId comes first, then username.
                DataSet lotomotoSet = balanceDataAccess.export_get_his(exportId, username);
                logger.Info("Call database export_get_his success:");
                if (lotomotoSet != null & lotomotoSet.Tables[0].Rows.Count > 0)
                {
                    // The array is sized to the row count before filling. For example, 3 rows give
                    // a length-3 array with slots 0 to 2, and responseCode "0".
                    lotomessage.responseCode = "0"; lotomessage.responseMessage = "Success"; ; lotomessage.listLotoExportHis = new lotoExportHis[lotomotoSet.Tables[0].Rows.Count];
                    // Each row is copied column by column into strings. VSYSDATE is returned as
                    // the entry's date.
                    for (int i = 0; i < lotomotoSet.Tables[0].Rows.Count; i++)
                    {
                        lotoExportHis exportHis = new lotoExportHis();
                        exportHis.id = lotomotoSet.Tables[0].Rows[i]["ID"].ToString();
                        exportHis.users = lotomotoSet.Tables[0].Rows[i]["USERS"].ToString();
                        exportHis.date = lotomotoSet.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        exportHis.note = lotomotoSet.Tables[0].Rows[i]["NOTE"].ToString();
                        exportHis.status = lotomotoSet.Tables[0].Rows[i]["STATUS"].ToString();
                        exportHis.exportId = lotomotoSet.Tables[0].Rows[i]["EXPORT_ID"].ToString();
                        exportHis.action = lotomotoSet.Tables[0].Rows[i]["ACTION"].ToString();
                        // Slot i matches row i, so the list keeps the order the database returned.
                        lotomessage.listLotoExportHis[i] = exportHis;
                    }
                }
                else
                {
                    // Code "1" is returned when there is no history for the given export and user.
                    lotomessage.responseCode = "1"; lotomessage.responseMessage = "Nodata";
                }



            }
            catch (Exception e)
            {
                // On any exception, the full exception is logged and the response gets code "-2"
                // with a message from the error-code service.
                logger.Info("getResultOfTerm exception: " + e.ToString());
                lotomessage.responseCode = "-2"; lotomessage.responseMessage = "System upgrade";
                lotomessage.responseMessage = Common.GetErrMessageFromErrCode(lotomessage.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            return Ok(lotomessage);
        }

        /// <summary>
        /// Masks token and key with "***" in indented JSON, keeping the property names in the log.
        /// </summary>
        private static string MaskRequestSecrets(string request)
        {
            try
            {
                var requestObject = JObject.Parse(request);
                // A property is masked only when it exists, so a request without a token gets no
                // token field added.
                if (requestObject["token"] != null) requestObject["token"] = "***";
                if (requestObject["key"] != null) requestObject["key"] = "***";
                return requestObject.ToString();
            }
            catch (Exception)
            {
                return request;
            }
        }
    }
}
