/*
 * Returns a paged list of short codes linked to campaigns after checking the caller's token.
 * Request fields are read from the JSON body and blanks are replaced with defaults. A Redis
 * connection is then taken from the in-process memory cache under key "redis", built or
 * reconnected when needed, and used by the token check. The lookup runs only after the token is
 * accepted; it returns the list and, through out parameters, the page size, page number and page
 * count that are copied into the response. Failures return HTTP 200 with code -2 or 35 in the
 * body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using log4net;
using System;
using CommonObj;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {


        // BANLANCE + DashBoard

        #region Camapaigns

        [HttpPost]
        public IActionResult caShortCodeGetList([FromBody] dynamic sendData)
        {
            // maskRequestToken replaces the token with *** before the body reaches the log.
            logger.Info("New request income caShortCodeGetList :" + maskRequestToken(sendData));
            // The initial -1 with "Err unknow" stays only if no later path sets a result.
            Models.balance.campaignScObjList e = new Models.balance.campaignScObjList();
            e.responseCode = "-1";
            e.responseMessage = "Err unknow";
            try
            {
                var json = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(json["users"]);
                string id = Convert.ToString(json["id"]);
                string campaignId = Convert.ToString(json["campaignId"]);
                string fromDate = Convert.ToString(json["fromDate"]);
                string toDate = Convert.ToString(json["toDate"]);
                string order = Convert.ToString(json["order"]);
                string rowsOnPage = Convert.ToString(json["rowsOnPage"]);
                string seqPage = Convert.ToString(json["seqPage"]);
                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);
                string language = Convert.ToString(json["language"]);

                // Filters left empty become "-1". Order defaults to asc, page size to a very large
                // number and page to 1, so a request without paging asks for page 1 at that large
                // size.
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(order)) order = "asc";
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";

                string _keyConfig = Common.GetValuesAppSetting("webConfig", "key");

                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(id)) id = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                common.redisConnection redis;
                // TryGetValue leaves redis null on a miss, and the null test that follows relies
                // on this.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry is dropped after two minutes without reads, capped at twelve
                    // months. The new handle is cached whether or not its first connect succeeded,
                    // because the isConnet check below retries.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                                       .SetPriority(CacheItemPriority.High)
                                                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                                       .SetSize(1024);
                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A single reconnect is tried. If it fails, the request ends with -2 and the token
                // is never checked.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        e.responseCode = "-2";
                        e.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + e.ToString());
                        return Ok(e);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                                   .SetPriority(CacheItemPriority.High)
                                                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                                   .SetSize(1024);

                    // Setting the entry again after reconnecting renews its sliding expiry.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                model.tokenObj tokenObj = null;
                // The token, client IP and channel are validated against Redis. A rejection
                // returns code 35 with a message looked up in Redis for that channel and language.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    e.responseCode = "35";
                    e.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, e.responseCode, language);
                    logger.Info("confirmTicket response : " + e.ToString());
                    return Ok(e);
                }

                string rOnPage, seqP, totalP;
                // The three out values come back as strings and go straight into the response
                // without parsing.
                var list = ApiProcessToken.Models.banlance.getListCommon.getListShortCodeOfCam(id, users, campaignId, fromDate
                    , toDate, order, rowsOnPage, seqPage, channel, language, out rOnPage, out seqP, out totalP);

                logger.Info("Call database balGetList success:");
                // Code 0 is set only once the lookup has returned without throwing.
                e.responseCode = "0";
                e.responseMessage = "Success";

                e.rowsOnPage = rOnPage;
                e.seqPage = seqP;
                e.totalPage = totalP;
                e.list = list;
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed body in JObject.Parse, ends here with -2.
                logger.Info("exception: " + ex.ToString());
                e.responseCode = "-2";
                e.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + e.ToString());
            return Ok(e);
        }
        #endregion
        
    }
}
