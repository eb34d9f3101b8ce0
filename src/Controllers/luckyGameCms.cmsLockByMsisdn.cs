/*
 * Handles a CMS request to lock or unlock a subscriber by msisdn. The JSON body is parsed, the
 * caller is checked against a Redis-backed token and a shared encrypted key, and the request is
 * then handed to balanceDataAccess.cmsLockByMsisdn. Three settings (the error-message service URL,
 * its post key and the expected key) live in the shared memoryCache under names the other
 * luckyGameCms actions also read, so whichever action runs first fills them. The checks run in a
 * fixed order: Redis connection, token, key, then database. Each failure returns its own
 * responseCode (-2, 35 or -3), and a non-empty first result table yields 0, anything else -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using log4net;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Distributed;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Http;
using ApiProcess.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {

#region cmsLockingMsisdn
        [HttpPost]
        public IActionResult cmsLockByMsisdn([FromBody] object sendData)
        {

            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            // TryGetValue leaves the string null on a miss, so IsNullOrEmpty covers both a missing
            // entry and a stored empty value; an empty setting is therefore re-read from app
            // settings on every request.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // The entry expires 2 minutes after its last read or 5 minutes after being set,
                // whichever comes first. Size only counts when the cache has a SizeLimit, and in
                // that case it must be set.
                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                // Get data and set in Cache
                urlPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }
            //Lấy Key ForPost từ Cache
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                keyPostGetErrCodeMessage = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }
            //Kiểm tra cache lấy giá trị key config
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                // The app setting "key" is stored under "_keyConfig" and is the plain value that
                // the decrypted request key must equal.
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // Placeholder values; every path below overwrites both fields before returning.
            ResCommnon repon = new ResCommnon();
            repon.responseCode = "-1";
            repon.responseMessage = "Err unknow";

            // Parsing sits outside the try, so a body that is not a JSON object throws out of the
            // action instead of producing the -2 response.
            var jsonRequestString = JObject.Parse(sendData.ToString());
            // The log copy is a deep clone, so removing token and key for logging leaves them in
            // jsonRequestString for the checks below.
            var logRequest = (JObject)jsonRequestString.DeepClone();
            logRequest.Remove("token");
            logRequest.Remove("key");
            logger.Info("Request from UI getTotalWinnerByBet: " + logRequest.ToString());
            // The subId field is read into errCode and becomes the first argument of the database
            // call.
            string errCode = Convert.ToString(jsonRequestString["subId"]);
            string msisdn = Convert.ToString(jsonRequestString["msisdn"]);
            string username = Convert.ToString(jsonRequestString["users"]);
            string isLock = Convert.ToString(jsonRequestString["isLock"]);
            string note = Convert.ToString(jsonRequestString["note"]);
            string key = Convert.ToString(jsonRequestString["key"]);
            // Empty or absent fields become the "-1" sentinel; isLock and note are passed on
            // exactly as read.
            if (String.IsNullOrEmpty(errCode)) errCode = "-1";
            if (String.IsNullOrEmpty(msisdn)) msisdn = "-1";
            if (String.IsNullOrEmpty(username)) username = "-1";
            if (String.IsNullOrEmpty(key)) key = "-1";

            string language = Convert.ToString(jsonRequestString["language"]);
            if (String.IsNullOrEmpty(language)) language = "0";


            try
            {
                string token = Convert.ToString(jsonRequestString["token"]);
                string channel = Convert.ToString(jsonRequestString["channel"]);

                // Redis settings are read from app settings on every call rather than cached like
                // the three values above.
                string _RedisIP = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(_RedisIP, _RedisPort, _RedisPass);
                // Token checking needs the live connection, so a failed connect stops here with
                // -2.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    repon.responseCode = "-2";
                    repon.responseMessage = "System Update";
                    return Ok(repon);
                }
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    repon.responseCode = "35";
                    repon.responseMessage = "Check Authen false";
                    return Ok(repon);
                }
                // Only an exact string match with the cached key passes; a missing key arrives
                // here as "-1".
                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    repon.responseCode = "-3";
                    // Unlike the Redis and token branches, the message text here comes from the
                    // error-message service, using code -3, the URL and key cached above, and the
                    // literal "0".
                    repon.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(repon.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + repon.ToString());
                    return Ok(repon);
                }

                DataSet _ds = ResfullApi.Models.bet.balanceDataAccess.cmsLockByMsisdn(errCode, msisdn, username, isLock, note);
                logger.Info("Call database cmsSearMsisdn success:");
                // Success means the procedure returned at least one row in its first table; &&
                // keeps a null DataSet from being dereferenced.
                if (_ds != null && _ds.Tables[0].Rows.Count > 0)
                {
                    repon.responseCode = "0";
                    repon.responseMessage = "Success";
                    
                }
                else
                {

                    
                    repon.responseCode = "-1";
                    repon.responseMessage = "Err";
                }

            }

            catch (Exception ex)
            {
                // Any exception inside the try, including one from the database call, is logged in
                // full and reported as -2. The message fetched for that code replaces the literal
                // set just before.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                repon.responseCode = "-2";
                repon.responseMessage = "System upgrade";

                repon.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(repon.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }

            return Ok(repon);
        }
#endregion cmsLockingMsisdn
    }
}
