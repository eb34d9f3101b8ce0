/*
 * Returns prize-winner detail rows for a back-office listing. The endpoint reads its filters from
 * the JSON body and replaces empty ones with "-1". It then takes a Redis connection that all
 * requests share through the memory cache under the key "redis", checks the caller's token with
 * it, and calls THAILAN_CMS_DETAIL_PRIZE. Each row of the first result table is copied into a
 * detailPrizeObj. Every return goes through Ok, so the outcome is carried in responseCode: "0" for
 * success, "-2" when Redis can't be reached, "35" for a rejected token, and "-1" when an exception
 * is caught before the query finishes.
 */
using System;
using log4net;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj;
using CommonObj.lotoModel;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using CommonObj.common;
using CommonObj.model;
using ResfullApi.Models.bet;
using ApiProcessToken;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using ResfullApi.Models;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsDetailPrize([FromBody] Object sendData)
        {
            // The response starts as the generic failure "-1"/"Err unknow", so an exception thrown
            // before the success code is set returns exactly this.
            detailPrizeList res = new detailPrizeList();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            // The body goes through maskSecrets before it is logged, so the raw request text never
            // reaches the log directly.
            logger.Info("Request from UI cmsDetailPrize: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            
            string token = String.Empty, channelBuy = String.Empty, fromDate = String.Empty, toDate = String.Empty, 
                msisdn = String.Empty, channel = String.Empty, winnerCode = String.Empty, prizeMoney = String.Empty,
                redisIp, redisPort, redisPass, clientIp;
            try
            {
                // The body is bound as a plain object, and its ToString text is parsed again as
                // JSON; malformed JSON throws here and ends in the catch with code "-1".
                JObject JOSendData = JObject.Parse(sendData.ToString());

                // A missing key yields a null token, which Convert.ToString turns into an empty
                // string, so absent fields reach the empty checks below.
                token = Convert.ToString(JOSendData["token"]);
                channel = Convert.ToString(JOSendData["channel"]);
                fromDate = Convert.ToString(JOSendData["fromDate"]);
                toDate = Convert.ToString(JOSendData["toDate"]);
                channelBuy = Convert.ToString(JOSendData["channelBuy"]);
                msisdn = Convert.ToString(JOSendData["msisdn"]);
                prizeMoney = Convert.ToString(JOSendData["prizeMoney"]);
                

                // Empty filters become "-1" so the data-access call always gets a non-empty
                // string; token gets no default and goes to checkToken as read.
                if (String.IsNullOrEmpty(channel)) channel = "-1";
                if (String.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (String.IsNullOrEmpty(toDate)) toDate = "-1";
                if (String.IsNullOrEmpty(channelBuy)) channelBuy = "-1";
                if (String.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (String.IsNullOrEmpty(prizeMoney)) prizeMoney = "-1";
                

                // These settings are read on every request, but they are only used when a new
                // connection has to be built.
                redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // TryGetValue leaves redis null when the key was never set or the entry has been
                // evicted; both cases build a new connection.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The two-minute sliding expiration drops an entry that nobody reads for two
                    // minutes, well before the twelve-month absolute limit. The next request then
                    // connects again. Size only counts when the cache is configured with a size
                    // limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = System.DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked, because the isConnet test
                    // just below retries and reports the failure either way.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // This test covers both a new connection whose first attempt failed and a cached
                // one that has dropped. There is one retry, and if it fails the request ends with
                // "-2".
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
                    // After a successful reconnect the same instance is stored again with fresh
                    // options, which restarts its expiry clock.
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = System.DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024
                    };

                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // The client IP, token and channel are all passed to the check, which runs against
                // the shared Redis connection.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    // For code "35" the message is looked up in Redis by channel and code rather
                    // than fixed here.
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, "0");
                    logger.Info("cmsDetailPrize response : " + res.ToString());
                    return Ok(res);
                }
                DataSet ds = lotoDataAccess.THAILAN_CMS_DETAIL_PRIZE(fromDate, toDate, msisdn, channelBuy, prizeMoney);
                // Success is set before the rows are read, so a null or empty result still returns
                // "0" with list left unassigned.
                res.responseCode = "0";
                res.responseMessage = "Success";
                logger.Info("Call database THAILAN_CMS_DETAIL_PRIZE success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    res.list = new detailPrizeObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        detailPrizeObj obj = new detailPrizeObj();
                        // Each column is copied as text, and a database NULL becomes an empty
                        // string through DBNull's ToString.
                        obj.stt = ds.Tables[0].Rows[i]["stt"].ToString();
                        obj.msisdn = ds.Tables[0].Rows[i]["msisdn"].ToString();
                        obj.ticket = ds.Tables[0].Rows[i]["ticket"].ToString();
                        obj.pack = ds.Tables[0].Rows[i]["pack"].ToString();
                        obj.packId = ds.Tables[0].Rows[i]["pack_id"].ToString();
                        obj.dateBuy = ds.Tables[0].Rows[i]["time_buy"].ToString();
                        obj.channel = ds.Tables[0].Rows[i]["channel"].ToString();
                        obj.termId = ds.Tables[0].Rows[i]["term_id"].ToString();
                        obj.termDateStart = ds.Tables[0].Rows[i]["time_term_start"].ToString();
                        obj.termDateEnd = ds.Tables[0].Rows[i]["time_term_end"].ToString();
                        obj.termDateRandom = ds.Tables[0].Rows[i]["time_term_random"].ToString();
                        // The winner_code, winner_detail and winner_money columns fill prizeCode,
                        // prizeName and prizeMoney.
                        obj.prizeCode = ds.Tables[0].Rows[i]["winner_code"].ToString();
                        obj.prizeName = ds.Tables[0].Rows[i]["winner_detail"].ToString();
                        obj.prizeMoney = ds.Tables[0].Rows[i]["winner_money"].ToString();
                        obj.reuslt = ds.Tables[0].Rows[i]["result"].ToString();
                        obj.dateSendEvoucher = ds.Tables[0].Rows[i]["time_send_evoucher"].ToString();
                        obj.status = ds.Tables[0].Rows[i]["status"].ToString();
                        obj.evoucher = ds.Tables[0].Rows[i]["evoucher"].ToString();
                        obj.expireDate = ds.Tables[0].Rows[i]["e_expire_date"].ToString();
                        obj.mt = ds.Tables[0].Rows[i]["mt_winner"].ToString();
                        res.list[i] = obj;
                    }
                }
                return Ok(res);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and control falls through to the shared
                // return below.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }
            logger.Info("confirmTicket response : " + res.ToString());
            return Ok(res);
        }
    }
}
