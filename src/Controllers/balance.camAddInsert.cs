/*
 * Sends the campaignId, serviceId, note, users, ussdDisplay and keyRegister values from the
 * request to a database insert, and returns the status and message the database reports, after
 * checking the caller's token. The JSON body is read into strings with blanks given defaults. A
 * Redis connection is taken from the memory cache under key "redis" or created, reconnected once
 * if needed, and passed to the token check. Only a request with an accepted token reaches the
 * insert, and the first row of the first result table decides the response code and message. All
 * outcomes are returned with HTTP 200.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using CommonObj;
using CommonObj.common;
using CommonObj.model;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camAddInsert([FromBody] object sendData)
        {
            logger.Info("New request income balanceInsert :" + maskRequestToken(sendData));
            Response rp = new Response();
            rp.responseCode = "-1";              //0 ok khac error
            rp.responseMessage = "Err unknow";
            try
            {
                // The body arrives as an object and is parsed again from its string form, so
                // fields can be read by name.
                dynamic dynObj = JObject.Parse(sendData.ToString());

                string campaignId = Convert.ToString(dynObj["campaignId"]);
                string serviceId = Convert.ToString(dynObj["serviceId"]);
                string note = Convert.ToString(dynObj["note"]);
                string user = Convert.ToString(dynObj["users"]);
                string ussdDisplay = Convert.ToString(dynObj["ussdDisplay"]);
                string keyRegister = Convert.ToString(dynObj["keyRegister"]);
                string token = Convert.ToString(dynObj["token"]);
                string channel = Convert.ToString(dynObj["channel"]);
                string language = Convert.ToString(dynObj["language"]);

                // Blank campaign, service, ussdDisplay, keyRegister, user and language values
                // become "-1". The note is passed through as read, with no default.
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (string.IsNullOrEmpty(ussdDisplay)) ussdDisplay = "-1";
                if (string.IsNullOrEmpty(keyRegister)) keyRegister = "-1";
                if (string.IsNullOrEmpty(user)) user = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // khởi tạo kết nối redis
                redisConnection redis;
                // TryGetValue leaves redis null on a miss. The null test, not the returned flag,
                // decides whether to build a new connection.
                var cacheData = memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry is removed after two minutes without reads, or after twelve months
                    // at most. The new handle is stored even if its first connect failed, because
                    // the check below retries.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);

                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // One reconnect is attempted. If it fails, the request returns -2 before the token
                // is checked; otherwise the handle is stored again to renew its expiry.
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        rp.responseCode = "-2";              //0 ok khac error
                        rp.responseMessage = "System Update";

                        logger.Info("confirmTicket response : " + rp);
                        return Ok((rp));
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                tokenObj tokenObj = null;
                // checkToken validates the token with the client IP and channel through Redis. On
                // refusal, code 35 gets a message from Redis for that channel and language.
                if (CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)          // function check token
                {
                    logger.Info("Authen token false");
                    rp.responseCode = "35";              //0 ok khac error 
                    rp.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, rp.responseCode, language);
                    logger.Info("confirmTicket response : " + rp);
                    return Ok((rp));
                }
                // truyen tham so goi sang class database

                DataSet ds_regist = ResfullApi.Models.balance.balanceDataAccess.camAddInsert(campaignId, serviceId, note, user, ussdDisplay, keyRegister);
                logger.Info("Call database balInsert success:");
                // The database decides the outcome: status and msg from the first row of the first
                // table become the response code and message. A null DataSet or an empty first
                // table leaves -1. A DataSet with no tables throws on Tables[0] and ends in the
                // catch with -2.
                if (ds_regist != null && ds_regist.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success ds_regist not null");
                    rp.responseCode = ds_regist.Tables[0].Rows[0]["status"].ToString();              //0 ok khac error 
                    rp.responseMessage = ds_regist.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    rp.responseCode = "-1";
                    rp.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, Redis or the database are logged and answered with -2.
                logger.Info("exception: " + ex);
                rp.responseCode = "-2";
                rp.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + rp);
            return Ok((rp));
        }
    }
}
