/*
 * Updates a campaign's balance entry. The body supplies type, campaignId, balanceId, note, users
 * and id. The token inside it is masked by a regex before logging. After the shared Redis
 * connection is found in or put into the memory cache and the token is accepted, camBalUpdate
 * runs, and its first result row's status and msg form the reply. A Redis failure or exception
 * gives "-2", a rejected token "35", and an empty result "-1".
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using CommonObj.common;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.model;
using Newtonsoft.Json;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camBalanceUpdate([FromBody] object sendData)
        {
            // The regex keeps the key and quotes but blanks the value: "token" : "abc" is logged
            // as "token" : "***", with the original spacing kept.
            logger.Info("New request income camBalanceUpdate :" + Regex.Replace(sendData.ToString(), "(\"token\"\\s*:\\s*\")[^\"]*(\")", "$1***$2"));
            CommonObj.model.Response ret = new CommonObj.model.Response();
            ret.responseCode = "-1";
            ret.responseMessage = "Err unknow";
            try
            {
                JObject req = JObject.Parse(sendData.ToString());
                string type = Convert.ToString(req["type"]);
                string campaignId = Convert.ToString(req["campaignId"]);
                string balanceId = Convert.ToString(req["balanceId"]);
                string note = Convert.ToString(req["note"]);
                // The "users" key is held in iMOBus and "id" in Id; both go to camBalUpdate as
                // separate arguments.
                string iMOBus = Convert.ToString(req["users"]);
                string Id = Convert.ToString(req["id"]);
                
                string token = Convert.ToString(req["token"]);
                string channel = Convert.ToString(req["channel"]);
                string language = Convert.ToString(req["language"]);
                // Empty fields, type included, become "-1"; here type has no "0" default, and note
                // may still be empty.
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (string.IsNullOrEmpty(balanceId)) balanceId = "-1";
                if (string.IsNullOrEmpty(Id)) Id = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(iMOBus)) iMOBus = "-1";


                if (string.IsNullOrEmpty(language)) language = "-1";
                var ipResfull = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                var portResfull = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                var passResfull = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();



                redisConnection redis;
                // The connection shared under "redis" is reused; a null result means it is missing
                // or expired and is rebuilt with the same two-minute sliding expiration.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var op = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    redis = new redisConnection(ipResfull, portResfull, passResfull);
                    redis.connet();
                    memoryCache.Set("redis", redis, op);
                }

                // One reconnect is tried on a dropped connection; if it fails, the reply is "-2"
                // "System Update".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        ret.responseCode = "-2";
                        ret.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + ret.ToString());
                        return Ok(ret);
                    }
                    var op = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    memoryCache.Set("redis", redis, op);
                }


                tokenObj tokenObj = null;
                // The update runs only after the token passes; otherwise "35" is returned with a
                // channel- and language-specific message from Redis.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    ret.responseCode = "35";
                    ret.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, ret.responseCode, language);
                    logger.Info("confirmTicket response : " + ret.ToString());
                    return Ok(ret);
                }
                // The argument order here (Id and type last) must match the camBalUpdate
                // signature.
                DataSet ds_regist = ResfullApi.Models.balance.balanceDataAccess.camBalUpdate(campaignId, balanceId, note, iMOBus, channel, language, Id, type);
                logger.Info("Call database camBalanceUpdate success:");
                // A null result or one with no rows leaves "-1" and "Err unknow" as the answer.
                if (ds_regist != null & ds_regist.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success camBalanceUpdate not null");
                    ret.responseCode = ds_regist.Tables[0].Rows[0]["status"].ToString();
                    ret.responseMessage = ds_regist.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    logger.Info("Call database success ds_regist is null");
                    ret.responseCode = "-1";
                    ret.responseMessage = "Err unknow";

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged in full and reported as "-2" "System upgrade".
                logger.Info("exception: " + ex.ToString());
                ret.responseCode = "-2";
                ret.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + ret.ToString());
            return Ok(ret);
        }
    }
}
