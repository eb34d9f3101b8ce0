/*
 * Returns a user's account record for a users and serviceid pair, guarded by the same Redis-backed
 * token check as the chat actions. The body is read twice: it is deserialized into
 * usersObjStatusRequest for users and serviceid, and parsed as a JObject for token, channel and
 * language. After the shared "redis" cache entry is created or reconnected, checkToken returns a
 * tokenObj, and a USER-role token may only query its own users value. The first row of
 * USERS_GET_STATUS fills the reply with status 0.
 */
using System;
using System.Data;
using CommonObj;
using CommonObj.common;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersCheckStatus([FromBody] Object sendData)
        {

            usersObjStatusResponse transactions_Response = new usersObjStatusResponse();
            try
            {
                // Malformed JSON makes this deserialization throw, and the catch then returns
                // status -1.
                usersObjStatusRequest _objrequest = JsonConvert.DeserializeObject<usersObjStatusRequest>(sendData.ToString());
                logger.Info("New request income usersCheckStatus :" + _objrequest.ToString());
                var json = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);
                string language = Convert.ToString(json["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "0";
                string redisServer = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                // On a cache miss a connection is built, connected and cached. A connect failure
                // is handled by the isConnet check that follows.
                if (redis == null)
                {
                    var options = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                    redis = new redisConnection(redisServer, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, options);
                }
                if (!redis.isConnet())
                {
                    // If one reconnect attempt fails, the reply is -2 "System Update". If it
                    // succeeds, the connection is cached again, which renews its expiration.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        transactions_Response.status = "-2";
                        transactions_Response.message = "System Update";
                        logger.Info("confirmTicket response : " + transactions_Response.ToString());
                        return Ok(transactions_Response);
                    }
                    else
                    {
                        var options = new MemoryCacheEntryOptions()
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetPriority(CacheItemPriority.High)
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetSize(1024);
                        memoryCache.Set("redis", redis, options);
                    }
                }
                CommonObj.model.tokenObj tokenObj = null;
                if (!CommonFunction.checkToken(clientIp, token, channel, redis,logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    transactions_Response.status = "35";
                    transactions_Response.message = "Check Authen false";
                    return Ok(transactions_Response);
                }
                // For example, a USER token for "a" asking about users "b" gets 35. Other roles,
                // or a null tokenObj, may query any users value.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.users != _objrequest.users)
                {
                    logger.Info("Authen token false");
                    transactions_Response.status = "35";
                    transactions_Response.message = "Check Authen false";
                    return Ok(transactions_Response);
                }
                DataSet _ds = usersDataAccess.USERS_GET_STATUS(_objrequest.users, _objrequest.serviceid);
                logger.Info("Call database USERS_GET_STATUS success:");
                // When there are no rows, the status and every other field stay as the constructor
                // left them.
                if (_ds != null & _ds.Tables[0].Rows.Count > 0)
                {
                    transactions_Response.status = "0";
                    transactions_Response.id = _ds.Tables[0].Rows[0]["id"].ToString();
                    transactions_Response.msisdn = _ds.Tables[0].Rows[0]["msisdn"].ToString();
                    transactions_Response.users = _ds.Tables[0].Rows[0]["users"].ToString();
                    // pass is always set to an empty string and never copied from the row.
                    transactions_Response.pass = string.Empty;
                    transactions_Response.serviceid = _ds.Tables[0].Rows[0]["serviceid"].ToString();
                    transactions_Response.dateregist = _ds.Tables[0].Rows[0]["dateregist"].ToString();
                    transactions_Response.isactive = _ds.Tables[0].Rows[0]["isactive"].ToString();
                    transactions_Response.channel = _ds.Tables[0].Rows[0]["channel"].ToString();
                    transactions_Response.bet_coin = _ds.Tables[0].Rows[0]["bet_coin"].ToString();
                    transactions_Response.cash_coin = _ds.Tables[0].Rows[0]["cash_coin"].ToString();
                    transactions_Response.role = _ds.Tables[0].Rows[0]["role"].ToString();
                    transactions_Response.ranking = _ds.Tables[0].Rows[0]["ranking"].ToString();
                    // language comes from the LANGUAGE column, not from the language value in the
                    // request.
                    transactions_Response.language = _ds.Tables[0].Rows[0]["LANGUAGE"].ToString();

                }
            }
            catch (Exception ex)
            {
                // An exception sets status to -1 and changes no other field.
                transactions_Response.status = ("-1");
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + transactions_Response.ToString());
            return Ok(transactions_Response);
        }
    }

}
