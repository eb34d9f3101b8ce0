/*
 * Returns prize totals per prize name for a date range and buying channel. The endpoint parses the
 * JSON body into a dynamic JObject and reads token, channel, fromDate, toDate and channelBuy,
 * replacing empty ones with "-1". It obtains the Redis connection cached under "redis",
 * reconnecting once if needed, and validates the token. THAILAN_CMS_TOTAL_PRIZE is then called and
 * its first table is mapped into totalPrizeObj entries. Every return goes through Ok, and callers
 * must read responseCode: "0" success, "-2" Redis unavailable, "35" bad token, "-1" caught
 * exception.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using CommonObj.model;
using CommonObj.common;
using System.IO.Compression;
using log4net;
using log4net.Config;
using Microsoft.Extensions.Caching.Memory;
using System.Runtime.Serialization.Json;

using Microsoft.Extensions.Configuration;

using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]

        public IActionResult cmsTotalPrize([FromBody] dynamic sendData)
        {
            // The initial "-1"/"Err unknow" pair is the reply whenever an exception is caught
            // before the query completes.
            CommonObj.lotoModel.totalPrizeList response = new CommonObj.lotoModel.totalPrizeList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";

            logger.Info("Request from UI cmsTotalPrize: " + common.CommonFunction.maskSecrets(sendData.ToString()));


            string token = "", fromDate = "", toDate = "",channel="",channelBuy="";
            try
            {
                // Because jd is dynamic, each indexer and each Convert.ToString call below is
                // bound at run time; a missing key still ends up as an empty string.
                dynamic jd = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());

                token = Convert.ToString(jd["token"]);
                channel = Convert.ToString(jd["channel"]);
                fromDate = Convert.ToString(jd["fromDate"]);
                toDate = Convert.ToString(jd["toDate"]);
                channelBuy = Convert.ToString(jd["channelBuy"]);

                // Four filters are defaulted to "-1"; token keeps whatever was read, empty
                // included.
                if (String.IsNullOrEmpty(channel))
                    channel = "-1";
                if (String.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (String.IsNullOrEmpty(toDate))
                    toDate = "-1";
                if (String.IsNullOrEmpty(channelBuy))
                    channelBuy = "-1";

                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig","RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // The connection is fetched from the shared memory cache; when the key is absent
                // or evicted, redis stays null and a new one is built.
                this.memoryCache.TryGetValue("redis", out redis);

                if (redis == null)
                {
                    // The two-minute sliding window evicts an unused entry long before the
                    // twelve-month absolute expiry; Size applies only when the cache has a size
                    // limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()

    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
    .SetPriority(CacheItemPriority.High)
    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
    .SetSize(1024);


                    redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                    // The outcome of this connect is ignored, because the isConnet test below
                    // retries a failed attempt.
                    redis.connet();
                    this.memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                
                // A disconnected instance gets one reconnect attempt; failure ends with "-2".
                if (!redis.isConnet())
                {
                    
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }

                    var cacheEntryOptions = new MemoryCacheEntryOptions()

   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
   .SetPriority(CacheItemPriority.High)
   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
   .SetSize(1024);


                    // Re-storing the reconnected instance resets its expiry so the working
                    // connection stays cached.
                    this.memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // Token, channel and client IP are checked over Redis before the database is
                // queried.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // The message for code "35" comes from Redis by channel and code.
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, "0");
                    logger.Info("cmsTotalPrize response : " + response.ToString());
                    return Ok(response);
                }
                DataSet ds = ResfullApi.Models.bet.lotoDataAccess.THAILAN_CMS_TOTAL_PRIZE(fromDate, toDate, channelBuy);

                // Success is recorded before mapping, so a null or empty DataSet returns "0" with
                // list unassigned.
                response.responseCode = "0";
                response.responseMessage = "Success";

                logger.Info("Call database THAILAN_CMS_TOTAL_PRIZE success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.list = new CommonObj.lotoModel.totalPrizeObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        CommonObj.lotoModel.totalPrizeObj totalPrize = new CommonObj.lotoModel.totalPrizeObj();

                        totalPrize.stt = ds.Tables[0].Rows[i]["stt"].ToString();
                        // The winner_detail column fills prizeName; NULL values become empty
                        // strings through ToString.
                        totalPrize.prizeName = ds.Tables[0].Rows[i]["winner_detail"].ToString();
                        totalPrize.totalTicket = ds.Tables[0].Rows[i]["total_ticket"].ToString();
                        totalPrize.totalPlayer = ds.Tables[0].Rows[i]["total_player"].ToString();
                        totalPrize.totalMoney = ds.Tables[0].Rows[i]["total_money"].ToString();

                        response.list[i] = totalPrize;
                    }
                }
                return Ok(response);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the response prepared so far is
                // returned below.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }
            logger.Info("confirmTicket response : " + response.ToString());
            return Ok(response);
        }
    }
}
