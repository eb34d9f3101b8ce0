/*
 * Handles a POST that searches the free-ticket store for the requested ticket pattern and pages
 * the result. The JSON body is parsed and missing fields get defaults; then a Redis connection
 * shared through the memory cache under "redis" is fetched, created or reconnected. The request
 * must pass, in order, the token check, a match between the token's msisdn and the requested one,
 * a blacklist check, and a check that the game's current term ended no more than five minutes ago.
 * Any failure returns at once with its own code. On success the matching keys are counted and
 * paged, then stored with the reply in Redis under the msisdn, while the reply itself carries only
 * the counts and the term.
 */
namespace ApiProcessToken.Controllers
{
    using System;
    using CommonObj.common;
    using log4net;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Caching.Memory;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using CommonObj.lotoModel;
    using CommonObj.model;

    public partial class thailanloto : ControllerBase
    {
        // POST api/<controller>
        [HttpPost]
        public IActionResult startSeach([FromBody]object sendData)
        {
            // Starts as code -1 so that an exception caught below returns this generic failure,
            // unless a later step has already overwritten the fields.
            searchTicketResponse res = new searchTicketResponse();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            logger.Info("Request from UI startSeach: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            var _requestId = String.Empty;
            var language = String.Empty;
            var _ticket = String.Empty;
            var token = String.Empty;
            var msisdn = String.Empty;
            var channel = String.Empty;
            var _gameId = String.Empty;
            var _rowOnPage = "0";
            try
            {
                var jObject = JObject.Parse(sendData.ToString());
                // Convert.ToString on a missing property gives an empty string, which the defaults
                // below replace.
                _requestId = Convert.ToString(jObject["requestId"]);
                language = Convert.ToString(jObject["language"]);
                _ticket = Convert.ToString(jObject["ticket"]);
                msisdn = Convert.ToString(jObject["msisdn"]);
                token = Convert.ToString(jObject["token"]);
                channel = Convert.ToString(jObject["channel"]);
                _rowOnPage = Convert.ToString(jObject["rowOnPage"]);
                _gameId = Convert.ToString(jObject["gameId"]);
                res.requestId = _requestId;

                //check params
                if (String.IsNullOrEmpty(_requestId)) _requestId = "";
                // Language "0" is the default, and getErrCodeObjFromRedis treats anything other
                // than "1" as "0" anyway; channel and gameId get no default.
                if (String.IsNullOrEmpty(language)) language = "0";
                if (String.IsNullOrEmpty(token)) token = "";
                // With msisdn "-1", the token comparison below passes only for a token whose own
                // msisdn is "-1".
                if (String.IsNullOrEmpty(msisdn)) msisdn = "-1";
                // rowOnPage falls back to 10. An explicit "0" is kept and makes the page division
                // below throw DivideByZeroException, which the outer catch turns into the -1
                // reply.
                if (String.IsNullOrEmpty(_rowOnPage)) _rowOnPage = "10";

                string _RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string _RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string _RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The address is used only in checkToken's log lines.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis = null;
                // The connection is shared between requests through the memory cache, and the
                // other actions of this controller read and write the same "redis" key.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // A two-minute sliding window drops an unused connection from the cache after
                    // two idle minutes; the entry carries size 1024 and high priority for cache
                    // compaction.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    // Keep in cache for this time, reset time if accessed.
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    // Remove from cache after this time, regardless of sliding expiration
                    .SetAbsoluteExpiration(DateTimeOffset.Now.AddMonths(12))
                    .SetSize(1024);
                    // Set cache priority to keep in cache during LRU cleanup if not accessed.
                    cacheEntryOptions.Priority = CacheItemPriority.High;

                    redis = new redisConnection(_RedisIp, _RedisPort, _RedisPass);
                    // The result of this first connect isn't checked here; the isConnet test below
                    // retries once and rejects the request if that also fails.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                if (!(redis.isConnet()))
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");

                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("buyTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    // Keep in cache for this time, reset time if accessed.
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    // Remove from cache after this time, regardless of sliding expiration
                    .SetAbsoluteExpiration(DateTimeOffset.Now.AddMonths(12))
                    .SetSize(1024);
                    // Set cache priority to keep in cache during LRU cleanup if not accessed.
                    cacheEntryOptions.Priority = CacheItemPriority.High;
                    // Storing the entry again after a successful reconnect restarts its expiry
                    // times.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                //check access token, msisdn, channel

                tokenObj tokenObj = null;
                // checkToken also renews the token's lifetime in Redis and, on success, fills
                // tokenObj with the stored token.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("buyTicket response : " + res.ToString());
                    return Ok(res);
                }

                if (tokenObj != null)
                {
                    // A valid token is refused when it was issued for a different msisdn than the
                    // one in the body.
                    if (tokenObj.msisdn != msisdn)
                    {
                        logger.Info("Authen token false");
                        res.responseCode = "35";
                        res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                        logger.Info("buyTicket response : " + res.ToString());
                        return Ok(res);
                    }
                }

                // Type "2" and service "-1" select the lookup. A null result means the number is
                // not listed, and both outcomes are cached in Redis for ten seconds.
                blacklistObj black = CommonFunction.getBlackListFromRedis(redis, "2", "-1", msisdn);
                if (black != null)
                {
                    logger.Info("Blacklist roi" + msisdn);
                    res.responseCode = "26";
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("buyTicket response : " + res.ToString());
                    return Ok(res);
                }

                logger.Info("So nay ko blacklist" + msisdn);

                //check time
                termObj termInfo = CommonFunction.getTermObjObjFromRedis(redis, _gameId);

                DateTime _endDate = new DateTime();
                try
                {
                    // When no term exists, getTermObjObjFromRedis returns an empty termObj with a
                    // null endDate, so ParseExact throws. The empty catch leaves _endDate at
                    // DateTime.MinValue, and the time check below then rejects the request.
                    _endDate = DateTime.ParseExact(termInfo.endDate, "dd/MM/yyyy HH:mm:ss", null);
                }
                catch
                {

                }
                logger.Info("_endDate chua add 5 phut: " + _endDate.ToString());
                TimeSpan addTime = new TimeSpan(0, 5, 0);
                // The term stays searchable for five minutes past its end: an end of 18:00:00
                // allows requests until 18:05:00.
                _endDate = _endDate + addTime;
                logger.Info("_endDate da add 10 phut: " + _endDate.ToString());
                DateTime dNow = DateTime.Now;
                logger.Info("dNow : " + dNow.ToString());
                if (dNow > _endDate)
                {
                    logger.Info("He thong bi loi, het thoi gian choi cua ky nay roi nhe");
                    res.responseCode = "-2";
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("buyTicket response : " + res.ToString());
                    return Ok(res);
                }

                logger.Info("Check thoi gian da OK, xin moi tiep tuc");
                // Reads the keys of the free-ticket store that match the requested ticket text as
                // a pattern; the list itself is only written to Redis below, not returned.
                var _allKeyTicket = redis.getAllkeyByPatternRegex(redis.DB_INDEX_DATA_TICKET_UNIQUE_FREE, _ticket);

                //tinh total page
                var _total = _allKeyTicket.Count;
                // Pages are rounded up. With 23 keys at 10 per page the remainder is 3, so 23 / 10
                // + 1 = 3 pages; 20 keys give exactly 2.
                var _numberPageMod = _total % Convert.ToInt32(_rowOnPage);
                var _numberPage = Convert.ToInt64(0);
                if (_numberPageMod == 0)
                    _numberPage = _total / Convert.ToInt32(_rowOnPage);
                else
                    _numberPage = _total / Convert.ToInt32(_rowOnPage) + 1;

                res.responseCode = "0";
                // The success message is looked up like the error messages, by channel, code and
                // language.
                res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                res.termObj = termInfo;
                res.requestId = _requestId;
                res.rowOnPage = _rowOnPage.ToString();
                res.totalRow = _total.ToString();
                res.totalPage = _numberPage.ToString();
                // A fresh 32-character hex id for this search.
                res.transId = CommonFunction.getGuiId();

                // Pairs the matched keys with the reply; this pair is stored, not sent back.
                searchTicketResult _tmp = new searchTicketResult();
                _tmp.listTicket = _allKeyTicket;
                _tmp.searchInfo = res;

                var _tmpTimeOut = redis.TOKEN_TIMEOUT_DEFAULT;
                TimeSpan _timmeout = new TimeSpan(0, 0, _tmpTimeOut);
                // Keyed by msisdn in the search database, so a new search by the same number
                // writes the same key; it lasts TOKEN_TIMEOUT_DEFAULT seconds.
                redis.setByKey(redis.DB_INDEX_DATA_TICKET_SEARCH, msisdn, _tmp.ToString(), _timmeout);
            }
            catch (Exception ex)
            {
                // Any exception, including bad JSON or a zero page size, ends here and returns res
                // as it stood, normally code -1.
                logger.Info("getCurentTerm exception: " + ex.ToString());
                logger.Info("buyTicket response : " + res.ToString());
                return Ok(res);
            }

            return Ok(res);

        }
    }
}
