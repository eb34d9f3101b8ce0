/*
 * Serves a POST endpoint that returns one set of aggregate traffic totals for a game and date
 * range, from balanceDataAccess.cmsGetTraficTotal. The totals are unique users, tickets, money
 * bought, winning tickets and money won. It shares the three cached configuration entries with the
 * other endpoints in this partial class and checks in the same order: Redis connection, token,
 * then encrypted key. Unlike the list endpoints, it takes no paging input and maps just the first
 * result row into lotoTraficTotal.
 */
using System;
using Microsoft.CSharp;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using log4net;
using System.Data;
using ApiProcess.Models;
using Newtonsoft.Json.Linq;
using ApiProcess.Models.bet;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsGetTraficTotal([FromBody] object sendData)
        {
            string urlPostOut = string.Empty;
            string keyPostOut = string.Empty;
            string _keyConfig = string.Empty;

            // A miss leaves urlPostOut null, which triggers a read from the "webConfig" section
            // and a cache write under the shared name.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostOut);
            if (string.IsNullOrEmpty(urlPostOut))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                urlPostOut = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostOut, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostOut);
            if (string.IsNullOrEmpty(keyPostOut))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                keyPostOut = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostOut, cacheEntryOptions);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                // Same policy as the other entries: dropped after 2 minutes unread, and at most 5
                // minutes after writing.
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddMinutes(5)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            lotoTraficTotal lotoTraficTotal = new lotoTraficTotal();
            lotoTraficTotal.responseCode = "-1";
            lotoTraficTotal.responseMessage = "Err unknow";

            // The log line is built from the raw body string passed through MaskRequestSecrets,
            // not from a pruned JObject clone as in the sibling endpoints.
            logger.Info("Request from UI getTotalWinnerByBet: " + MaskRequestSecrets(sendData.ToString()));
            // Parsing happens before the try, so invalid JSON escapes the action instead of
            // yielding -2.
            var data = JObject.Parse(sendData.ToString());
            string gameId = Convert.ToString(data["gameId"]);
            string fromDate = Convert.ToString(data["fromDate"]);
            string toDate = Convert.ToString(data["toDate"]);
            string key = Convert.ToString(data["key"]);
            // Convert.ToString maps a missing token to an empty string, so absent and empty
            // filters both default to "-1" and are passed to the data layer unchanged.
            if (string.IsNullOrEmpty(gameId))
                gameId = "-1";
            if (string.IsNullOrEmpty(fromDate))
                fromDate = "-1";
            if (string.IsNullOrEmpty(toDate))
                toDate = "-1";
            if (string.IsNullOrEmpty(key))
                key = "-1";
            string language = Convert.ToString(data["language"]);
            if (string.IsNullOrEmpty(language))
                language = "0";

            try
            {
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);

                string _RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // A new redisConnection is built per request, from settings read on each call.
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(_RedisIp, _RedisPort, _RedisPass);
                bool bl = redis.connet();
                if (bl == false)
                {
                    logger.Info("Connect to redis false");
                    lotoTraficTotal.responseCode = "-2";
                    lotoTraficTotal.responseMessage = "System Update";
                    return Ok(lotoTraficTotal);
                }
                // checkToken gets the live connection, so it runs only after connet succeeds. A
                // false result means code 35, and the key check is skipped.
                bool check = CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                if (check == false)
                {
                    logger.Info("Authen token false");
                    lotoTraficTotal.responseCode = "35";
                    lotoTraficTotal.responseMessage = "Check Authen false";
                    return Ok(lotoTraficTotal);
                }
                // key is at least "-1" here, so Decrypt gets a non-null string; a throw from it is
                // handled by the catch as -2.
                string keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    lotoTraficTotal.responseCode = "-3";
                    lotoTraficTotal.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(lotoTraficTotal.responseCode, "0", urlPostOut, keyPostOut, "APP");
                    logger.Info("Responase to web: " + lotoTraficTotal.ToString());
                    return Ok(lotoTraficTotal);
                }

                // Only three filters go to the data layer, in order: game id, from date, to date.
                System.Data.DataSet ds = ResfullApi.Models.bet.balanceDataAccess.cmsGetTraficTotal(gameId, fromDate, toDate);
                logger.Info("Call database cmsGetTraficTotal success:");
                // Only row 0 is read, and further rows are ignored. A result row with unique_users
                // 120 comes back as the string "120" in uniqueUsers, and a DBNull value becomes an
                // empty string.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    lotoTraficTotal.responseCode = "0";
                    lotoTraficTotal.responseMessage = "Success";
                    lotoTraficTotal.uniqueUsers = ds.Tables[0].Rows[0]["unique_users"].ToString();
                    lotoTraficTotal.totalTicket = ds.Tables[0].Rows[0]["ticket"].ToString();
                    lotoTraficTotal.totalMoney = ds.Tables[0].Rows[0]["money_buy"].ToString();
                    lotoTraficTotal.totalTicketWin = ds.Tables[0].Rows[0]["ticket_win"].ToString();
                    lotoTraficTotal.totalMoneyWin = ds.Tables[0].Rows[0]["money_win"].ToString();
                }
                else
                {
                    lotoTraficTotal.responseCode = "1";
                    lotoTraficTotal.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the try, such as database or column-name errors, end as -2, with
                // the message replaced by the GetErrMessageFromErrCode result.
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                lotoTraficTotal.responseCode = "-2";
                lotoTraficTotal.responseMessage = "System upgrade";
                lotoTraficTotal.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(lotoTraficTotal.responseCode, "0", urlPostOut, keyPostOut, "APP");
            }
            // Every outcome handled in this method is HTTP 200, with the status in responseCode.
            return Ok(lotoTraficTotal);
        }
    }
}
