/*
 * Serves a POST that returns revenue rows per transaction for a lucky game, filtered by channel,
 * service, game and date range. It first resolves three settings through the shared memory cache,
 * then parses the JSON body, logs it with token and key removed, and fills empty fields with "-1".
 * Inside the try it connects to Redis, checks the caller's token against the client IP and
 * channel, and compares the decrypted request key with the configured key, returning early at each
 * failed step. Only after all three checks does it query the data layer and copy each row of the
 * first table into a cmsTraficDetail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using ResfullApi.Models;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using CommonObj.common;
using ApiProcess.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsRevenueDetail([FromBody] dynamic sendData)
        {
            // These three values are shared by every action of this partial class through the same
            // cache keys, so whichever action misses first reloads them for all.
            string urlErrCodeMes = string.Empty;
            string keyErrCodeMes = string.Empty;
            string _keyConfig = string.Empty;

            //--------------------GET PARAM IN WEBCONFIG---------------------------

            //*********urlPost GetErrCodeMessage Config************
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlErrCodeMes);
            // An empty value counts as a miss, so a setting that is blank in app settings is read
            // again from configuration on every request rather than cached as empty.
            if (string.IsNullOrEmpty(urlErrCodeMes))
            {
                urlErrCodeMes = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                // With a 2-minute sliding and a 5-minute absolute expiration, an entry stored at
                // minute 0 and read at minute 1.5 lives until minute 3.5 unless it is read again,
                // and it is dropped at minute 5 however often it is used. SetSize(1024) counts
                // against the cache's size limit when one is configured.
                var cacheOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                memoryCache.Set("urlPostGetErrCodeMessage", urlErrCodeMes, cacheOptions);
            }

            //*********keyPost GetErrCodeMessage Config************
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyErrCodeMes);
            if (string.IsNullOrEmpty(keyErrCodeMes))
            {
                // This value is later passed to the error-message lookup together with the URL.
                keyErrCodeMes = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                var cacheOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                memoryCache.Set("keyPostGetErrCodeMessage", keyErrCodeMes, cacheOptions);
            }

            //_keyConfig Config
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                // The configured key is what the decrypted request key must equal at the key check
                // inside the try.
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                var cacheOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                memoryCache.Set("_keyConfig", _keyConfig, cacheOptions);
            }

            // Starts as -1 "Err unknow", and each branch below overwrites the code and message
            // before returning.
            cmsTraficDetailList mResult = new cmsTraficDetailList();
            mResult.responseCode = "-1";
            mResult.responseMessage = "Err unknow";

            // Parsing happens outside the try, so a body that is not valid JSON throws out of the
            // action instead of producing the -2 response from the catch block.
            JObject logRequest = JObject.Parse(Convert.ToString(sendData));
            // JObject.Remove returns false without throwing when the property is absent, so
            // requests that lack a token or key still log. These removals change logRequest only.
            logRequest.Remove("token");
            logRequest.Remove("key");
            logger.Info("Request from UI cmsGetParamList: " + logRequest.ToString());
            // The body is parsed a second time because logRequest has lost its token and key, and
            // this copy keeps them for the checks below.
            var objRequest = JObject.Parse(Convert.ToString(sendData));

            string channel = Convert.ToString(objRequest["channel"]);
            string serviceId = Convert.ToString(objRequest["serviceId"]);
            string gameId = Convert.ToString(objRequest["gameId"]);
            string fromDate = Convert.ToString(objRequest["fromDate"]);
            string toDate = Convert.ToString(objRequest["toDate"]);
            string key = Convert.ToString(objRequest["key"]);

            // Any missing or empty filter becomes "-1". For example, a body with no gameId sends
            // gameId="-1" to cmsDoanhThuChiTiet.
            if (string.IsNullOrEmpty(channel))
                channel = "-1";

            if (string.IsNullOrEmpty(serviceId))
                serviceId = "-1";

            if (string.IsNullOrEmpty(gameId))
                gameId = "-1";

            if (string.IsNullOrEmpty(fromDate))
                fromDate = "-1";
            if (string.IsNullOrEmpty(toDate))
                toDate = "-1";

            // A missing key still goes through decryption and comparison below, as "-1".
            if (string.IsNullOrEmpty(key))
                key = "-1";

            string language = Convert.ToString(objRequest["language"]);
            if (string.IsNullOrEmpty(language))
                language = "0";

            try
            {
                // The token is read only here, after the log line, so it never reaches the request
                // log.
                string token = Convert.ToString(objRequest["token"]);

                // Redis settings are read from app settings on each request, not through the
                // memory cache used for the three values above.
                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null, the NullReferenceException is caught below and
                // answered with -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                // A failed Redis connection answers -2 with a fixed message and skips the
                // error-code lookup that the exception path uses.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    mResult.responseCode = "-2";
                    mResult.responseMessage = "System Update";
                    return Ok(mResult);
                }
                else
                {
                    // Token validation uses the live Redis connection, so it runs only after
                    // connet succeeds. A rejected token answers 35.
                    if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                    {
                        logger.Info("Authen token false");
                        mResult.responseCode = "35";
                        mResult.responseMessage = "Check Authen false";
                        return Ok(mResult);
                    }
                }

                // The key check runs after authentication, so an unauthenticated caller gets 35
                // before its key is examined. Any exception from Decrypt is caught below as -2.
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    mResult.responseCode = "-3";
                    // The -3 text comes from the error-code lookup addressed by the cached URL and
                    // key, called with "0" and "APP" as given.
                    mResult.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(mResult.responseCode, "0", urlErrCodeMes, keyErrCodeMes, "APP");
                    logger.Info("Responase to web: " + mResult.ToString());
                    return Ok(mResult);
                }

                // Returns a DataSet, and only its first table is read.
                var respDoanhThuChiTiet = ResfullApi.Models.bet.balanceDataAccess.cmsDoanhThuChiTiet(channel, serviceId, gameId, fromDate, toDate);

                logger.Info("Call database param_get_list success:");

                // A null DataSet or an empty first table gives code 1 "Nodata". A DataSet with no
                // tables makes Tables[0] throw, which the catch turns into -2.
                if (respDoanhThuChiTiet != null && respDoanhThuChiTiet.Tables[0].Rows.Count > 0)
                {
                    mResult.responseCode = "0";
                    mResult.responseMessage = "Success";
                    // The array is sized to the row count so that row i fills slot i. For 3 rows,
                    // the list gets slots 0 to 2 in query order.
                    mResult.list = new cmsTraficDetail[respDoanhThuChiTiet.Tables[0].Rows.Count];
                    for (int i = 0; i < respDoanhThuChiTiet.Tables[0].Rows.Count; i++)
                    {
                        cmsTraficDetail trafic = new cmsTraficDetail();
                        // Every column is read by name and turned into a string. A DBNull value
                        // becomes an empty string, and a column missing from the result throws and
                        // ends as -2.
                        trafic.seq = respDoanhThuChiTiet.Tables[0].Rows[i]["seq"].ToString();
                        trafic.gameName = respDoanhThuChiTiet.Tables[0].Rows[i]["tenGiai"].ToString();
                        trafic.billCode = respDoanhThuChiTiet.Tables[0].Rows[i]["BILL_CODE"].ToString();
                        trafic.tranCode = respDoanhThuChiTiet.Tables[0].Rows[i]["ID"].ToString();
                        trafic.date = respDoanhThuChiTiet.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        trafic.cusName = respDoanhThuChiTiet.Tables[0].Rows[i]["NAME"].ToString();
                        trafic.msisdn = respDoanhThuChiTiet.Tables[0].Rows[i]["USERS"].ToString();
                        trafic.quantity = respDoanhThuChiTiet.Tables[0].Rows[i]["SOLUONG"].ToString();
                        trafic.price = respDoanhThuChiTiet.Tables[0].Rows[i]["DONGIA"].ToString();
                        trafic.moneyAfterTax = respDoanhThuChiTiet.Tables[0].Rows[i]["TIEN_SAU_THUE"].ToString();
                        trafic.moneyBeforeTax = respDoanhThuChiTiet.Tables[0].Rows[i]["TIEN_TRUOC_THUE"].ToString();
                        trafic.tax = respDoanhThuChiTiet.Tables[0].Rows[i]["THUE"].ToString();
                        trafic.moneyTax = respDoanhThuChiTiet.Tables[0].Rows[i]["TIEN_THUE"].ToString();
                        mResult.list[i] = trafic;
                    }
                }
                else
                {
                    mResult.responseCode = "1";
                    mResult.responseMessage = "Nodata";
                }

            }
            catch (Exception ex)
            {
                // Any failure after parsing ends here with code -2 and a message from the
                // error-code lookup, whether it comes from Redis, decryption, the query or the row
                // mapping.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                mResult.responseCode = "-2";
                mResult.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(mResult.responseCode, "0", urlErrCodeMes, keyErrCodeMes, "APP");
            }
            // Every outcome, success or failure, returns HTTP 200, so callers must read
            // responseCode to tell them apart.
            return Ok(mResult);
        }
    }
}
