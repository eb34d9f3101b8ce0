/*
 * Records an expiry setting against a campaign. The JSON body is parsed into campaign, expiry,
 * note and user fields, and the caller's token is checked against a Redis connection shared
 * through the in-memory cache. balanceDataAccess.camExpInsert then writes the record, and the
 * status and msg of the first returned row go back as responseCode and responseMessage. Every
 * outcome returns HTTP 200, and the kind of failure is carried in responseCode: -2 for Redis or
 * exceptions, 35 for a rejected token, -1 for an empty result.
 */
using System;
using System.Data;
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using ResfullApi.Models;
namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camExpireInsert([FromBody] object sendData)
        {
            // The body is logged through maskRequestToken rather than as raw text.
            logger.Info("New request income camExpireInsert :" + maskRequestToken(sendData));
            var response = new Response();
            // These defaults stand until one of the branches below overwrites them.
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            try
            {
                  dynamic data = JObject.Parse(sendData.ToString());
                string campaignId=Convert.ToString(data["campaignId"]) ;
                string expireId=Convert.ToString(data["expireId"]);
                string note=Convert.ToString(data["note"]) ;
                string users=Convert.ToString(data["users"]) ;
                // Missing or empty ids and users become the string -1 before the database call,
                // while note is passed on as sent and may be empty.
                if (string.IsNullOrEmpty(campaignId)) campaignId ="-1";
                if (string.IsNullOrEmpty(expireId)) expireId="-1";
                if (string.IsNullOrEmpty(users)) users ="-1";
                string token=Convert.ToString(data["token"]);
                string channel=Convert.ToString(data["channel"]);
                string language=Convert.ToString(data["language"]) ;
                if (string.IsNullOrEmpty(language)) language ="-1";
                string ip=ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port=ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass=ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null, this throws, and the catch below turns it into -2.
                string clientIp=HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // One redisConnection is shared by all requests under the cache key redis, and the
                // other balance actions read and write the same entry.
                memoryCache.TryGetValue("redis", out redis);
                 if (redis == null)
                {
                    // The entry is evicted after two minutes without a read, and in any case after
                    // twelve months; Size 1024 counts against the cache's SizeLimit when one is
                    // set.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    redis = new redisConnection(ip, port, pass);
                    // The result of this first connet is not checked here; the isConnet test below
                    // catches a failed connection and retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A cached connection may have dropped since it was stored, so it is tested on
                // every request and reconnected once before the request is refused with -2.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : "+response.ToString());
                        return Ok(response);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    // Storing the entry again after a successful reconnect restarts its expiration
                    // timers.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                tokenObj tokenObj=null;
                //kiểm tra token hợp lệ
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // The text for code 35 is looked up in Redis by channel, code and language, so
                    // a language of -1 is passed there as well.
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : "+response.ToString());
                    return Ok(response);
                }
                DataSet resultDataDB = ResfullApi.Models.balance.balanceDataAccess.camExpInsert(campaignId,expireId,note,users,channel,language);
                logger.Info("Call database camExpireInsert success:");
                // Only the first row of the first table is read. A DataSet with no tables, or a
                // row without status or msg columns, throws here and ends in the catch as -2.
                if ((resultDataDB != null) && (resultDataDB.Tables[0].Rows.Count>0))
                {
                    logger.Info("Call database success camExpireInsert not null");
                    response.responseCode = resultDataDB.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = resultDataDB.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    response.responseCode = "-1";
                    response.responseMessage = "Err unknow";
                }
            }catch (Exception ex)
            {
                // Any exception, from JSON parsing through the database call, ends here and
                // becomes -2 System upgrade.
                logger.Info("exception: "+ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: "+response.ToString());
            return Ok(response);
        }
    }
}
