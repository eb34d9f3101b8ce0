/*
 * Runs the SMS-sending database step for a game term on behalf of a subscriber. The JSON body is
 * parsed into string fields, with defaults for the ones left blank. A Redis connection is taken
 * from the in-memory cache, or created and cached, and its token check decides whether the
 * database call happens. The DataSet returned by that call is not inspected, so success is
 * reported as code 0 with a message looked up in Redis. A Redis failure, a failed token check and
 * a database exception each return Ok with a non-zero code, so the HTTP status on these paths is
 * 200.
 */
using ApiProcess.Models.bet;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using System;
using System.Data;


namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {

        [HttpPost]
        public IActionResult getExecuteSendSms([FromBody] object sendData)
        {
            // Code -1 and "Err unknow" stand until one of the outcomes below sets the code and
            // message.
            ResCommnon res = new ResCommnon();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            logger.Info("Request from UI getExecuteSendSms: " + MaskRequestSecrets(sendData));
            // Because dataObj is dynamic, the indexer lookups and the Convert.ToString calls bind
            // at run time. A missing field ends up null or empty, and the IsNullOrEmpty checks
            // below catch both.
            dynamic dataObj = JObject.Parse(sendData.ToString());
            // The step value is fixed at "1" and goes as the first argument to the database call.
            string step = "1";
            // The request's gameId is what this method passes on as the term id.
            string termId = Convert.ToString(dataObj["gameId"]);
            string msisdn = Convert.ToString(dataObj["msisdn"]);
            string totalRows = Convert.ToString(dataObj["totalRows"]);
            string channel = Convert.ToString(dataObj["channel"]);
            string type = Convert.ToString(dataObj["type"]);
            string language = Convert.ToString(dataObj["language"]);
            // Defaults when a field is blank: language becomes "1", totalRows becomes "1" and type
            // becomes "-1".
            if (String.IsNullOrEmpty(language))
            {
                language = "1";
            }
            if(String.IsNullOrEmpty(totalRows))
            {
                totalRows = "1";
            }
            if (String.IsNullOrEmpty(type))
            {
                type = "-1";
            }
            string token = Convert.ToString(dataObj["token"]);

          
            // The three Redis settings come from the "webConfig" section on every request, but
            // they are used only when no cached connection exists.
            string ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
            string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
            string pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
            // The client IP is passed to checkToken together with the token and the channel.
            string clientIp = HttpContext.Connection.RemoteIpAddress.ToString(); ;
            CommonObj.common.redisConnection redis;
            // The connection is kept in memoryCache under the key "redis". A miss or an evicted
            // entry leaves redis null.
            memoryCache.TryGetValue("redis", out redis);
            if (redis == null)
            {
                // The entry expires 12 months after it is set, or after 2 minutes without a read,
                // whichever comes first. Size counts against the cache's SizeLimit when one is
                // configured.
                var options = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMonths(12),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };

                // The new connection is cached even if this first connet() fails. The isConnet
                // check below then tries once more before the request is rejected.
                redis = new CommonObj.common.redisConnection(ip, port, pass);
                redis.connet();
                memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, options);
            }
            // A cached connection that has dropped is reconnected once. On success it is Set
            // again, which renews its expiry options.
            if (!redis.isConnet())
            {
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    res.responseCode = "-2";
                    res.responseMessage = "System Update";
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }
                else
                {
                    var options = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };

                    memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, options);
                }

            }
            // checkToken fills tokenObj through ref.
            CommonObj.model.tokenObj tokenObj = null;
            if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
            {
                try
                {
                    // Arguments go in this order: step, termId, msisdn, totalRows, channel, type.
                    // Any call that does not throw counts as success.
                    DataSet dataSet = ResfullApi.Models.bet.lotoDataAccess.getExecuteSendSms(step, termId, msisdn, totalRows, channel,type);
                    logger.Info("Call database getRerultTopSendSms success:");
                    res.responseCode = "0";
                    // The message text comes from Redis and is keyed by channel, response code and
                    // language.
                    res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);

                }
                catch (Exception ex)
                {
                    // An exception from the database call or from the code-0 message lookup
                    // becomes -2 "System Update".
                    logger.Info("getResultOfTerm exception: " + ex.ToString());

                    res.responseCode = "-2";
                    res.responseMessage = "System Update";
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);

                }
                return Ok(res);
            }
            else
            {
                logger.Info("Authen token false");
                // Code 35 marks a failed token check, and its message is also looked up in Redis.
                res.responseCode = "35";
                res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                logger.Info("confirmTicket response : " + res.ToString());
                return Ok(res);
            }

        }


    }
}
