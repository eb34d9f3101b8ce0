/*
 * Serves a CMS POST request that lists blacklist entries filtered by user name, msisdn and date
 * range, paged through balanceDataAccess.blackList_get_list. It uses the same sequence of guards
 * as getTotalWinnerByBet. First come the cached error-message settings and expected key, then a
 * new Redis connection, a token check, and a match between the decrypted request key and the
 * configured key. Rows map to lotoBlackGet entries, with paging fields taken from the first row.
 * No rows give code 1, and an exception inside the guarded block gives -2 with a message resolved
 * for language "0" and channel APP.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using log4net;
using Newtonsoft.Json.Linq;
using Newtonsoft;
using log4net.Repository.Hierarchy;
using log4net.Layout;
using log4net.Appender;
using log4net.Core;
using ResfullApi.Models;
using System.Data;
using log4net.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// responseCode starts at -1 in rsGetlistBlackList and is replaced by whichever branch
        /// returns.
        /// </summary>
        [HttpPost]
        public IActionResult backListGetList([FromBody] Object sendData)
        {
            // urlCheckTokenTHRTHR receives the urlPostGetErrCodeMessage setting and
            // keyConfigTHRTHR the keyPostGetErrCodeMessage setting; both feed
            // GetErrMessageFromErrCode.
            string urlCheckTokenTHRTHR = string.Empty;
            string keyConfigTHRTHR = string.Empty;
            string _keyConfig = string.Empty;
            // Each setting is read from the cache first and reloaded from webConfig when missing
            // or empty. It is then cached with a 2-minute sliding and 5-minute absolute expiry.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlCheckTokenTHRTHR);
            if (string.IsNullOrEmpty(urlCheckTokenTHRTHR))
            {
                var _cacheExpirationOptionsTemp = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                urlCheckTokenTHRTHR = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlCheckTokenTHRTHR, _cacheExpirationOptionsTemp);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyConfigTHRTHR);
            if (string.IsNullOrEmpty(keyConfigTHRTHR))
            {
                var _cacheExpirationOptionsTemp = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                keyConfigTHRTHR = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyConfigTHRTHR, _cacheExpirationOptionsTemp);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var _cacheExpirationOptionsTemp = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, _cacheExpirationOptionsTemp);
            }

            ApiProcess.Models.bet.lotoBlackGetList rsGetlistBlackList = new ApiProcess.Models.bet.lotoBlackGetList();
            rsGetlistBlackList.responseCode = "-1";
            rsGetlistBlackList.responseMessage = "Err unknow";
            // The body is passed through MaskRequestSecrets before being written to the log.
            logger.Info("Request from UI getTotalWinnerByBet: " + MaskRequestSecrets(sendData.ToString()));
            // Parsing is outside the try block, so a body that is not a JSON object throws out of
            // the action.
            var objData = JObject.Parse(sendData.ToString());
            string usersName = Convert.ToString(objData["usersName"]);
            string msisdn = Convert.ToString(objData["msisdn"]);
            string fromDate = Convert.ToString(objData["fromDate"]);
            string toDate = Convert.ToString(objData["toDate"]);
            string rowsOnPage = Convert.ToString(objData["rowsOnPage"]);
            string seqPage = Convert.ToString(objData["seqPage"]);
            string key = Convert.ToString(objData["key"]);
            string language = Convert.ToString(objData["language"]);

            if (string.IsNullOrEmpty(usersName))
                usersName = "-1";
            if (string.IsNullOrEmpty(msisdn))
                msisdn = "-1";
            if (string.IsNullOrEmpty(fromDate))
                fromDate = "-1";
            if (string.IsNullOrEmpty(toDate))
                toDate = "-1";
            // Missing paging values default to a page size of 1000000000 on page 1, and absent
            // filters become "-1".
            if (string.IsNullOrEmpty(rowsOnPage))
                rowsOnPage = "1000000000";
            if (string.IsNullOrEmpty(seqPage))
                seqPage = "1";
            // language defaults to "0" and key to "-1". The "-1" key still goes through decryption
            // and comparison below.
            if (string.IsNullOrEmpty(language))
                language = "0";
            if (string.IsNullOrEmpty(key))
                key = "-1";
            // From here on, an exception from Redis, the token check, decryption, the database or
            // the row mapping lands in the catch and becomes -2.
            try
            {
                string token = Convert.ToString(objData["token"]);
                // channel has no default here and reaches checkToken as read, as an empty string
                // when absent.
                string channel = Convert.ToString(objData["channel"]);
                string _redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // A new connection is opened on each call and is not cached. A failed connect
                // returns -2 before the token check runs.
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(_redisIp, _redisPort, _redisPass);
                if (redis.connet() == false)
                {
                    logger.Info("Connect to redis false");
                    rsGetlistBlackList.responseCode = "-2";
                    rsGetlistBlackList.responseMessage = "System Update";
                    return Ok(rsGetlistBlackList);
                }
                else if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {
                    // A rejected token returns 35 with a fixed message rather than a looked-up
                    // one.
                    logger.Info("Authen token false");
                    rsGetlistBlackList.responseCode = "35";
                    rsGetlistBlackList.responseMessage = "Check Authen false";
                    return Ok(rsGetlistBlackList);
                }
                // Only a key whose decrypted value equals the configured key lets the query run.
                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    rsGetlistBlackList.responseCode = "-3";
                    // The -3 message is resolved with fixed language "0" and channel "APP",
                    // whatever language the request gave.
                    rsGetlistBlackList.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(rsGetlistBlackList.responseCode, "0", urlCheckTokenTHRTHR, keyConfigTHRTHR, "APP");
                    logger.Info("Responase to web: " + rsGetlistBlackList.ToString());
                    return Ok(rsGetlistBlackList);
                }

                // Arguments go to the data layer in this order: user name, msisdn, from date, to
                // date, page size, page number.
                DataSet dataRs = ResfullApi.Models.bet.balanceDataAccess.blackList_get_list(usersName, msisdn, fromDate, toDate, rowsOnPage, seqPage);
                logger.Info("Call database blackList_get_list success:");
                // Paging values come from the first row only. A null or empty result reaches the
                // else branch as code 1 "Nodata".
                if (dataRs != null & dataRs.Tables[0].Rows.Count > 0)
                {
                    rsGetlistBlackList.responseCode = "0";
                    rsGetlistBlackList.responseMessage = "Success";
                    rsGetlistBlackList.rowsOnPage = dataRs.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    rsGetlistBlackList.seqPage = dataRs.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    rsGetlistBlackList.totalPage = dataRs.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    rsGetlistBlackList.listLotoBlackList = new ApiProcess.Models.bet.lotoBlackGet[dataRs.Tables[0].Rows.Count];
                    for (int i = 0; i < dataRs.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.bet.lotoBlackGet detail = new ApiProcess.Models.bet.lotoBlackGet();
                        // Columns map as seq, ID, MSISDN, VSYSDATE, USERS, ISLOCK and NOTE to seq,
                        // id, msisdn, date, users, isLock and note. A DBNull becomes an empty
                        // string.
                        detail.seq = dataRs.Tables[0].Rows[i]["seq"].ToString();
                        detail.id = dataRs.Tables[0].Rows[i]["ID"].ToString();
                        detail.msisdn = dataRs.Tables[0].Rows[i]["MSISDN"].ToString();
                        detail.date = dataRs.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        detail.users = dataRs.Tables[0].Rows[i]["USERS"].ToString();
                        detail.isLock = dataRs.Tables[0].Rows[i]["ISLOCK"].ToString();
                        detail.note = dataRs.Tables[0].Rows[i]["NOTE"].ToString();
                        rsGetlistBlackList.listLotoBlackList[i] = detail;
                    }
                }
                else
                {
                    rsGetlistBlackList.responseCode = "1";
                    rsGetlistBlackList.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                logger.Info("getResultOfTerm exception: " + ex);
                rsGetlistBlackList.responseCode = "-2";
                rsGetlistBlackList.responseMessage = "System upgrade";
                // The fixed text is overwritten at once by the message looked up for code -2 with
                // language "0" and channel APP.
                rsGetlistBlackList.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(rsGetlistBlackList.responseCode, "0", urlCheckTokenTHRTHR, keyConfigTHRTHR, "APP");
            }
            return Ok(rsGetlistBlackList);
        }
    }
}
