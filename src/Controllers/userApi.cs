/*
 * Handles an admin login POST. It reads the user, password, channel and language from a JSON body,
 * makes sure a Redis connection is cached and connected, then looks up the account using the
 * encrypted password. When the account row's status is "0", it loads the role's function list and
 * creates a token, returning both with the row's status, message and role; any other status comes
 * back without a token. Every outcome, errors included, is sent as HTTP 200 with a status code in
 * the body, and all requests share one Redis connection kept in the injected memory cache under
 * the key "redis".
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;

using log4net;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using CommonObj.model;
using System.Text.Json.Serialization;
using ApiProcessToken.Models;

namespace ApiProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class userApi : ControllerBase
    {


        /// <summary>
        /// The memory cache is the only state kept between requests; the Redis connection stored in
        /// it is reused by later calls.
        /// </summary>
        public userApi(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }

        [HttpPost]
        public IActionResult usersAdminLogin([FromBody] dynamic sendData)
        {
            logger.Info("New request income admin Login :");
            responseObjLogin responseObjLoginVar = new responseObjLogin();
            responseObjLoginVar.status = "-1";
            responseObjLoginVar.message = "Err unknow";
            try
            {
                // The body is parsed again from its text so fields can be read by key whatever
                // type the binder produced; a missing key gives null, which Convert.ToString turns
                // into an empty string, so the defaults below apply.
                dynamic dataRequest = Newtonsoft.Json.Linq.JObject.Parse(sendData.ToString());
                string username = Convert.ToString(dataRequest["users"]);
                string password = Convert.ToString(dataRequest["pass"]);
                string channel = Convert.ToString(dataRequest["channel"]);
                string language = Convert.ToString(dataRequest["language"]);
                // Language defaults to "0" and is not used further here; the other three default
                // to "-1", which the check before the database call treats as missing.
                if (string.IsNullOrEmpty(language)) language = "0";
                if (string.IsNullOrEmpty(username)) username = "-1";
                if (string.IsNullOrEmpty(password)) password = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";

                string hostName = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                //check caching
                CommonObj.common.redisConnection redis;
                this.memoryCache.TryGetValue<CommonObj.common.redisConnection>
                ("redis", out redis);
                // On a cache miss a new connection is created and stored even if connecting fails,
                // because the isConnet check below retries. The entry expires after two idle
                // minutes or twelve months at most, whichever comes first.
                if (redis == null)
                {
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    redis = new CommonObj.common.redisConnection(hostName, port, pass);
                    redis.connet();
                    this.memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, cacheEntryOptions);
                }
                // A cached connection may have dropped, so one reconnect is tried; if it fails the
                // request ends with status "-2" before any credentials are checked.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseObjLoginVar.status = "-2";
                        responseObjLoginVar.message = "System Update";
                        logger.Info("confirmTicket response : " + responseObjLoginVar.ToString());
                        return Ok(responseObjLoginVar);
                    }
                    else
                    {
                        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024,
                        };
                        // Setting the same key again replaces the entry, which restarts its
                        // expiration window.
                        this.memoryCache.Set<CommonObj.common.redisConnection>("redis", redis, cacheEntryOptions);
                    }

                }
                // Missing credentials give status "35", with the message read from Redis by
                // channel and status, so this check has to come after the connection is confirmed.
                if (channel.Equals("-1") || username.Equals("-1") || password.Equals("-1"))
                {
                    logger.Info("Authen false");
                    responseObjLoginVar.status = "35";
                    responseObjLoginVar.message = CommonObj.common.CommonFunction.getErrCodeObjFromRedis
                    (redis, channel, responseObjLoginVar.status, "");
                    return Ok(responseObjLoginVar);
                }
                // The password is encrypted before the lookup. A null result or an empty first
                // table gives status "1" with an empty role and token.
                DataSet myDS2 = usersDataAccess.ADMIN_USERS_INFO(username, CustomEncryption.Encrypt(password));
                logger.Info("Call database ADMIN_USERS_INFO success:");
                if (myDS2 == null || myDS2.Tables[0].Rows.Count == 0)
                {
                    responseObjLoginVar.status = "1";
                    responseObjLoginVar.message = "Login false";
                    responseObjLoginVar.role = "";
                    responseObjLoginVar.token = "";
                    return Ok(responseObjLoginVar);
                }
                string status = myDS2.Tables[0].Rows[0]["status"].ToString();
                // Only "0" counts as success; for example, a row with status "2" skips this block
                // and returns "2" with the row's message, its role and an empty token.
                if (status.Equals("0"))
                {
                    DataSet myDS3 = usersDataAccess.ADMIN_USERS_FUNCTION(myDS2.Tables[0].Rows[0]["role"].ToString());
                    if (myDS3 != null && myDS3.Tables[0].Rows.Count > 0)
                    {
                        // The array holds one entry per function row for the role, in row order;
                        // when there are no rows, function is left unset.
                        responseObjLoginVar.function = new adminFunctionObj[myDS3.Tables[0].Rows.Count];
                        for (int i = 0; i < myDS3.Tables[0].Rows.Count; i++)
                        {
                            adminFunctionObj adminFunctionObjVar = new adminFunctionObj();
                            adminFunctionObjVar.id = myDS3.Tables[0].Rows[i]["id"].ToString();
                            adminFunctionObjVar.role = myDS3.Tables[0].Rows[i]["ROLE"].ToString();
                            adminFunctionObjVar.name = myDS3.Tables[0].Rows[i]["NAME"].ToString();
                            adminFunctionObjVar.link = myDS3.Tables[0].Rows[i]["LINK"].ToString();
                            adminFunctionObjVar.note = myDS3.Tables[0].Rows[i]["NOTE"].ToString();
                            responseObjLoginVar.function[i] = adminFunctionObjVar;
                        }
                    }
                    // The token is built from the username, password, channel, the "LOGIN_ADMIN"
                    // type and the role, and the Redis connection is passed to the call.
                    tokenObj tokenObjVar = CommonObj.common.CommonFunction.createToken(redis, username, password, channel, "LOGIN_ADMIN", "", myDS2.Tables[0].Rows[0]["role"].ToString());
                    responseObjLoginVar.status = myDS2.Tables[0].Rows[0]["status"].ToString();
                    responseObjLoginVar.message = myDS2.Tables[0].Rows[0]["message"].ToString();
                    responseObjLoginVar.role = myDS2.Tables[0].Rows[0]["role"].ToString();
                    responseObjLoginVar.token = tokenObjVar.token;
                    return Ok(responseObjLoginVar);
                }
                responseObjLoginVar.status = myDS2.Tables[0].Rows[0]["status"].ToString();
                responseObjLoginVar.message = myDS2.Tables[0].Rows[0]["message"].ToString();
                responseObjLoginVar.role = myDS2.Tables[0].Rows[0]["role"].ToString();
                responseObjLoginVar.token = "";
                return Ok(responseObjLoginVar);
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed JSON or a missing column, is only logged, and
                // the response falls through with the initial "-1" status and "Err unknow"
                // message.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + responseObjLoginVar.ToString());
            return Ok(responseObjLoginVar);
        }

    }
}
