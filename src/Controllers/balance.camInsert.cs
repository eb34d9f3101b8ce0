/*
 * Creates a campaign. The JSON body supplies the campaign's code, name, date and hour window,
 * rule, priority, balance and expiry ids, status, display settings, title, flags and users. After
 * a token check through the Redis connection shared in the memory cache,
 * balanceDataAccess.camInsert writes the campaign, and the first result row gives status, msg and
 * the new id. Every outcome returns HTTP 200, with -2 for Redis or exception failures, 35 for a
 * rejected token and -1 when no row comes back.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using ResfullApi.Models.balance;
using CommonObj;
using CommonObj.model;
using ApiProcess.Models.balance;

namespace ApiProcess.Controllers
{
    public partial class balance: ControllerBase {

        public IActionResult camInsert([FromBody] dynamic sendData)
        {

            // Log lines for this action carry the label balanceInsert.
            logger.Info("New request income balanceInsert :" + maskRequestToken(sendData));
            // campaignInsert adds an id field to the usual code and message pair, and it is filled
            // only when a result row comes back.
            campaignInsert responeModel = new campaignInsert();
            responeModel.responseCode = "-1";
            responeModel.responseMessage = "Err unknow";
            try
            {
                dynamic d = JObject.Parse(sendData.ToString());
                // The JSON keys code and name are held as riskId and riskName and passed in those
                // positions to camInsert.
                string riskId = Convert.ToString(d["code"]);
                string riskName = Convert.ToString(d["name"]);

                string fromDate = Convert.ToString(d["fromDate"]);
                string toDate = Convert.ToString(d["toDate"]);
                string fromHour = Convert.ToString(d["fromHour"]);
                string toHour = Convert.ToString(d["toHour"]);
                string rule = Convert.ToString(d["rule"]);
                string priority = Convert.ToString(d["priority"]);
                string balanceId = Convert.ToString(d["balanceId"]);
                string expireDateId = Convert.ToString(d["expireDateId"]);

                string status = Convert.ToString(d["status"]);
                string note = Convert.ToString(d["note"]);
                string numberDisplay = Convert.ToString(d["numberDisplay"]);
                string addType = Convert.ToString(d["addType"]);
                string title = Convert.ToString(d["title"]);
                string isDefault = Convert.ToString(d["isDefault"]);
                string isMyservice = Convert.ToString(d["isMyservice"]);
                string users = Convert.ToString(d["users"]);

                // Only four fields get defaults: riskId and users become -1, numberDisplay and
                // addType become 1. The others, dates and hours included, are passed as sent and
                // may be empty.
                if(string.IsNullOrEmpty(riskId))
                    riskId = "-1";
                if (string.IsNullOrEmpty(numberDisplay))
                    numberDisplay = "1";
                if (string.IsNullOrEmpty(addType))
                    addType = "1";
                if (string.IsNullOrEmpty(users))
                    users = "-1";

                string token = Convert.ToString(d["token"]);
                string channel = Convert.ToString(d["channel"]);
                string language = Convert.ToString(d["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                // A null RemoteIpAddress throws here and is reported as -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // TryGetValue leaves the inline out variable null when the key is absent, and the
                // next test catches that case.
                memoryCache.TryGetValue("redis", out CommonObj.common.redisConnection redisConnection);
                if (redisConnection == null)
                {

                    // Two-minute sliding and twelve-month absolute expiration; Size 1024 counts
                    // only if the cache has a SizeLimit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);
                    redisConnection = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // A failed first connect is not acted on here; the isConnet test below retries
                    // once.
                    redisConnection.connet();
                    memoryCache.Set("redis", redisConnection, cacheEntryOptions);
                }
                // The shared connection can drop between requests, so it is tested every time and
                // reconnected once before the request is refused with -2.
                if (!redisConnection.isConnet())
                {
                    if (!redisConnection.connet())
                    {
                        logger.Info("Connect to redis false");

                        responeModel.responseCode = "-2";
                        responeModel.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responeModel.ToString());
                        return Ok(responeModel);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetPriority(CacheItemPriority.High)
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetSize(1024);
                        // Storing the entry again after a successful reconnect restarts its
                        // sliding and absolute expiration.
                        memoryCache.Set("redis", redisConnection, cacheEntryOptions);
                    }
                }
                tokenObj tokenObj = null;
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token,channel, redisConnection, logger,ref tokenObj))
                {
                    logger.Info("Authen token false");


                    responeModel.responseCode = "35";
                    // The message for code 35 is read from Redis by channel, code and language.
                    responeModel.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redisConnection,channel, responeModel.responseCode,language);
                    logger.Info("confirmTicket response : " + responeModel.ToString());
                    return Ok(responeModel);
                }
                else
                {

                    DataSet responseData = null;
                    // Position decides which value reaches which database parameter. users sits
                    // between note and numberDisplay, which differs from the order of the JSON
                    // fields.
                    responseData = balanceDataAccess.camInsert(riskId, riskName, fromDate, toDate, fromHour, toHour, rule, priority, balanceId, expireDateId, status, note, users, numberDisplay, addType,
                        title, isDefault, isMyservice);


                    logger.Info("Call database balInsert success:");
                    // Only the first row of the first table is read. A missing table, or a missing
                    // status, msg or id column, throws and is reported as -2.
                    if (responseData != null && responseData.Tables[0].Rows.Count > 0)
                    {
                        logger.Info("Call database success ds_regist not null");

                        responeModel.responseCode = responseData.Tables[0].Rows[0]["status"].ToString();
                        responeModel.responseMessage = responseData.Tables[0].Rows[0]["msg"].ToString();
                        responeModel.id = responseData.Tables[0].Rows[0]["id"].ToString();



                    }
                    else
                    {
                        logger.Info("Call database success ds_regist is null");
                        responeModel.responseCode = "-1";
                        responeModel.responseMessage = "Err unknow";
                    }

                }
            }
            catch (Exception e)
            {
                // Every exception, from parsing to the insert, becomes -2 System upgrade.
                logger.Info("exception: " + e.ToString());
                responeModel.responseCode = "-2";
                responeModel.responseMessage = "System upgrade";
            }
            // responeModel is concatenated directly, which calls its ToString just as the explicit
            // calls in the other branches do.
            logger.Info("Responase to web: " + responeModel);
            return Ok(responeModel);
        }

    }

}
