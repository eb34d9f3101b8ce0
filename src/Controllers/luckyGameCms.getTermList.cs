/*
 * Returns one page of terms, optionally filtered by user, game, service, id, status and date
 * range. Each term carries its start, end and random dates, status, game, result, split and
 * countDown values. Like the other actions, it loads three settings through the shared memory
 * cache, connects to Redis, checks the token, and compares the decrypted request key before
 * calling getListTerm. Unlike the export actions, it passes the request's language and channel to
 * the error-message lookup. channel defaults to "APP", so that default also reaches checkToken and
 * the database.
 */
using System;
using System.Data;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using ApiProcess.Models.bet;
using ResfullApi.Models;
using ResfullApi.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// Codes returned: -1 default, -2 for Redis failure or exception, 35 for token failure, -3
        /// for key mismatch, 0 with data, 1 with no rows. All are returned as HTTP 200.
        /// </summary>
        [HttpPost]
        public IActionResult getTermList([FromBody] Object sendData)
        {
            string urlPostGetErrCodeMessage = String.Empty;
            string keyPostGetErrCodeMessage = String.Empty;
            string _keyConfig = String.Empty;
            //Get from cached
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            // A null or empty value, whether from a cache miss or a cached empty string, is
            // reloaded from app settings and cached again with the same 5/2-minute expiry.
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // Key not in cache, so get data.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);

                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                // Key not in cache, so get data.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);

                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }
            // _keyConfig holds the plain key that the decrypted request key is compared with
            // further down.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                // Key not in cache, so get data.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);

                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            
            // betGetTermList holds the status fields, the paging fields, the echoed gameId and the
            // term array.
            betGetTermList resul = new betGetTermList();
            resul.responseCode = "-1";
            resul.responseMessage = "Err unknow";
            logger.Info("Request from UI getTotalWinnerByBet: " + MaskRequestSecrets(sendData.ToString()));
            // MaskRequestSecrets is applied only to the log line. This parse reads the original
            // body, including key and token.
            var readData = JObject.Parse(sendData.ToString());
            String usersName = Convert.ToString(readData["usersName"]);
            String gameId = Convert.ToString(readData["gameId"]);
            String id = Convert.ToString(readData["id"]);
            String serviceId = Convert.ToString(readData["serviceId"]);
            string channel = Convert.ToString(readData["channel"]);
            string language = Convert.ToString(readData["language"]);
            String fromDate = Convert.ToString(readData["fromDate"]);
            String toDate = Convert.ToString(readData["toDate"]);
            String status = Convert.ToString(readData["status"]);
            String rowsOnPage = Convert.ToString(readData["rowsOnPage"]);
            String seqPage = Convert.ToString(readData["seqPage"]);
            string key = Convert.ToString(readData["key"]);
            // Unset filters become "-1", the value sent to the database for an unset filter.
            if (string.IsNullOrEmpty(language)) language = "0";
            if (string.IsNullOrEmpty(usersName)) usersName = "-1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
            // An omitted channel becomes "APP". That value is used for the token check, the
            // database call and the error-message lookup.
            if (string.IsNullOrEmpty(channel)) channel = "APP";
            if (string.IsNullOrEmpty(language)) language = "0";
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1";
            if (string.IsNullOrEmpty(status)) status = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            if (string.IsNullOrEmpty(id)) id = "-1";
            // With no page size, 1000000000 rows per page is requested, so a request without
            // paging asks for one very large page.
            if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000";
            if (string.IsNullOrEmpty(seqPage)) seqPage = "1";

            try
            {
                // token has no default, so a missing token reaches checkToken as an empty value.
                string token = Convert.ToString(readData["token"]);
                String RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // RemoteIpAddress being null would make this throw, which the catch reports as -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(RedisIp, RedisPort, RedisPass); 
                // Redis is checked first, so a Redis outage returns -2 "System Update" and no
                // token result.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    resul.responseCode = "-2";
                    resul.responseMessage = "System Update";
                    return Ok(resul);
                }
                // A failed token check returns 35 with a fixed message and no database call.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resul.responseCode = "35";
                    resul.responseMessage = "Check Authen false";
                    return Ok(resul);
                }
                //Check param
                string keyDecrypted = CustomEncryption.Decrypt(key);

                // The key check runs only after the token passes. A mismatch returns -3.
                if (keyDecrypted != _keyConfig)
                {
                    resul.responseCode = "-3";
                    // Here the message lookup uses the request's language and channel, not "0" and
                    // "APP" as in the export actions.
                    resul.responseMessage = Common.GetErrMessageFromErrCode(resul.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
                    logger.Info("Responase to web: " + resul.ToString());
                    return Ok(resul);
                }
                // The eleven arguments are positional, with id last. Their order must match
                // getListTerm.
                DataSet ds = balanceDataAccess.getListTerm(usersName, gameId, serviceId, channel, language, fromDate, toDate, status, rowsOnPage, seqPage, id);
                logger.Info("Call database getTermList success:");
                // A null DataSet or an empty first table leads to code 1, "Nodata".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    resul.responseCode = "0";
                    resul.responseMessage = "Success";
                    // The paging values are taken from row 0, because every row carries the same
                    // ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE.
                    resul.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    resul.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    // gameId is echoed from the request after defaulting, so it is "-1" when no
                    // game filter was sent, even though each term also carries its own gameID
                    // column.
                    resul.gameId = gameId;
                    resul.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    resul.listTerm = new betGetTerm[ds.Tables[0].Rows.Count];
                    // One betGetTerm is built per row. For example, 2 rows produce listTerm[0] and
                    // listTerm[1].
                    for (int iloop = 0; iloop < ds.Tables[0].Rows.Count; iloop++)
                    {
                        betGetTerm mtGetTerm = new betGetTerm();
                        mtGetTerm.seq = ds.Tables[0].Rows[iloop]["seq"].ToString();
                        mtGetTerm.id = ds.Tables[0].Rows[iloop]["ID"].ToString();
                        mtGetTerm.date_start = ds.Tables[0].Rows[iloop]["DATE_START"].ToString();
                        mtGetTerm.date_end = ds.Tables[0].Rows[iloop]["DATE_END"].ToString();
                        mtGetTerm.date_random = ds.Tables[0].Rows[iloop]["DATE_RANDOM"].ToString();
                        mtGetTerm.status = ds.Tables[0].Rows[iloop]["status"].ToString();
                        mtGetTerm.gameId = ds.Tables[0].Rows[iloop]["gameID"].ToString();
                        // The response field result is read from column STR and split from column
                        // SPLT. These names differ, so renaming either side requires changing this
                        // mapping.
                        mtGetTerm.result = ds.Tables[0].Rows[iloop]["STR"].ToString();
                        mtGetTerm.split = ds.Tables[0].Rows[iloop]["SPLT"].ToString();
                        // countDownSeconds is returned as the column's string form. DBNull becomes
                        // an empty string.
                        mtGetTerm.countDownSeconds = ds.Tables[0].Rows[iloop]["countDown"].ToString();
                        resul.listTerm[iloop] = mtGetTerm;

                    }
                }
                else
                {
                    // The query ran but matched no terms for these filters.
                    resul.responseCode = "1";
                    resul.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // A database error or a missing column in the mapping above lands here. It is
                // logged and answered with -2, with the message looked up using the request's
                // language and channel.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                resul.responseCode = "-2";
                resul.responseMessage = "System upgrade";
                resul.responseMessage = Common.GetErrMessageFromErrCode(resul.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);

            }
            // Success, no data and the exception path all return here. The earlier checks exit
            // through their own returns.
            return Ok(resul);
        }
    }
}
