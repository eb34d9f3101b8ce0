/*
 * Returns one page of export records filtered by user, game, date range, status and export ID. It
 * first fills three shared memory-cache entries from "webConfig": the error-lookup URL, its key,
 * and the expected app key. The request is parsed once for a log copy without secrets and once for
 * the values, and missing fields get default values. The authentication steps run in order, Redis
 * connection, token, then app key, and any failure returns immediately. After that,
 * export_get_list is called. The paging totals come from the first returned row, and every row is
 * mapped into the response list.
 */
using System;
using CommonObj;
using CommonObj.common;
using log4net;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiProcess.Models.bet;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// Always replies with HTTP 200. A successful call returns code "0" plus paging fields and
        /// the list, and other codes mean a failed check, no data, or an exception.
        /// </summary>
        [HttpPost]
        public IActionResult exportGetList([FromBody] dynamic sendData)
        {


            // If the key is absent, TryGetValue overwrites the "" initializer with null, and the
            // IsNullOrEmpty test then reloads the value.
            string urlPostGetErrCodeMessage = "";
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // The options expire the entry after 2 minutes without reads, or 5 minutes after
                // it was set, whichever is earlier. A size of 1024 applies when the cache has a
                // SizeLimit.
                var cacheEntryOptionsGetErrCodeMessage = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptionsGetErrCodeMessage);
            }

            string keyPostGetErrCodeMessage = "";
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptionsGetErrCodeMessage = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptionsGetErrCodeMessage);
            }


            // This is the expected app key. It is cached under the same "_keyConfig" name that the
            // other export actions read.
            string _keyConfig = "";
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
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }


            // The defaults "-1" and "Err unknow" remain only if nothing later sets a code.
            lotoExportGetList lExportGetList = new lotoExportGetList();
            lExportGetList.responseCode = "-1";
            lExportGetList.responseMessage = "Err unknow";

            // Token and key are removed from the logged copy only; the second parse below still
            // holds them.
            JObject logData = JObject.Parse(sendData.ToString());
            logData.Remove("token");
            logData.Remove("key");
            logger.Info("Request from UI getTotalWinnerByBet: " + logData.ToString());

            // The values are read from this untouched parse, which still contains the token and
            // key.
            var jrequestObject = JObject.Parse(sendData.ToString());
            string status = Convert.ToString(jrequestObject["status"]);
            string fromDate = Convert.ToString(jrequestObject["fromDate"]);
            string toDate = Convert.ToString(jrequestObject["toDate"]);
            string rowsOnPage = Convert.ToString(jrequestObject["rowsOnPage"]);
            string seqPage = Convert.ToString(jrequestObject["seqPage"]);
            string usersName = Convert.ToString(jrequestObject["usersName"]);
            string gameId = Convert.ToString(jrequestObject["gameId"]);
            string language = Convert.ToString(jrequestObject["language"]);
            string key = Convert.ToString(jrequestObject["key"]);
            string exportId = Convert.ToString(jrequestObject["exportId"]);


            // Each filter that is missing or empty becomes the string "-1". This happens before
            // the database call, which always receives non-empty strings.
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(status)) status = "-1";
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            if (string.IsNullOrEmpty(usersName)) usersName = "-1";
            if (string.IsNullOrEmpty(exportId)) exportId = "-1";
            // With no rowsOnPage, the page size becomes 1000000000, so page 1 can hold up to that
            // many rows in one response.
            if (string.IsNullOrEmpty(rowsOnPage))
                rowsOnPage = "1000000000";
            // A missing seqPage starts at page "1".
            if (string.IsNullOrEmpty(seqPage))
                seqPage = "1";

            if (string.IsNullOrEmpty(language))
                language = "0";

            try
            {
                //  Check Auth
                string token = Convert.ToString(jrequestObject["token"]);
                string channel = Convert.ToString(jrequestObject["channel"]);

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // A new connection is built on every call from the Redis host, port and password
                // in configuration.
                redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
                //  Connect to redis
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    lExportGetList.responseCode = "-2";
                    lExportGetList.responseMessage = "System Update";
                    return Ok(lExportGetList);
                }

                //  Check token
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    lExportGetList.responseCode = "35";
                    lExportGetList.responseMessage = "Check Authen false";
                    return Ok(lExportGetList);
                }


                //  Check key APP
                string keyDecrypted = CustomEncryption.Decrypt(key);
                // A key that was missing from the request is compared as the decryption of "-1",
                // so it must also equal the configured key exactly to get through.
                if (keyDecrypted != _keyConfig)
                {
                    lExportGetList.responseCode = "-3";
                    lExportGetList.responseMessage = Common.GetErrMessageFromErrCode(lExportGetList.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + lExportGetList.ToString());
                    return Ok(lExportGetList);
                }

                //  Call store
                var dts = balanceDataAccess.export_get_list(usersName, gameId, fromDate, toDate, rowsOnPage, seqPage, status, exportId);
                // The stored-procedure arguments run in this order: usersName, gameId, fromDate,
                // toDate, rowsOnPage, seqPage, status, exportId.
                logger.Info("Call database export_get_list success:" );


                // The listing is treated as successful only when the first table has at least one
                // row. Otherwise code "1" is returned.
                if (dts != null & dts.Tables[0].Rows.Count > 0)
                {
                    lExportGetList.responseCode = "0";
                    lExportGetList.responseMessage = "Success";
                    // ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE are read from row 0 only, so every row
                    // is expected to carry the same paging totals.
                    lExportGetList.rowsOnPage = dts.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    lExportGetList.seqPage = dts.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    lExportGetList.totalPage = dts.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // i counts the rows in step with the foreach, so it indexes both the source
                    // row and the target array slot.
                    var i = 0;

                    // The array length equals the row count. For example, 25 rows give slots 0 to
                    // 24, and each is filled once.
                    lExportGetList.listLotoExportGet = new lotoExportGet[dts.Tables[0].Rows.Count];
                    foreach (System.Data.DataRow k in dts.Tables[0].Rows)
                    {
                        lotoExportGet exportGet = new lotoExportGet();
                        // The lowercase "seq" column becomes each item's position within the page.
                        exportGet.seq = dts.Tables[0].Rows[i]["seq"].ToString();
                        exportGet.id = dts.Tables[0].Rows[i]["ID"].ToString();
                        exportGet.code = dts.Tables[0].Rows[i]["CODE"].ToString();
                        exportGet.name = dts.Tables[0].Rows[i]["NAME"].ToString();
                        exportGet.gameId = dts.Tables[0].Rows[i]["GAME_ID"].ToString();
                        exportGet.fromDate = dts.Tables[0].Rows[i]["FROM_DATE"].ToString();
                        exportGet.toDate = dts.Tables[0].Rows[i]["TO_DATE"].ToString();
                        exportGet.status = dts.Tables[0].Rows[i]["STATUS"].ToString();
                        exportGet.createUsers = dts.Tables[0].Rows[i]["CREATED_USERS"].ToString();
                        exportGet.createDate = dts.Tables[0].Rows[i]["CREATED_DATE"].ToString();
                        exportGet.acceptUsers = dts.Tables[0].Rows[i]["ACCEPT_USERS"].ToString();
                        exportGet.acceptDate = dts.Tables[0].Rows[i]["ACCEPT_DATE"].ToString();
                        exportGet.moneySystem = dts.Tables[0].Rows[i]["MONEY_SYSTEM"].ToString();
                        exportGet.moneyImport = dts.Tables[0].Rows[i]["MONEY_IMPORT"].ToString();
                        // MONEY_NOT_IN_IMPORT and MONEY_NOT_IN_SYS map to moneyNotImport and
                        // moneyNotSys; all amounts are returned as strings.
                        exportGet.moneyNotImport = dts.Tables[0].Rows[i]["MONEY_NOT_IN_IMPORT"].ToString();
                        exportGet.moneyNotSys = dts.Tables[0].Rows[i]["MONEY_NOT_IN_SYS"].ToString();
                        lExportGetList.listLotoExportGet[i] = exportGet;
                        // Moves i forward so that the next pass reads the next row and fills the
                        // next slot.
                        i++;
                    }
                }
                else
                {
                    lExportGetList.responseCode = "1";
                    lExportGetList.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed Decrypt or a missing column, is logged with
                // its stack trace and reported as "-2".
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                lExportGetList.responseCode = "-2";
                lExportGetList.responseMessage = "System upgrade";
                lExportGetList.responseMessage = Common.GetErrMessageFromErrCode(lExportGetList.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            // Returns whichever state the response reached: a defaults, failure, no-data or
            // success body.
            return Ok(lExportGetList);
        }
    }
}
