/*
 * Returns ticket-purchase detail rows for a back-office listing. The endpoint follows the same
 * steps as the prize-detail one: it parses the JSON body, defaults empty filters to "-1", obtains
 * or reconnects the Redis connection cached under "redis", and verifies the token. It then calls
 * THAILAN_CMS_DETAIL_TICKET with the date range, msisdn and channelBuy. Rows from the first table
 * are mapped into detailTicketObj entries, and the outcome is reported only through responseCode
 * and responseMessage inside an Ok result.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

using log4net;

using ResfullApi.Models;
using CommonObj.lotoModel;
using CommonObj.model;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;


namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsDetailTicket([FromBody] dynamic sendData)
        {
            // The default "-1"/"Err unknow" pair is what the caller receives when an exception is
            // caught before the query succeeds.
            detailTicketList response = new detailTicketList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            logger.Info("Request from UI cmsDetailTicket: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string channel = string.Empty, fromDate = string.Empty, toDate = string.Empty, msisdn = string.Empty,
                token = string.Empty, channelBuy = string.Empty;
            try {
                // The body is bound as dynamic; its text form is parsed into a JObject so fields
                // can be read by key.
                var jsonObj = JObject.Parse(sendData.ToString());
                token = Convert.ToString(jsonObj["token"]);
                channel = Convert.ToString(jsonObj["channel"]);
                fromDate = Convert.ToString(jsonObj["fromDate"]);
                toDate = Convert.ToString(jsonObj["toDate"]);
                channelBuy  = Convert.ToString(jsonObj["channelBuy"]);
                msisdn  = Convert.ToString(jsonObj["msisdn"]);


                // Five filters are defaulted here; token is left as read, so a missing token
                // reaches checkToken as an empty string.
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(channelBuy)) channelBuy = "-1";
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";

                var app = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                var app1 = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                var app2 = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // RemoteIpAddress is the direct peer's address, and checkToken receives it
                // together with the token.
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // A missing key and a stored null are handled alike, and both lead to a new
                // connection being made and cached.
                if (!memoryCache.TryGetValue("redis", out redisConnection infoRedisCache) || infoRedisCache == null)
                {

                    var cacheExpOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    infoRedisCache = new redisConnection(app, app1, app2);
                    // The result of this first connect is ignored here; the isConnet test below
                    // catches a failed attempt.
                    infoRedisCache.connet();
                    memoryCache.Set("redis", infoRedisCache, cacheExpOptions);
                }
                // A dropped or never-established connection gets exactly one reconnect attempt; if
                // that fails, the request returns "-2".
                if (!infoRedisCache.isConnet())
                {
                    if (!infoRedisCache.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);

                    }
                    var cacheExpOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    // The reconnected instance is stored again so its sliding and absolute expiry
                    // start over.
                    memoryCache.Set("redis", infoRedisCache, cacheExpOptions);
                }
                if (!CommonFunction.checkToken(clientIp, token, channel, infoRedisCache, logger))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    // The failure text is fetched from Redis for code "35" and the request's
                    // channel.
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(infoRedisCache, channel, response.responseCode, "0");
                    logger.Info("cmsDetailTicket response : " + response.ToString());
                    return Ok(response);
                }
                DataSet ds = ResfullApi.Models.bet.lotoDataAccess.THAILAN_CMS_DETAIL_TICKET(fromDate, toDate, msisdn, channelBuy);

                // The success code is set before mapping, so an empty or null DataSet still
                // answers "0" with no list assigned.
                response.responseCode = "0";
                response.responseMessage = "Success";
                logger.Info("Call database THAILAN_CMS_DETAIL_TICKET success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.list = new CommonObj.lotoModel.detailTicketObj[ds.Tables[0].Rows.Count];

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        CommonObj.lotoModel.detailTicketObj obj = new CommonObj.lotoModel.detailTicketObj();
                        obj.stt = ds.Tables[0].Rows[i]["stt"].ToString();
                        // The users column fills msisdn, and random_id fills termId; the names
                        // differ from the object's fields.
                        obj.msisdn = ds.Tables[0].Rows[i]["users"].ToString();
                        obj.dateBuy = ds.Tables[0].Rows[i]["time_buy"].ToString();
                        obj.ticket = ds.Tables[0].Rows[i]["ticket"].ToString();
                        obj.pack = ds.Tables[0].Rows[i]["pack"].ToString();
                        obj.packId = ds.Tables[0].Rows[i]["pack_id"].ToString();
                        obj.packMoney = ds.Tables[0].Rows[i]["pack_money"].ToString();

                        obj.termId = ds.Tables[0].Rows[i]["random_id"].ToString();
                        obj.termDateStart = ds.Tables[0].Rows[i]["time_term_start"].ToString();
                        obj.termDateEnd = ds.Tables[0].Rows[i]["time_term_end"].ToString();
                        obj.termDateRandom = ds.Tables[0].Rows[i]["time_term_random"].ToString();
                        // NULL columns come out as empty strings because DBNull.Value converts to
                        // "".
                        obj.mt = ds.Tables[0].Rows[i]["mt_ticket"].ToString();
                        obj.channel = ds.Tables[0].Rows[i]["channel"].ToString();
                        response.list[i] = obj;

                    }
                }
                return Ok(response);
            }
            catch (Exception ex) {
                // The exception is logged and not rethrown, so the method still returns the
                // prepared response below.
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }

            logger.Info("confirmTicket response : " + response.ToString());
            return Ok(response);
        }
        

    }
}
