/*
 * Returns the interests attached to one user within a service. It reads users, serviceId,
 * language, token and channel from the JSON body, reuses or refreshes the Redis connection cached
 * under "redis", and validates the token. It then maps the rows of USERS_GET_INTERESTS_BY_USER
 * into the same interest objects the catalogue action uses. Responses are always HTTP 200, with
 * status "0" for rows found, "1" for none, "35" for a rejected token, and "-2" for a Redis failure
 * or an exception.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        public IActionResult usersGetInterestsByUser([FromBody] object sendData)
        {
            usersInterestsList reqq = new usersInterestsList();
            try
            {
                dynamic obNetSMS = JObject.Parse(sendData.ToString());
                string language = Convert.ToString(obNetSMS["language"]);
                string token = Convert.ToString(obNetSMS["token"]);
                string users = Convert.ToString(obNetSMS["users"]);
                string serviceId = Convert.ToString(obNetSMS["serviceId"]);
                string channel = Convert.ToString(obNetSMS["channel"]);
               
                // Only language gets a default ("0"); an empty users or serviceId is passed to the
                // query as it is.
                if (string.IsNullOrEmpty(language)) language = "0";
                // The raw body goes through maskSecrets before it is written to the log.
                logger.Info("New request income usersGetInterests :" + common.CommonFunction.maskSecrets(sendData.ToString()));
                string redis_ip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redis_port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redis_pass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // This reads the same cache entry as the other cached actions, so a connection
                // opened by any of them is reused here.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {

                    var cacheEntryOptionsServerObject = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };

                    redis = new redisConnection(redis_ip, redis_port, redis_pass);
                    // The result of this connect is not checked; the isConnet test below handles a
                    // failed first attempt.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptionsServerObject);
                }
                // This check runs for both a freshly created and a cached connection, and one
                // reconnect is attempted before the request gives up with "-2".
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        reqq.status = "-2";
                        reqq.message = "System Update";
                        logger.Info("confirmTicket response : " + reqq.ToString());
                        return Ok(reqq);
                    }

                    // Reached only when the reconnect succeeded, because the failure branch
                    // returns; storing the entry again renews its expiration.
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A rejected token ends the request with status "35" before any database call.
                if (CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {


                    logger.Info("Authen token false");
                    reqq.status = "35";
                    reqq.message = "Check Authen false";
                    return Ok(reqq);
                }
                // Arguments are language, user and service id in that order; usersGetListLike and
                // usersGetProfile make the same call to fill per-profile interests.
                DataSet ds = usersDataAccess.USERS_GET_INTERESTS_BY_USER(language, users, serviceId);

                logger.Info("Call database USERS_GET_INTERESTS success:");
                // A null DataSet or an empty first table gives "1"; DBNull columns map to empty
                // strings.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    reqq.status = "0";
                    reqq.message = "Success";
                    reqq.listInterests = new usersInterests[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        usersInterests iss = new usersInterests();
                        iss.id = ds.Tables[0].Rows[i]["id"].ToString();
                        iss.code = ds.Tables[0].Rows[i]["code"].ToString();
                        iss.name = ds.Tables[0].Rows[i]["name"].ToString();
                        iss.picture = ds.Tables[0].Rows[i]["PICTURE"].ToString();
                        reqq.listInterests[i] = iss;
                    }
                }
                else
                {
                    reqq.status = "1";
                    reqq.message = "No data";
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are logged at Error level with their full text, and the client
                // still sees "-2" / "System Update".
                logger.Error("usersGetInterestsByUser error: " + ex.ToString());
                reqq.status = "-2";
                reqq.message = "System Update";
            }
            logger.Info("Responase to web: " + reqq.ToString());

            return Ok(reqq);
        }
    }
}
