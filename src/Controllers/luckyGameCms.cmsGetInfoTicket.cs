/*
 * Looks up paged ticket records for the CMS. The action loads three settings through the shared
 * memoryCache: the error-message service URL, its key, and the expected API key. It then reads the
 * filter and paging fields from the JSON body, replacing blanks with fixed defaults. The Redis
 * connection, token check and decrypted-key check must all pass before
 * balanceDataAccess.cmsGetInfoTicket runs. The first result table is mapped row by row into
 * cmsTicketInfo objects, and the page metadata is taken from the first row. Every outcome is an
 * HTTP 200 whose responseCode tells success ("0"), no data ("1") or a failure code apart.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using CommonObj;
using log4net;
using log4net.Config;
using ApiProcess.Models.bet;
using ApiProcessToken.Controllers;
using CommonObj.common;
using System.Data;
using ResfullApi.Models.bet;
using ApiProcess.Models;
using ResfullApi.Models;
using Newtonsoft.Json;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsGetInfoTicket([FromBody] object sendData)
        {

            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            // Each setting is cached on its own. A miss leaves the variable null, so the value is
            // read from webConfig and stored. An empty value is stored too, but it is re-read on
            // each request because IsNullOrEmpty stays true.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // The object-initializer form sets the same limits as the fluent setters used
                // elsewhere in the controller: 2 minutes sliding, 5 minutes absolute, and a size
                // of 1024 against any SizeLimit.
                var cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheOptions);
            }
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheOptions);
            }
            cmsTicketInfoList ticketInfo = new cmsTicketInfoList();
            ticketInfo.responseCode = "-1";
            ticketInfo.responseMessage = "Err unknow";

            // The body is logged only after it passes through MaskRequestSecrets, rather than in
            // its raw form.
            logger.Info("Request from UI getTotalWinnerByBet: " + MaskRequestSecrets(sendData.ToString()));

            // The body arrives as object, so it is converted to text and parsed into a JObject.
            // Fields are read by name, and a missing field comes out of Convert.ToString as null
            // or empty.
            dynamic data = JObject.Parse(sendData.ToString());
            string gameId = Convert.ToString(data["gameId"]);
            string msisdn = Convert.ToString(data["msisdn"]);
            string fromDate = Convert.ToString(data["fromDate"]);
            string toDate = Convert.ToString(data["toDate"]);
            string rowsOnPage = Convert.ToString(data["rowsOnPage"]);
            string seqPage = Convert.ToString(data["seqPage"]);
            string key = Convert.ToString(data["key"]);
            
            // Blank filters become "-1" and reach the database call unchanged. A blank key also
            // becomes "-1", which still has to pass the decrypt-and-compare check.
            if (string.IsNullOrEmpty(gameId))
                gameId = "-1";
            if (string.IsNullOrEmpty(msisdn))
                msisdn = "-1";
            if (string.IsNullOrEmpty(fromDate))
                fromDate = "-1";
            if (string.IsNullOrEmpty(toDate))
                toDate = "-1";
            if (string.IsNullOrEmpty(key))
                key = "-1";
            // With no page size given, 1000000000 rows per page and page 1 are sent, so any result
            // smaller than that arrives on a single page.
            if (string.IsNullOrEmpty(rowsOnPage))
                rowsOnPage = "1000000000";
            if (string.IsNullOrEmpty(seqPage))
                seqPage = "1";
            
            string language = Convert.ToString(data["language"]);
            if (string.IsNullOrEmpty(language))
                language = "0";
            try
            {
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                string REDIS_ID = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string REDIS_PORT = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string REDIS_PASS = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis = new redisConnection(REDIS_ID, REDIS_PORT, REDIS_PASS);
                // The token can only be checked once Redis has connected. A failed connection
                // returns -2 with a fixed message, and a failed token check returns 35. Neither
                // path calls the error-message service.
                if (!redis.connet())
                {
                    
                    logger.Info("Connect to redis false");
                    ticketInfo.responseCode = "-2";
                    ticketInfo.responseMessage = "System Update";
                    return Ok(ticketInfo);
                
                   
                }
                else
                {
                    if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                    {
                        logger.Info("Authen token false");
                        ticketInfo.responseCode = "35";
                        ticketInfo.responseMessage = "Check Authen false";
                        return Ok(ticketInfo);
                    }
                }
               
                // The decrypted key must equal the cached "key" setting. On a mismatch the -3
                // message is fetched from the error-message service, using the cached URL and key.
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    ticketInfo.responseCode = "-3";
                    ticketInfo.responseMessage = Common.GetErrMessageFromErrCode(ticketInfo.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
                    logger.Info("Responase to web: " + ticketInfo.ToString());
                    return Ok(ticketInfo);
                }

                // The six strings are passed in this order: filters first, then page size and page
                // number.
                DataSet dataSet = balanceDataAccess.cmsGetInfoTicket(gameId, msisdn, fromDate, toDate, rowsOnPage, seqPage);
                logger.Info("Call database cmsGetInfoTicket success:");
                if (dataSet != null & dataSet.Tables[0].Rows.Count > 0)
                {
                    ticketInfo.responseCode = "0";
                    ticketInfo.responseMessage = "Success";
                    // The paging metadata is read from row 0 only. Each returned row carries the
                    // ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE columns, so any row would give the same
                    // values.
                    ticketInfo.rowsOnPage = dataSet.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    ticketInfo.seqPage = dataSet.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    ticketInfo.totalPage = dataSet.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count, and index i holds row i, which keeps
                    // the database order. Every column is turned into a string with ToString.
                    ticketInfo.listTicketInfo = new cmsTicketInfo[dataSet.Tables[0].Rows.Count];
                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        cmsTicketInfo obj = new cmsTicketInfo();
                        obj.seq = dataSet.Tables[0].Rows[i]["SEQ"].ToString();
                        obj.id = dataSet.Tables[0].Rows[i]["ID"].ToString();
                        obj.billCode = dataSet.Tables[0].Rows[i]["BILL_CODE"].ToString();
                        obj.subId = dataSet.Tables[0].Rows[i]["SUBID"].ToString();
                        obj.users = dataSet.Tables[0].Rows[i]["USERS"].ToString();
                        obj.date = dataSet.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        obj.money = dataSet.Tables[0].Rows[i]["MONEY"].ToString();
                        obj.gameId = dataSet.Tables[0].Rows[i]["gameId"].ToString();
                        obj.ticket = dataSet.Tables[0].Rows[i]["STR"].ToString();
                        obj.note = dataSet.Tables[0].Rows[i]["NOTE"].ToString();
                        obj.randomId = dataSet.Tables[0].Rows[i]["RANDOM_ID"].ToString();
                        ticketInfo.listTicketInfo[i] = obj;
                    }
                }
                else
                {
                    // A result with zero rows is reported as code "1", not as an error, and
                    // listTicketInfo is left unset.
                    ticketInfo.responseCode = "1";
                    ticketInfo.responseMessage = "Nodata";
                }



            }
            catch (Exception ex)
            {
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                // Exceptions from Redis, the decrypt step, the database or the row mapping all
                // become -2. The message is then replaced by the text from the error-message
                // service.
                ticketInfo.responseCode = "-2";
                ticketInfo.responseMessage = "System upgrade";
                ticketInfo.responseMessage = Common.GetErrMessageFromErrCode(ticketInfo.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            return Ok(ticketInfo);
        }
    }
}
