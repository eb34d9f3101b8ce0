/*
 * Copies an existing campaign given by its id and returns the id that the copy produces. It parses
 * the body, logs it with the token value replaced, and reaches the token check through the Redis
 * connection shared in the memory cache. balanceDataAccess.camCopy is then called with only the
 * id. The first result row supplies status, msg and id for the campaignInsert reply. A Redis
 * failure or exception gives "-2", a rejected token "35", and no rows "-1".
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj;
using log4net.Repository;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camCopy([FromBody] dynamic sendData)
        {
            // Unlike the other masking regex, this replaces the whole pair, so "token" : "abc" is
            // logged as "token":"***" without its original spacing.
            logger.Info("New request income camCopy :" + Regex.Replace(sendData.ToString(), "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));
            // campaignInsert is used as the reply because, besides code and message, it has an id
            // field for the result.
            Models.balance.campaignInsert objResp = new Models.balance.campaignInsert();
            objResp.responseCode = "-1";
            objResp.responseMessage = "Err unknow";
            try
            {
                JObject tmp = JObject.Parse(sendData.ToString());
                string id = Convert.ToString(tmp["id"]);
                string users = Convert.ToString(tmp["users"]);

                // A missing id becomes "-1" and is still passed to camCopy.
                if (string.IsNullOrEmpty(id))
                    id = "-1";
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                string token = Convert.ToString(tmp["token"]);
                string channel = Convert.ToString(tmp["channel"]);
                string language = Convert.ToString(tmp["language"]);

                if (string.IsNullOrEmpty(language))
                    language = "-1";


                string redisIP = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass2 = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // The cached connection is reused; if it is missing, a new one is made and cached
                // with the same expiration settings.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetPriority(CacheItemPriority.High)
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIP, redisPort, redisPass2);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A connection that is down gets one reconnect attempt, and on failure the request
                // ends with "-2" before the token check.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        objResp.responseCode = "-2";
                        objResp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + objResp.ToString());
                        return Ok(objResp);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                          .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                          .SetPriority(CacheItemPriority.High)
                          .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                          .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;
                // The token is validated against the client IP and channel; failure gives "35"
                // with a Redis-sourced message in the requested language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    objResp.responseCode = "35";
                    objResp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, objResp.responseCode, language);
                    logger.Info("confirmTicket response : " + objResp.ToString());
                    return Ok(objResp);
                }
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camCopy(id);
              
                logger.Info("Call database camCopy success:");
                // A non-null set with at least one row is required before status, msg and id can
                // be read.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success ds_regist not null");
                    objResp.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    objResp.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                    // The row must contain an "id" column as well as status and msg; if any is
                    // missing, the lookup throws and the catch returns "-2".
                    objResp.id = ds.Tables[0].Rows[0]["id"].ToString();

                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    objResp.responseCode = "-1";
                    objResp.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Every thrown error, including bad JSON, ends as "-2" "System upgrade".
                logger.Info("exception: " + ex.ToString());
                objResp.responseCode = "-2";
                objResp.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + objResp.ToString());
            return Ok(objResp);
        }
    }
}
