/*
 * Accepts a batch of winner records for one export and writes them to the database in a single
 * bulk call. Three settings are loaded first through the shared memory cache: the error-message
 * service URL, its key, and the expected request key. The handler then parses the JSON body,
 * connects to Redis, checks the caller's token, and compares the decrypted request key with the
 * configured one. Only when all three checks pass are the records turned into seven parallel
 * column lists and passed to InsertBulkExport. Every outcome, failures included, is returned as
 * HTTP 200, and the result is carried in responseCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiProcess.Models.bet;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System.Transactions;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// Memory cache shared by every action of this partial class. All four actions read and
        /// write the same three keys ("urlPostGetErrCodeMessage", "keyPostGetErrCodeMessage",
        /// "_keyConfig"), so a value loaded by one action serves the others until it expires.
        /// </summary>
        private IMemoryCache memoryCache;
        [HttpPost]
        public IActionResult exportInsertData([FromBody] dynamic sendData)
        {
            var webConfigGetErrorCodeMessage = string.Empty;
            var keyConfigGetErrorCodeMessage = string.Empty;
            var _keyConfig = string.Empty;
            // When the key is absent, TryGetValue leaves the out string null. The IsNullOrEmpty
            // check below therefore reloads from app settings on a miss and also when an empty
            // string was cached.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out webConfigGetErrorCodeMessage);

            if (string.IsNullOrEmpty(webConfigGetErrorCodeMessage))
            {
                // The entry is dropped after 2 minutes without a read, or 5 minutes after it was
                // set, whichever comes first. A changed setting is therefore picked up within at
                // most 5 minutes. Size 1024 counts toward the cache's size limit if one is
                // configured.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                webConfigGetErrorCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", webConfigGetErrorCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyConfigGetErrorCodeMessage);
            if (string.IsNullOrEmpty(keyConfigGetErrorCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                keyConfigGetErrorCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyConfigGetErrorCodeMessage, cacheEntryOptions);
            }


            // _keyConfig is the plain value that the decrypted request key must equal in the check
            // further down.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // Starts as code -1. Any path that never assigns a code reports an unknown error.
            ResCommnon responseData = new ResCommnon();
            responseData.responseCode = "-1";
            responseData.responseMessage = "Err unknow";
            // This copy of the body is used only for logging, and its key and token properties are
            // removed first.
            JObject requestLog = JObject.Parse(sendData.ToString());
            requestLog.Remove("key");
            requestLog.Remove("token");
            logger.Info("Request from UI export_created: " + requestLog.ToString());
            // The body is parsed twice more: as a dynamic JObject for loose fields, and into
            // lotoImportDataList for exportId and the record list. These parses run before the
            // try, so malformed JSON is not turned into a -2 response.
            dynamic jdata = JObject.Parse(sendData.ToString());
            lotoImportDataList exportData = JsonConvert.DeserializeObject<lotoImportDataList>(sendData.ToString());
            string key = Convert.ToString(jdata["key"]);
            string language = Convert.ToString(jdata["language"]);

            if (string.IsNullOrEmpty(language)) language = "0";
            // A missing key becomes "-1". It still goes through decryption and the comparison, so
            // it passes only if that comparison matches.
            if (string.IsNullOrEmpty(key)) key = "-1";

            try
            {
                string token = Convert.ToString(jdata["token"]);
                string channel = Convert.ToString(jdata["channel"]);
                // The Redis settings are read from app settings on every call and are not cached
                // like the three values above.
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);

                // If Redis is unreachable, the handler returns -2 before any token or key check.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    responseData.responseCode = "-2";
                    responseData.responseMessage = "System Update";
                    return Ok(responseData);
                }

                // The token is checked against the client IP and channel using the live Redis
                // connection. A failure returns code 35.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    responseData.responseCode = "35";
                    responseData.responseMessage = "Check Authen false";
                    return Ok(responseData);
                }

                // The key check comes after the token check. A mismatch returns -3, with the
                // message looked up through the cached error-message service settings in language
                // "0".
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    responseData.responseCode = "-3";
                    responseData.responseMessage = Common.GetErrMessageFromErrCode(responseData.responseCode, "0", webConfigGetErrorCodeMessage, keyConfigGetErrorCodeMessage, "APP");
                    logger.Info("Responase to web: " + responseData.ToString());
                    return Ok(responseData);
                }
                string exportId = exportData.exportId;

                // dbData is column-major: one list per field, each holding one entry per record.
                // For two records, listExportOne is [exportId, exportId] and listWinner is
                // [winnerId1, winnerId2].
                List<List<string>> dbData = new List<List<string>>();
                List<string> listExportOne = new List<string>();
                List<string> listWinner = new List<string>();
                List<string> listMsisdn = new List<string>();
                List<string> listMoney = new List<string>();
                List<string> listRadomId = new List<string>();
                List<string> listBetId = new List<string>();
                List<string> listWinnerCode = new List<string>();
                // If exportData.data is null, this loop throws. The catch below turns that into
                // -2. An empty list inserts seven empty columns.
                foreach (lotoImportData record in exportData.data)
                {
                    listExportOne.Add(exportId);
                    listWinner.Add(record.winnerId);
                    listMsisdn.Add(record.msisdn);
                    listMoney.Add(record.money);
                    listRadomId.Add(record.randomId);
                    listBetId.Add(record.betId);
                    listWinnerCode.Add(record.winnerCode);
                }
                // The order of these Add calls fixes each column's position in dbData: exportId,
                // winnerId, msisdn, money, randomId, betId, winnerCode.
                dbData.Add(listExportOne);
                dbData.Add(listWinner);
                dbData.Add(listMsisdn);
                dbData.Add(listMoney);
                dbData.Add(listRadomId);
                dbData.Add(listBetId);
                dbData.Add(listWinnerCode);
                // Success is set only after InsertBulkExport returns. An exception from the insert
                // skips the two assignments below and goes to the catch.
                balanceDataAccess.InsertBulkExport("LOTO_CMS_PKG.export_insert_data", dbData);
                logger.Info("Call database export_created success:");
                responseData.responseCode = "0";
                responseData.responseMessage = "Success";
            }
            catch (Exception ex)
            {
                // Any exception in the try, including a null RemoteIpAddress or a Redis or
                // database error, ends here and becomes code -2, with the message fetched from the
                // error-message service.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                responseData.responseCode = "-2";
                responseData.responseMessage = "System upgrade";
                responseData.responseMessage = Common.GetErrMessageFromErrCode(responseData.responseCode, "0", webConfigGetErrorCodeMessage, keyConfigGetErrorCodeMessage, "APP");
            }
            // Reached after success or after the catch. The early returns above exit before this
            // line.
            return Ok(responseData);
        }
    }
}
