/*
 * Serves a POST endpoint that returns a paged list of customer records for a game, a date range
 * and a type. Each record carries money, identity, address, image and status columns. It follows
 * the same sequence as the other endpoints of this partial class: cached configuration lookup,
 * request parsing with defaults, Redis connection, token check, encrypted-key comparison, then
 * balanceDataAccess.cmsGetTop. The three cache entries share names with the sibling endpoints, so
 * values loaded here are reused there and the reverse. The first result table is mapped row by row
 * into lotoTopCusList, and an empty table yields code 1.
 */
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiProcess.Models.bet;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System;
using System.Collections.Generic;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsGetTop([FromBody] object sendData)
        {
            string errMessage = string.Empty;
            // The reload runs on either a cache miss or a stored empty value, which matches the
            // TryGetValue-then-check form used by the sibling endpoints.
            if (!memoryCache.TryGetValue("urlPostGetErrCodeMessage", out errMessage) || string.IsNullOrEmpty(errMessage))
            {
                // A 2-minute sliding window inside a 5-minute absolute cap means a value read
                // every minute is still reloaded at the 5-minute mark. A value left unread for 2
                // minutes drops out earlier.
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                errMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", errMessage, cacheEntryOptions);
            }

            string keyPostGetErrCodeMessage = string.Empty;
            if (!memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage) || string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }
            string _keyConfig = string.Empty;
            // _keyConfig is the plain value that the decrypted request key must match; its cache
            // entry is shared with the other endpoints.
            if (!memoryCache.TryGetValue("_keyConfig", out _keyConfig) || string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            lotoTopCusList objRes = new lotoTopCusList();
            objRes.responseCode = "-1";
            objRes.responseMessage = "Err unknow";

            // Parsing happens before the try block, so a malformed body throws out of the action
            // rather than producing -2.
            JObject param = JObject.Parse(sendData.ToString());
            // Only the logged clone loses token and key; param keeps both for authentication
            // below.
            JObject logParam = (JObject)param.DeepClone();
            logParam.Remove("token");
            logParam.Remove("key");
            logger.Info("Request from UI getTotalWinnerByBet: " + logParam.ToString());
            // Convert.ToString turns an absent token into an empty string, so the defaults below
            // cover missing and empty fields alike.
            string gameId = Convert.ToString(param["gameId"]);
            string fromDate = Convert.ToString(param["fromDate"]);
            string toDate = Convert.ToString(param["toDate"]);
            string type = Convert.ToString(param["type"]);
            string totalRow = Convert.ToString(param["totalRow"]);
            string rowsOnPage = Convert.ToString(param["rowsOnPage"]);
            string seqPage = Convert.ToString(param["seqPage"]);
            string key = Convert.ToString(param["key"]);
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            // Defaults are type "1", totalRow "1000", page "1" and "1000000000" rows per page.
            // totalRow goes to the data layer as its own argument, next to the two paging values.
            if (string.IsNullOrEmpty(type)) type = "1";
            if (string.IsNullOrEmpty(totalRow)) totalRow = "1000";
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000";
            if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
            string language = Convert.ToString(param["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";
            try
            {
                string token = Convert.ToString(param["token"]);
                string channel = Convert.ToString(param["channel"]);
                // Redis settings are read from configuration on each call, and a new
                // redisConnection is built per request.
                string _RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(_RedisIp, _RedisPort, _RedisPass);
                // The connection has to be open first because checkToken is handed this same redis
                // object.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    objRes.responseCode = "-2";// system update
                    objRes.responseMessage = "System Update";
                    return Ok(objRes);
                }
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    objRes.responseCode = "35";//Check authen false
                    objRes.responseMessage = "Check Authen false";
                    return Ok(objRes);
                }
                // A missing key arrives here as "-1". A decrypted value that differs from
                // _keyConfig in any character, including letter case, yields -3.
                var keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    objRes.responseCode = "-3";//Check authen false
                    // The text comes from GetErrMessageFromErrCode with the cached service URL and
                    // key plus "0" and "APP", so it depends on that service's answer.
                    objRes.responseMessage = Common.GetErrMessageFromErrCode(objRes.responseCode, "0", errMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + objRes.ToString());
                    return Ok(objRes);
                }
                // Arguments in order: game id, from date, to date, type, total rows, rows per
                // page, page number.
                var dts = balanceDataAccess.cmsGetTop(gameId, fromDate, toDate, type, totalRow, rowsOnPage, seqPage);
                logger.Info("Call database cmsGetTop success:");
                // With &&, a null DataSet goes straight to the no-data branch (code 1). A DataSet
                // with no tables makes Tables[0] throw, which ends as -2.
                if (dts != null && dts.Tables[0].Rows.Count > 0)
                {
                    objRes.responseCode = "0";//Success
                    objRes.responseMessage = "Success";
                    // Paging values are taken from row 0 only.
                    objRes.rowsOnPage = dts.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    objRes.seqPage = dts.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    objRes.totalPage = dts.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // One lotoTopCus is created per row at the same index, so 10 rows give a
                    // 10-element listLotoCusTop in table order.
                    objRes.listLotoCusTop = new lotoTopCus[dts.Tables[0].Rows.Count];
                    for (int j = 0; j < dts.Tables[0].Rows.Count; j++)
                    {
                        lotoTopCus item = new lotoTopCus();
                        // Several properties read columns with different names: cusId reads "ID",
                        // birthday reads "BIRTHDATE", gentder reads "GENDER" and date reads
                        // "VSYSDATE".
                        item.seq = dts.Tables[0].Rows[j]["SEQ"].ToString();
                        item.money = dts.Tables[0].Rows[j]["MONEY"].ToString();
                        item.cusId = dts.Tables[0].Rows[j]["ID"].ToString();
                        item.actStatus = dts.Tables[0].Rows[j]["ACTSTATUS"].ToString();
                        item.address = dts.Tables[0].Rows[j]["ADDRESS"].ToString();
                        item.birthday = dts.Tables[0].Rows[j]["BIRTHDATE"].ToString();
                        item.district = dts.Tables[0].Rows[j]["DISTRICT"].ToString();
                        item.gentder = dts.Tables[0].Rows[j]["GENDER"].ToString();
                        item.idno = dts.Tables[0].Rows[j]["IDNO"].ToString();
                        item.idtype = dts.Tables[0].Rows[j]["IDTYPE"].ToString();
                        item.imageName1 = dts.Tables[0].Rows[j]["IMAGENAME1"].ToString();
                        item.imageName2 = dts.Tables[0].Rows[j]["IMAGENAME2"].ToString();
                        item.imageName3 = dts.Tables[0].Rows[j]["IMAGENAME3"].ToString();
                        item.imagePath = dts.Tables[0].Rows[j]["IMAGEPATH"].ToString();
                        // isdn is filled from the "users" column. If any of these column names is
                        // missing from the result, the indexer throws ArgumentException and the
                        // whole request becomes -2.
                        item.isdn = dts.Tables[0].Rows[j]["users"].ToString();
                        item.language = dts.Tables[0].Rows[j]["LANGUAGE"].ToString();
                        item.precinct = dts.Tables[0].Rows[j]["PRECINCT"].ToString();
                        item.province = dts.Tables[0].Rows[j]["PROVINCE"].ToString();
                        item.subId = dts.Tables[0].Rows[j]["SUBID"].ToString();
                        item.subName = dts.Tables[0].Rows[j]["SUBNAME"].ToString();
                        item.isConfirm = dts.Tables[0].Rows[j]["IS_CONFIRM"].ToString();
                        item.date = dts.Tables[0].Rows[j]["VSYSDATE"].ToString();
                        item.lastUpdate = dts.Tables[0].Rows[j]["LAST_UPDATE"].ToString();
                        objRes.listLotoCusTop[j] = item;
                    }
                }
                else
                {
                    objRes.responseCode = "1";//No data
                    objRes.responseMessage = "Nodata"; 
                }
            }
            catch (Exception e2)
            {
                // Exceptions from the try are logged with their full text and answered with -2.
                // The message set on the previous line is replaced by the one
                // GetErrMessageFromErrCode returns.
                logger.Info("getResultOfTerm exception: " + e2.ToString());
                objRes.responseCode = "-2";//Err SQL
                objRes.responseMessage = "System upgrade";
                objRes.responseMessage = Common.GetErrMessageFromErrCode(objRes.responseCode, "0", errMessage, keyPostGetErrCodeMessage, "APP");
            }
            // Every outcome handled in this method is HTTP 200. Callers read responseCode to tell
            // success (0), no data (1), token failure (35), key mismatch (-3) and errors (-2)
            // apart.
            return Ok(objRes);
        }
    }
}
