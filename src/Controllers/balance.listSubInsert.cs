/*
 * Inserts a record through balanceDataAccess.blistSubInsert from a JSON request body. Request keys
 * are held under local names of their own: "code" as balance_nid, "name" as lic_nid and "users" as
 * status. subType defaults to "2" and other empty fields to "-1". A redisConnection shared through
 * memoryCache under "redis" is reused, created or reconnected, and the token must pass
 * CommonFunction.checkToken before the insert runs. The first row's status and msg then become the
 * HTTP 200 reply; "35" marks a rejected token and "-2" a Redis or exception failure.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using ResfullApi;
using CommonObj;
using CommonObj.common;
using ResfullApi.Models;
using log4net;
using ResfullApi.Models.balance;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// The response starts as -1 / "Err unknow" so a path that never sets it reports an unknown
        /// error.
        /// </summary>
        public IActionResult listSubInsert([FromBody] Object sendData) {
            logger.Info("New request income listSubInsert :" + maskRequestToken(sendData));
            CommonObj.model.Response resp = new CommonObj.model.Response();
            resp.responseCode = "-1";
            resp.responseMessage = "Err unknow";
            try
            {
                // get balance nid, balance nid, licensee nid, subType, status if != null data set default.
                dynamic jsonData = JObject.Parse(sendData.ToString());
                //decode field from class and assign
                string balance_nid = Convert.ToString(jsonData["code"]);

                // "name" is stored as lic_nid and later passed as the second argument of
                // blistSubInsert.
                String lic_nid = Convert.ToString(jsonData["name"]);

                String subType = Convert.ToString(jsonData["subType"]);

                // The "users" key is the one read into status; no separate "status" key is read
                // here.
                String status = Convert.ToString(jsonData["users"]);

                String note = Convert.ToString(jsonData["note"]);



                string token = Convert.ToString(jsonData["token"]);

                string channel = Convert.ToString(jsonData["channel"]);

                string language = Convert.ToString(jsonData["language"]);
                

                if (string.IsNullOrEmpty(balance_nid))
                    balance_nid = "-1";
                if (string.IsNullOrEmpty(lic_nid))
                    lic_nid = "-1";
                // An empty subType defaults to "2", not "-1" like the other fields; token and
                // channel get no default before checkToken.
                if (string.IsNullOrEmpty(subType))
                    subType = "2";
                if (string.IsNullOrEmpty(note))
                    note = "-1";
                if (string.IsNullOrEmpty(status))
                    status = "-1";
                if (string.IsNullOrEmpty(language))
                    language = "-1";

                //get host ip
                string RedisIPAddress = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPasswd = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // TryGetValue declares redisClient inline; it is null when the entry is missing or
                // has expired after two idle minutes.
                memoryCache.TryGetValue("redis", out redisConnection redisClient);
                if (redisClient == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);

                    // Save data in cache.
                    redisClient = new redisConnection(RedisIPAddress, redisPort, redisPasswd);
                    // The outcome of this first connet is left to the isConnet check below, which
                    // retries once.
                    redisClient.connet();
                    memoryCache.Set("redis", redisClient, cacheEntryOptions);
                }
                if (!redisClient.isConnet())
                {
                    // if connet fail set again
                    if (!redisClient.connet())
                    {
                        logger.Info("Connect to redis false");
                        resp.responseCode = "-2";
                        resp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + resp.ToString());
                        // Returning here means the token is never checked and the database is not
                        // called while Redis is unreachable.
                        return Ok(resp);
                    }
                    // This is reached only after a successful reconnect, since the failed case
                    // returns above; setting the entry again refreshes its expiration.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);

                    // Save data in cache.
                    memoryCache.Set("redis", redisClient, cacheEntryOptions);
                }

                CommonObj.model.tokenObj tokenObj = null;
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redisClient,logger,ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resp.responseCode = "35";
                    resp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redisClient, channel, resp.responseCode,language);
                    logger.Info("confirmTicket response : " + resp.ToString());
                    return Ok(resp);
                }
                // database 
                DataSet ds = balanceDataAccess.blistSubInsert(balance_nid, lic_nid, note, status, subType);

                logger.Info("Call database blistSubInsert success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0) {
                    // get code and msg from database
                    logger.Info("Call database success blistSubInsert not null");
                    // The database status value is returned to the caller as responseCode
                    // unchanged.
                    resp.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    resp.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }else
                {
                    logger.Info("Call database success blistSubInsert is null");
                    resp.responseCode = "-1";
                    resp.responseMessage = "Err unknow";
                }

            }
            catch (Exception ex)
            {
                // default code and msg if exception
                logger.Info("exception: " + ex.ToString());
                resp.responseCode = "-2";
                resp.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + resp.ToString());

            return Ok(resp);
        }

    }
}
