/*
 * Serves a POST endpoint that returns a paged list of winning tickets, but only after the caller
 * passes a Redis-backed token check and an encrypted-key check. Three configuration values are
 * fetched through the shared memory cache: the error-message service URL, its key, and the
 * expected API key. Their cache names are reused by the other endpoints of this partial class, so
 * whichever endpoint runs first fills the cache for all. Request fields are read into strings with
 * "-1" or paging defaults. They then pass through the Redis connection, the token check and the
 * key comparison in that order, and any failure returns early with its own code. When all three
 * pass, balanceDataAccess.cmsGetTicketWin is called and its first table is mapped into
 * cmsTicketWinList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsGetTicketWin([FromBody] object sendData) {
            string urlGetMsgErrDb = string.Empty;
            string keyGetMsgErrDb = string.Empty;
            string _keyConfig = string.Empty;
            // TryGetValue leaves the out value null when the entry is missing or expired, so the
            // empty check below covers a cold cache, an expired entry and a stored empty string
            // alike; the last case reloads on every call.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlGetMsgErrDb);
            if (string.IsNullOrEmpty(urlGetMsgErrDb))
            {
                // The entry drops out 2 minutes after its last read or 5 minutes after it was
                // written, whichever comes first. The size of 1024 counts against the cache's
                // SizeLimit, and when a SizeLimit is configured every entry must carry a size.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                urlGetMsgErrDb = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlGetMsgErrDb, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyGetMsgErrDb);
            if (string.IsNullOrEmpty(keyGetMsgErrDb))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                keyGetMsgErrDb = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyGetMsgErrDb, cacheEntryOptions);
            }            
            // The expected key comes from the "key" setting, and the decrypted request key must
            // equal it exactly (ordinal, case-sensitive) before any data is returned.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            ApiProcess.Models.bet.cmsTicketWinList result = new ApiProcess.Models.bet.cmsTicketWinList();
            result.responseCode = "-1"; result.responseMessage = "Err unknow";
            // Parsing sits outside the try block, so a body that is not a JSON object throws out
            // of the action instead of producing the -2 response.
            JObject req = JObject.Parse(sendData.ToString());
            // Token and key are removed only from the deep-cloned copy that is logged; req keeps
            // them for the checks further down.
            JObject reqLog = (JObject)req.DeepClone();
            reqLog.Remove("token"); reqLog.Remove("key");
            logger.Info("Request from UI getTotalWinnerByBet: "+reqLog.ToString());
            // Variable names differ from the JSON fields: fromBy holds gameId, levelWin holds
            // fromDate, betId holds toDate, iType holds rowsOnPage and szQuery holds seqPage, and
            // they go to the data layer in that positional order.
            String fromBy = Convert.ToString(req["gameId"]);
            String msisdn = Convert.ToString(req["msisdn"]);
            String subId = Convert.ToString(req["subId"]);
            String levelWin = Convert.ToString(req["fromDate"]);
            String betId = Convert.ToString(req["toDate"]);
            string iType = Convert.ToString(req["rowsOnPage"]);
            string szQuery = Convert.ToString(req["seqPage"]);
            string language = Convert.ToString(req["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";
            string key = Convert.ToString(req["key"]);
            // An absent field yields a null token, which Convert.ToString turns into an empty
            // string, so missing and empty fields both get replaced here. With no paging input,
            // the query asks for page "1" with "1000000000" rows per page.
            if (string.IsNullOrEmpty(fromBy)) fromBy = "-1";
            if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
            if (string.IsNullOrEmpty(subId)) subId = "-1";
            if (string.IsNullOrEmpty(levelWin)) levelWin = "-1";
            if (string.IsNullOrEmpty(betId)) betId = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            if (string.IsNullOrEmpty(iType)) iType = "1000000000";
            if (string.IsNullOrEmpty(szQuery)) szQuery = "1";
            try
            {
                string token = Convert.ToString(req["token"]);
                string channel = Convert.ToString(req["channel"]);
                // Redis settings are read from configuration on every request rather than through
                // the cache, and a new connection object is created per call.
                string RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(RedisIp, RedisPort, RedisPass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    result.responseCode = "-2";
                    result.responseMessage = "System Update";
                    return Ok(result);
                }
                // checkToken is given the caller's IP, token and channel along with the live Redis
                // connection; a false result ends the request with code 35 before the key or
                // database is touched.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    result.responseCode = "35";
                    result.responseMessage = "Check Authen false";
                    return Ok(result);
                }
                // key was defaulted to "-1" above, so Decrypt receives a non-null string; anything
                // it throws is caught below and reported as -2.
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    result.responseCode = "-3";
                    // The -3 message text is looked up through GetErrMessageFromErrCode with the
                    // cached service URL and key, so it is not a fixed string.
                    result.responseMessage = Common.GetErrMessageFromErrCode(result.responseCode, "0", urlGetMsgErrDb, keyGetMsgErrDb, "APP");
                    logger.Info("Responase to web: "+result.ToString());
                    return Ok(result);
                }
                // Arguments in order: game id, msisdn, sub id, from date, to date, rows per page,
                // page number, all as strings.
                DataSet ds = ResfullApi.Models.bet.balanceDataAccess.cmsGetTicketWin(fromBy, msisdn, subId, levelWin,betId,iType,szQuery);
                logger.Info("Call database cmsGetTicketWin success:");
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    result.responseCode = "0"; result.responseMessage = "Success";
                    // Paging fields are read from the first row only; the other rows contribute
                    // list items, but their paging columns are not read.
                    result.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    result.seqPage =  ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    result.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count and filled by index, so 3 returned rows
                    // give listTicketWin[0] to [2] in table order. A DBNull value becomes an empty
                    // string through ToString. A missing column name throws ArgumentException,
                    // which lands in the catch as -2.
                    result.listTicketWin = new ApiProcess.Models.bet.cmsTicketWin[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.bet.cmsTicketWin rec = new ApiProcess.Models.bet.cmsTicketWin();
                        rec.seq = ds.Tables[0].Rows[i]["SEQ"].ToString();
                        rec.id = ds.Tables[0].Rows[i]["WINNER_ID"].ToString();
                        rec.date = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        rec.msisdn = ds.Tables[0].Rows[i]["MSISDN"].ToString();
                        rec.gameId = ds.Tables[0].Rows[i]["GAME_ID"].ToString();
                        rec.randomId = ds.Tables[0].Rows[i]["RANDOM_ID"].ToString();
                        rec.betId = ds.Tables[0].Rows[i]["BET_ID"].ToString();
                        rec.isPayOnline = ds.Tables[0].Rows[i]["IS_PAY_ONLINE"].ToString();
                        rec.isPay = ds.Tables[0].Rows[i]["IS_PAY"].ToString();
                        rec.winnerCode =  ds.Tables[0].Rows[i]["WINNER_CODE"].ToString();
                        rec.winnerName =  ds.Tables[0].Rows[i]["WINNER_NAME"].ToString();
                        result.listTicketWin[i] = rec;
                    }
                }
                else { result.responseCode = "1";  result.responseMessage = "Nodata"; }
            }
            catch (Exception ex)
            {
                // Exceptions from the try end here with code -2, including database errors,
                // column-mapping errors and decrypt failures. The message returned is the one
                // GetErrMessageFromErrCode gives for "-2", with "0" and "APP".
                logger.Info("getResultOfTerm exception: "+ex.ToString());
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
                result.responseMessage = Common.GetErrMessageFromErrCode(result.responseCode, "0",  urlGetMsgErrDb, keyGetMsgErrDb, "APP");
            }
            // Every outcome handled in this method, including token and key failures, goes out as
            // HTTP 200, with the status carried in responseCode.
            return Ok(result);
        }
    }
}
