/*
 * Handles registration, login, password reset and other account commands through one endpoint,
 * choosing what to do from the command field of a usersObjRegist read from the body. REGIST, LOGIN
 * and RESETPASS skip the token check. Every other command must present a token that the shared
 * cached Redis connection accepts. USERS_API_DK_HUY carries out the account operation. When it
 * reports status 0 for REGIST or LOGIN, a token is created through Redis and returned with the
 * role; every other result echoes the database status, message and role with an empty token.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using CommonObj;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersRegister([FromBody] Object sendData)
        {
            // Starts at -1 / "Err unknow", which is what gets returned after an exception or when
            // the database gives back no rows.
            responseObjLogin sent = new responseObjLogin();
            sent.status = "-1";
            sent.message = "Err unknow";
            // This parse sits outside the try block, so a body that is not valid JSON throws out
            // of the action instead of producing the -1 reply.
            var hd = JObject.Parse(sendData.ToString());
            string language = Convert.ToString(hd["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";
            try
            {
                // The body is deserialized again into the typed request. Properties missing from
                // the JSON keep their default values.
                usersObjRegist obj = JsonConvert.DeserializeObject<usersObjRegist>(sendData.ToString());

                // The request carries pass and passnew, so its text goes through maskSecrets
                // before it is logged.
                logger.Info("New request income usersRegister :" + common.CommonFunction.maskSecrets(obj.ToString()));
                //Get params on file config

                string RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string ip = this.HttpContext.Connection.RemoteIpAddress.ToString();
                common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                // A missing or expired "redis" entry leads to a new connection. It is connected
                // once without checking the result and cached with a two-minute sliding expiry.
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);
                    redis = new common.redisConnection(RedisIp, RedisPort, RedisPass);
                    redis.connet();
                    // for Redis connection
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect. Failure answers -2 "System Update";
                // success stores the connection again with fresh expiration.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        sent.status = "-2";
                        sent.message = "System Update";
                        logger.Info("confirmTicket response : " + sent.ToString());
                        return Ok(sent);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // The comparison is exact and case-sensitive. For example, "LOGIN" goes straight
                // to the database call, while "login", an empty value or any other command must
                // pass checkToken first.
                if (obj.command != "REGIST" && obj.command != "LOGIN" && obj.command != "RESETPASS")
                {
                    if (!common.CommonFunction.checkToken(ip, obj.token, obj.channel, redis, logger))
                    {
                        logger.Info("Authen token false");
                        sent.status = "35";
                        sent.message = "Check Authen false";
                        return Ok(sent);
                    }
                }


                // One procedure call serves every command, and the command value is passed along
                // with the credentials, channel and role.
                DataSet dt = usersDataAccess.USERS_API_DK_HUY(obj.msisdn, obj.users, obj.pass, obj.passnew, obj.serviceid,
                    obj.command, obj.channel,obj.role);
                logger.Info("Call database USERS_API_DK_HUY success:");
                
                if (dt != null & dt.Tables[0].Rows.Count > 0)
                {
                    var status = dt.Tables[0].Rows[0]["status"].ToString();
                    // A token is issued only for REGIST or LOGIN with status 0. A successful
                    // RESETPASS falls through to the reply with an empty token.
                    if(status == "0" && (obj.command =="REGIST" || obj.command =="LOGIN"))
                    {
                        var role = dt.Tables[0].Rows[0]["role"].ToString();
                        var tv =  obj.users;
                        // createToken receives the Redis connection, users, pass, channel, the
                        // label "LOGIN_USER", users again and the role from the database row. Only
                        // the token field of its result is used.
                        var tokenObj = common.CommonFunction.createToken(redis, obj.users, obj.pass, obj.channel, "LOGIN_USER", tv, role);
                        sent.status = dt.Tables[0].Rows[0]["status"].ToString();
                        sent.message = dt.Tables[0].Rows[0]["message"].ToString();
                        sent.role = dt.Tables[0].Rows[0]["role"].ToString();
                        sent.token = tokenObj.token;
                        logger.Info("Response :" + sent.ToString());
                        return Ok(sent);
                    }
                    // Reached for any non-zero status and for any successful command other than
                    // REGIST and LOGIN. The role column is still read from row 0.
                    sent.status = dt.Tables[0].Rows[0]["status"].ToString();
                    sent.message = dt.Tables[0].Rows[0]["message"].ToString();
                    sent.role = dt.Tables[0].Rows[0]["role"].ToString();
                    sent.token = "";
                    logger.Info("Response :" + sent.ToString());
                    return Ok(sent);
                }
                
                
            }
            catch (Exception ex)
            {
                // The status stays -1 and the message keeps its default. The same reply goes out
                // when the database returns no rows.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + sent.ToString());
            return Ok(sent);
        }

    }
}
