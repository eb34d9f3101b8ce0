/*
 * Returns per-transaction payout detail for the CMS. After the same Redis token check and
 * encrypted key check as the other luckyGameCms actions, it queries
 * balanceDataAccess.cmsTraThuongChiTiet by channel, serviceId, gameId and a fromDate/toDate range.
 * Each row of the first result table is copied into a cmsTraficDetail. The three shared settings
 * (the error-message service URL, its post key and the expected key) are read through memoryCache
 * and loaded from app settings on a miss. Failures return early with -2 for Redis, 35 for the
 * token and -3 for the key; a query with rows gives 0 and a filled list, and one without rows
 * gives 1 with "Nodata".
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using ApiProcess.Models;
using ApiProcess.Models.bet;
using System.Data;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// Takes the body as object, turns it back into JSON text and parses it with Newtonsoft;
        /// every branch that returns sends a cmsTraficDetailList.
        /// </summary>
        [HttpPost]
        public IActionResult cmsPaymentDetail([FromBody] object sendData)
        {
           
            string webUrl = string.Empty;
            string keyMsg = string.Empty;
            string _keyConfig = string.Empty;

            // webUrl and keyMsg hold the values the other actions cache as
            // urlPostGetErrCodeMessage and keyPostGetErrCodeMessage; they are used only to fetch
            // error text for -3 and -2.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out webUrl);
            if (string.IsNullOrEmpty(webUrl))
            {
                //Xác định chính sách eviction cho 1 phần tử trong cache.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    // Mức độ ưu tiên giữa những entrys trong cache.
                    // Những entry được đánh ưu tiên cao, chúng sẽ chỉ bị hủy khi memory chạm giới hạn.
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                // lấy data.
                webUrl = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                // set vào cache.
                memoryCache.Set("urlPostGetErrCodeMessage", webUrl, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyMsg);
            if (string.IsNullOrEmpty(keyMsg))
            {
                // Same policy as above: the entry is gone after 5 minutes, or after 2 minutes
                // without a read.
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                keyMsg = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyMsg, cacheEntryOptions);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            
            cmsTraficDetailList resultOfTerm = new cmsTraficDetailList();
            resultOfTerm.responseCode = "-1";
            resultOfTerm.responseMessage = "Err unknow";
            // Parsing happens before the try, so a malformed body is not turned into a -2
            // response.
            JObject requestData = JObject.Parse(sendData.ToString());
            // The cloned copy has token and key removed so neither is logged, while requestData
            // keeps both for authentication.
            JObject logData = (JObject)requestData.DeepClone();
            logData.Remove("token");
            logData.Remove("key");
            logger.Info("Request from UI cmsGetParamList: " + logData.ToString());
            var channel = Convert.ToString(requestData["channel"]);
            var serviceId = Convert.ToString(requestData["serviceId"]);
            var gameId = Convert.ToString(requestData["gameId"]);
            var fromDate = Convert.ToString(requestData["fromDate"]);
            var toDate = Convert.ToString(requestData["toDate"]);
            var key = Convert.ToString(requestData["key"]);
            // Blank fields become "-1" and are passed to the query as such. Channel is substituted
            // before the token check, so an absent channel reaches checkToken as "-1".
            if (string.IsNullOrEmpty(channel))channel = "-1";
            if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
            if (string.IsNullOrEmpty(gameId)) gameId = "-1" ;
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1" ;
            if (string.IsNullOrEmpty(key)) key = "-1" ;
            var language = Convert.ToString(requestData["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";

            try
            {
                var token = Convert.ToString(requestData["token"]);
                String redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    resultOfTerm.responseCode = "-2";
                    resultOfTerm.responseMessage = "System Update";
                    return Ok(resultOfTerm);
                }

                // Token validation uses the client IP, token and channel against the connected
                // Redis.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    resultOfTerm.responseCode = "35";
                    resultOfTerm.responseMessage = "Check Authen false";
                    return Ok(resultOfTerm);
                }

                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                // The decrypted key must equal the cached config value exactly; a mismatch returns
                // -3 without querying.
                if(keyDecrypted != _keyConfig)
                {
                    resultOfTerm.responseCode = "-3";
                    resultOfTerm.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(resultOfTerm.responseCode
                        , "0", webUrl, keyMsg, "APP");
                    logger.Info("Responase to web: " + resultOfTerm.ToString());
                    return Ok(resultOfTerm);
                }
                // Channel is passed to the query as well as used for the token check.
                DataSet ds = ResfullApi.Models.bet.balanceDataAccess.cmsTraThuongChiTiet(channel, serviceId, gameId, fromDate, toDate);
                logger.Info("Call database param_get_list success:");

                // A first table with rows means success; otherwise only the code and message are
                // set, and list is not assigned by this action.
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    resultOfTerm.responseCode = "0";
                    resultOfTerm.responseMessage = "Success";
                    // The array is sized to the row count so index i holds row i, keeping the
                    // query's row order.
                    resultOfTerm.list = new cmsTraficDetail[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        cmsTraficDetail cmsTraficDetail = new cmsTraficDetail();
                        // Each column is copied as text: a DBNull value becomes an empty string,
                        // and a column missing from the result throws, which the catch reports as
                        // -2.
                        cmsTraficDetail.seq = ds.Tables[0].Rows[i]["seq"].ToString();
                        cmsTraficDetail.gameName = ds.Tables[0].Rows[i]["tenGiai"].ToString();
                        cmsTraficDetail.billCode = ds.Tables[0].Rows[i]["BILL_CODE"].ToString();
                        cmsTraficDetail.tranCode = ds.Tables[0].Rows[i]["ID"].ToString();
                        cmsTraficDetail.date = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        cmsTraficDetail.cusName = ds.Tables[0].Rows[i]["NAME"].ToString();
                        cmsTraficDetail.msisdn = ds.Tables[0].Rows[i]["USERS"].ToString();
                        cmsTraficDetail.quantity = ds.Tables[0].Rows[i]["SOLUONG"].ToString();
                        cmsTraficDetail.price = ds.Tables[0].Rows[i]["DONGIA"].ToString();
                        cmsTraficDetail.moneyAfterTax = ds.Tables[0].Rows[i]["TIEN_SAU_THUE"].ToString();
                        cmsTraficDetail.moneyBeforeTax = ds.Tables[0].Rows[i]["TIEN_TRUOC_THUE"].ToString();
                        cmsTraficDetail.tax = ds.Tables[0].Rows[i]["THUE"].ToString();
                        cmsTraficDetail.moneyTax = ds.Tables[0].Rows[i]["TIEN_THUE"].ToString();

                        resultOfTerm.list[i] = cmsTraficDetail;
                    }
                }
                else
                {
                    resultOfTerm.responseCode = "1";
                    resultOfTerm.responseMessage = "Nodata";
                }

            }
            catch (Exception ex)
            {
                // The exception is logged in full, and the -2 message is then replaced by the one
                // fetched for that code.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                resultOfTerm.responseCode = "-2";
                resultOfTerm.responseMessage = "System upgrade";
                resultOfTerm.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(resultOfTerm.responseCode
                    , "0", webUrl, keyMsg, "APP");
            }
            return Ok(resultOfTerm);
        }
    }
}
