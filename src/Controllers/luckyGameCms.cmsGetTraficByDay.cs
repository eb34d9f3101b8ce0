/*
 * Serves a POST endpoint that returns per-day traffic and revenue rows for a game over a date
 * range, paged, from balanceDataAccess.report_get_total_trafic. The body is accepted as dynamic
 * and turned into a JObject through its string form. The same defaults, Redis token check and
 * encrypted-key comparison as the other endpoints of this partial class are applied before the
 * query. Configuration values come from cache entries shared with those endpoints. Each result row
 * becomes a cmsRevenue item in cmsRevenueList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using ApiProcess.Models;
using System.Security.Cryptography;
using log4net;
using Microsoft.Extensions.Hosting;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using ApiProcess.Models.bet;
using CommonObj.common;
using ResfullApi.Models.bet;
using Newtonsoft.Json.Linq;
namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsGetTraficByDay([FromBody] dynamic sendData)
        {
            string urlConfig = "";
            string keyPassConfig = "";
            string _keyConfig = "";
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlConfig);
            if (string.IsNullOrEmpty(urlConfig))
            {
                // Object-initializer form of the same cache policy the sibling endpoints build
                // with setter calls: 2-minute sliding, 5-minute absolute, High priority, size
                // 1024.
                var cacheEntryOptions = new MemoryCacheEntryOptions
                 { AbsoluteExpiration = DateTime.Now.AddMinutes(5), Priority = CacheItemPriority.High, SlidingExpiration = TimeSpan.FromMinutes(2), Size = 1024 };
                urlConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlConfig, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPassConfig);
            if (string.IsNullOrEmpty(keyPassConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions
                 { AbsoluteExpiration = DateTime.Now.AddMinutes(5), Priority = CacheItemPriority.High, SlidingExpiration = TimeSpan.FromMinutes(2), Size = 1024 };
                keyPassConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPassConfig, cacheEntryOptions);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions
                 { AbsoluteExpiration = DateTime.Now.AddMinutes(5), Priority = CacheItemPriority.High, SlidingExpiration = TimeSpan.FromMinutes(2), Size = 1024 };
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }
            cmsRevenueList bo = new cmsRevenueList();
            bo.responseCode = "-1";
            bo.responseMessage = "Err unknow";
            // Because sendData is dynamic, ToString is bound at run time. The resulting string is
            // parsed outside the try, so a parse error escapes the action instead of yielding -2.
            JObject jsonData = JObject.Parse(sendData.ToString());
            // The logged copy has token and key removed, while jsonData keeps them for
            // authentication.
            JObject logData = (JObject)jsonData.DeepClone();
            logData.Remove("token");
            logData.Remove("key");
            logger.Info("Request from UI getTotalWinnerByBet: " + logData.ToString());
            string gameId = Convert.ToString(jsonData["gameId"]);
            string fromDate = Convert.ToString(jsonData["fromDate"]);
            string toDate = Convert.ToString(jsonData["toDate"]);
            string rowsOnPage = Convert.ToString(jsonData["rowsOnPage"]);
            string seqPage = Convert.ToString(jsonData["seqPage"]);
            string key = Convert.ToString(jsonData["key"]);
            string language = Convert.ToString(jsonData["language"]);
            // An absent or empty filter becomes "-1". Without paging input, the call asks for page
            // "1" with "1000000000" rows per page.
            if (string.IsNullOrEmpty(gameId)) gameId = "-1";
            if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
            if (string.IsNullOrEmpty(toDate)) toDate = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";

            if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000";
            if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
            if (string.IsNullOrEmpty(language)) language = "0";
            try
            {
                //Authen ban than truoc
                string token = Convert.ToString(jsonData["token"]);
                string channel = Convert.ToString(jsonData["channel"]);
                // Redis settings are read from configuration on every request rather than through
                // the cache.
                string redisIpend = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPortend = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPassend = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIpend, redisPortend, redisPassend);
                // A failed connection answers -2 before authentication, since checkToken needs the
                // live connection.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    bo.responseCode = "-2";
                    bo.responseMessage = "System Update";
                    return Ok(bo);
                }
                // The token is checked against the client IP taken from the connection, together
                // with the channel. A failure returns 35 and skips the key check.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    bo.responseCode = "35";
                    bo.responseMessage = "Check Authen false";
                    return Ok(bo);
                }
                // key was defaulted to "-1", so Decrypt never gets null; anything it throws is
                // handled by the catch as -2.
                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    bo.responseCode = "-3";
                    bo.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(bo.responseCode, "0", urlConfig, keyPassConfig, "APP");
                    logger.Info("Responase to web: " + bo.ToString());
                    return Ok(bo);
                }
                // Five string arguments in order: game id, from date, to date, rows per page, page
                // number.
                DataSet ds = balanceDataAccess.report_get_total_trafic(gameId, fromDate, toDate, rowsOnPage, seqPage);
                logger.Info("Call database " + "report_get_total_trafic" + " success:");

                // A DataSet with no tables makes Tables[0] throw, which ends in the catch as -2
                // rather than "Nodata".
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    bo.responseCode = "0";
                    bo.responseMessage = "Success";
                    // Paging fields come from the first row only.
                    bo.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    bo.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    bo.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    bo.listRevenue = new cmsRevenue[ds.Tables[0].Rows.Count];
                    // Rows map one-to-one by index into listRevenue. Values are copied through
                    // ToString, so number and date text follows the column type and the server's
                    // current culture, and DBNull becomes an empty string.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        cmsRevenue hi = new cmsRevenue();
                        hi.date = ds.Tables[0].Rows[i]["ngay"].ToString();
                        hi.gameId = ds.Tables[0].Rows[i]["gameId"].ToString();
                        hi.totalUser = ds.Tables[0].Rows[i]["unique_users"].ToString();
                        hi.totalTicket = ds.Tables[0].Rows[i]["ticket"].ToString();
                        hi.totalMoney = ds.Tables[0].Rows[i]["money_buy"].ToString();
                        hi.totalTicketWin = ds.Tables[0].Rows[i]["ticket_win"].ToString();
                        hi.totalMoneyWin = ds.Tables[0].Rows[i]["money_win"].ToString();
                        hi.rate = ds.Tables[0].Rows[i]["tyle"].ToString();
                        bo.listRevenue[i] = hi;
                    }
                }
                else
                {
                    bo.responseCode = "1";
                    bo.responseMessage = "Nodata";
                }
            }
            catch (Exception e)
            {
                // Exceptions from the try end as -2. The message returned is the
                // GetErrMessageFromErrCode result, which replaces the text set just before.
                logger.Info("getResultOfTerm exception: " + e.ToString());
                bo.responseCode = "-2";
                bo.responseMessage = "System upgrade";
                bo.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(bo.responseCode, "0", urlConfig, keyPassConfig, "APP");
            }
            // Every outcome handled in this method goes out as HTTP 200; the result is in
            // responseCode.
            return Ok(bo);
        }
    }
}
