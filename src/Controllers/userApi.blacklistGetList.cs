/*
 * Returns blacklist entries filtered by msisdn, type, serviceId and users. The body is logged with
 * the token value masked by a regex, and empty filters (and language) fall back to "-1". The
 * shared Redis connection is taken from memoryCache or created, the token is checked, and on
 * failure the message text is looked up in Redis by channel, code and language.
 * usersDataAccess.blackGettList then provides the rows, and each one is copied into a
 * blackListGetList entry of ret.list. Errors in parsing, Redis, the database or column mapping
 * give responseCode "-2".
 */
namespace ApiProcess.Controllers
{
    using System;
    using System.Data;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.Extensions.Caching;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.Configuration;
    using ResfullApi.Models;
    using ApiProcess.Models.balance;
    using log4net;
    using Newtonsoft.Json.Linq;
    using static CommonObj.common.CommonFunction;
    using ApiProcess.Models;

    public partial class userApi : ControllerBase
    {


        [HttpPost()]
        public IActionResult blacklistGetList([FromBody] object sendData)
        {
            // The pattern matches a "token" key, optional spaces around the colon and a quoted
            // value. For example {"token" : "abc"} is logged as {"token":"***"}; a token that is
            // not a quoted string is left as is.
            logger.Info("New request income blacklistGetList :" + System.Text.RegularExpressions.Regex.Replace(Convert.ToString(sendData), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));
            // These defaults remain only if a path returns before assigning; every later path sets
            // its own code.
            ApiProcess.Models.balance.blackListGetListArr ret = new ApiProcess.Models.balance.blackListGetListArr();
            ret.responseCode = "-1";
            ret.responseMessage = "Err unknow";
            try
            {
                JObject check = (JObject)JObject.Parse(sendData.ToString());
                string type = Convert.ToString(check["type"]);
                string msisdn = Convert.ToString(check["msisdn"]);
                string serviceId = Convert.ToString(check["serviceId"]);
                string users = Convert.ToString(check["users"]);
                // "-1" marks a filter the client left empty, and it is what blackGettList receives
                // in its place.
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
                string channel = Convert.ToString(check["channel"]);
                string token = Convert.ToString(check["token"]), language = Convert.ToString(check["language"]);
                // Language falls back to "-1" here, whereas updateCoins, ChangeCoinToMoney and the
                // chat handlers use "0"; the value reaches only getErrCodeObjFromRedis.
                if (string.IsNullOrEmpty(language)) language = "-1";

                string redis_ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redis_port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redis_pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // This shares the "redis" cache entry with the other userApi actions, so a
                // connection made by any of them is reused here.
                memoryCache.TryGetValue<CommonObj.common.redisConnection>("redis", out redis);
                if (redis == null)
                {
                    // The entry is dropped after two idle minutes even though its absolute limit
                    // is twelve months.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    // Save data in cache.

                    redis = new CommonObj.common.redisConnection(redis_ip, redis_port, redis_pass);
                    // A failed connect here is not fatal yet, because the isConnet() check below
                    // retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // This second attempt is the last one; if it fails the request ends with "-2"
                    // and nothing is stored in the cache.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        ret.responseCode = "-2";
                        ret.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + ret.ToString());
                        return Ok(ret);
                    }
                    else
                    {
                        // Caching again after a reconnect replaces the entry and restarts its
                        // expiration timers.
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        // Save data in cache.
                        memoryCache.Set("redis", redis, cacheEntryOptions);

                    }

                }
                // This overload of checkToken receives tokenObj by ref and may fill it in.
                CommonObj.model.tokenObj tokenObj = null;
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    ret.responseCode = "35";
                    // The error text for code "35" is fetched from Redis per channel and language
                    // instead of being fixed here.
                    ret.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, ret.responseCode, language);
                    logger.Info("confirmTicket response : " + ret.ToString());
                    return Ok(ret);
                }
                // The argument order is msisdn, type, serviceId, users, which differs from the
                // order the fields were read.
                DataSet ds = usersDataAccess.blackGettList(msisdn, type, serviceId, users);
                logger.Info("Call database blackGettList success:");
                // Success is set before the row check, so an empty result still answers "0" with
                // list left unassigned.
                ret.responseCode = "0";
                ret.responseMessage = "Success";
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // The array is sized to the exact row count, so each index below is filled
                    // once.
                    ret.list = new blackListGetList[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        blackListGetList temp = new blackListGetList();
                        // Database columns map onto renamed fields: ID to id, SV_ID to serviceId,
                        // VSYSDATE to sysdate, USERS to users. A missing column throws and turns
                        // the reply into "-2".
                        temp.id = ds.Tables[0].Rows[i]["ID"].ToString();
                        temp.msisdn = ds.Tables[0].Rows[i]["msisdn"].ToString();
                        temp.type = ds.Tables[0].Rows[i]["type"].ToString();
                        temp.serviceId = ds.Tables[0].Rows[i]["SV_ID"].ToString();
                        temp.sysdate = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        temp.users = ds.Tables[0].Rows[i]["USERS"].ToString();
                        ret.list[i] = temp;
                    }
                }

            }
            catch (Exception e)
            {
                logger.Info("exception: " + e.ToString());
                // An exception inside the loop still leaves the rows already copied in ret.list.
                ret.responseCode = "-2";
                ret.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + ret.ToString());
            return Ok(ret);
        }
       

    }
}
