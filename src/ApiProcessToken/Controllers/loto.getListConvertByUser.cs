/*
 * Returns a page of money-conversion records for a phone number. The request body is parsed and
 * logged with its token masked, and missing filters receive defaults. The shared Redis connection
 * is taken from the memory cache or reopened before the token is checked, and USER tokens may only
 * list their own msisdn. The filters go to getListConvertByUser, the paging totals come from the
 * first result row, and each row is mapped field by field into the returned list.
 */
using System;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http;
using System.Security.Cryptography;
using CommonObj;
using CommonObj.model;
using Newtonsoft.Json.Linq;
using System.Data;
using log4net.Repository;
using ResfullApi.Models;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        
        [HttpPost]
        public IActionResult getListConvertByUser([FromBody] object sendData)
        {
            lotoModel.convertMoneyListObj res = new lotoModel.convertMoneyListObj();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            
            try
            {
                // Parsing sits inside the try, so a body that is not a JSON object returns -1
                // instead of throwing out of the action.
                JObject data = JObject.Parse(sendData.ToString());
                // The log uses a deep copy, so masking the token there leaves data["token"] intact
                // for the token check below; a body without a token is logged as is.
                JObject logData = (JObject)data.DeepClone();
                if (logData["token"] != null) logData["token"] = "***";
                logger.Info("Request from UI getCurentTerm: " + logData.ToString());
                string token = Convert.ToString(data["token"]);
                string serviceId = Convert.ToString(data["serviceId"]);
                string msisdn = Convert.ToString(data["msisdn"]);
                string status = Convert.ToString(data["status"]);
                string orderBy = Convert.ToString(data["order"]);
                string rowsOnPage = Convert.ToString(data["rowsOnPage"]);
                string seqPage = Convert.ToString(data["seqPage"]);
                string channel = Convert.ToString(data["channel"]);
                string fromDate = Convert.ToString(data["fromDate"]);
                string toDate = Convert.ToString(data["toDate"]);
                string channelPayment = Convert.ToString(data["channelPayment"]);
                string language = Convert.ToString(data["language"]);
                if (string.IsNullOrEmpty(language)) language = "1";
                // Without rowsOnPage, the query gets a page size of 1000000000 with seqPage 1,
                // which asks for every row on one page. The other filters default to "-1", "ASC"
                // for order or "1" for language, and are passed to the query unchanged.
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (string.IsNullOrEmpty(status)) status = "-1";
                if (string.IsNullOrEmpty(orderBy)) orderBy = "ASC";
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(channelPayment)) channelPayment = "-1";
                string redisIP = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                common.redisConnection redis;
                // A missing entry creates and caches a new connection; otherwise the connection
                // cached by any action of this controller is reused.
                if(!memoryCache.TryGetValue("redis", out redis))                
                {
                    // The entry lives at most 12 months and is dropped after 2 minutes without a
                    // read; the size of 1024 counts against the cache's size limit when one is
                    // configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    redis = new common.redisConnection(redisIP, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                   
                }
                if (!redis.isConnet())
                {
                    // One reconnect is tried. A second failure returns -2 with a fixed text,
                    // because the message lookup goes through Redis.
                    if(!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        // Re-adding the object after a successful reconnect resets its expiry.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                  
                }
                tokenObj tokenObj =null;
                // checkToken sets tokenObj through ref, and a false result returns 35.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }
                // Only USER tokens are bound to the requested msisdn. A mismatch returns 35, and
                // other roles may list any number.
                if(tokenObj!= null && tokenObj.role == "USER")
                {
                    if(tokenObj.msisdn != msisdn)
                    {
                        logger.Info("Authen token false");
                        res.responseCode = "35";
                        res.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                        return Ok(res);
                    }
                }
                // Arguments are positional strings: serviceId, msisdn, status, order, page size,
                // page number, channel, language, the two dates and channelPayment.
                DataSet ds = ResfullApi.Models.bet.lotoDataAccess.getListConvertByUser(serviceId, msisdn, status, orderBy, rowsOnPage, seqPage, channel, language, fromDate, toDate, channelPayment);
                // Success is set before rows are checked. A null dataset or an empty page
                // therefore returns 0 with the list left unset, going through the log line at the
                // end.
                res.responseCode = "0";
                res.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Paging totals are read from the first row only, and the values in later rows
                    // are not read.
                    res.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    res.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    res.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    res.totalRow = ds.Tables[0].Rows[0]["TOTAL_ROW"].ToString();
                    // The array is sized to this page's row count, and row i fills slot i, so the
                    // list keeps the database order.
                    res.list = new lotoModel.convertMoneyObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        lotoModel.convertMoneyObj objTemp = new lotoModel.convertMoneyObj();
                        objTemp.seq = ds.Tables[0].Rows[i]["SEQ"].ToString();
                        objTemp.id = ds.Tables[0].Rows[i]["id"].ToString();
                        objTemp.acountSend=ds.Tables[0].Rows[i]["ACOUNT_SEND"].ToString();
                        objTemp.acountRecieve = ds.Tables[0].Rows[i]["ACOUNT_RECEIVE"].ToString();
                        objTemp.timeRequest = ds.Tables[0].Rows[i]["TIMEREQUEST"].ToString();
                        objTemp.timeTopup = ds.Tables[0].Rows[i]["TIMETOPUP"].ToString();
                        objTemp.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        objTemp.money = ds.Tables[0].Rows[i]["MONEY"].ToString();
                        objTemp.channelRequest = ds.Tables[0].Rows[i]["CHANNEL_REQUEST"].ToString();
                        objTemp.channelPayment = ds.Tables[0].Rows[i]["CHANNEL_PAYMENT"].ToString();
                        objTemp.reqeustId = ds.Tables[0].Rows[i]["REQEUST_ID"].ToString();
                        objTemp.responseId = ds.Tables[0].Rows[i]["RESPONSE_ID"].ToString();
                        objTemp.errCode = ds.Tables[0].Rows[i]["ERR_CODE"].ToString();
                        objTemp.errMsg = ds.Tables[0].Rows[i]["ERR_MSG"].ToString();
                        objTemp.serviceId = ds.Tables[0].Rows[i]["SERVICE_ID"].ToString();
                        res.list[i] = objTemp;
                    }
                    return Ok(res);
                }

            }
            catch (Exception ex)
            {
                // An exception, including a missing column while mapping, is logged and the
                // response built so far is returned. If it happens after the success code was set,
                // that 0 is kept.
                logger.Info("sendOtp exception: " + ex.ToString());
            }
            logger.Info("sendOtp response : " + res.ToString());
            return Ok(res);
        }
    }
}
