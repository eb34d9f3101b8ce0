/*
 * Handles a province lookup. It parses the JSON body, reuses or opens the Redis connection kept in
 * the memory cache under the key "redis", and validates the caller's token against that
 * connection. It then calls USERS_GET_PROVICE and maps each row to a usersProvice entry. Every
 * outcome is returned with HTTP 200, and the result is carried in status: "0" with rows, "1" with
 * no rows, "35" when the token check fails, and "-2" when Redis cannot be reached or anything
 * throws. The Redis step must come before checkToken, which receives the connection.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using ResfullApi.Models;
using System.Net.Sockets;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        #region usersGetProvice(object sendData)
        /// <summary>
        /// sendData is bound as object and turned back into text with ToString before
        /// JObject.Parse, so a body that is not a JSON object makes Parse throw and the catch
        /// answers "-2".
        /// </summary>
        public IActionResult usersGetProvice([FromBody] object sendData)
        {
            usersProviceList res = new usersProviceList();
            try
            {
                dynamic ob = JObject.Parse(sendData.ToString());
                // A missing key gives an empty or null string, so an absent language falls back to
                // "0" below, while serviceId is passed to the database as it is, even when empty.
                string language = Convert.ToString(ob["language"]);
                string serviceId = Convert.ToString(ob["serviceId"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                logger.Info("New request income usersGetProvice : language=" + language + ", serviceId=" + serviceId);
                var token = Convert.ToString(ob["token"]);
                var channel = Convert.ToString(ob["channel"]);

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                redisConnection redis;
                // The caller's address is handed to checkToken along with token and channel, so
                // the token is validated together with where the request came from.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // Every userApi endpoint reads and writes this same cache key, so one Redis
                // connection object is shared by all of them; on a miss a new one is created,
                // connected and cached.
                memoryCache.TryGetValue<redisConnection>("redis", out redis);
                if (redis == null)
                {
                    // High priority keeps the entry among the last evicted under memory pressure.
                    // The two-minute sliding window drops it when no request reads it for that
                    // long, and the twelve-month absolute limit caps its lifetime. Size 1024
                    // counts against the cache's SizeLimit when one is set.
                    var memoryCacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked here; the isConnet test
                    // below gives one more try and decides.
                    redis.connet();
                    memoryCache.Set<redisConnection>("redis", redis, memoryCacheEntryOptions);
                }
                // Covers both a new connection whose first connect failed and a cached one that
                // has dropped: one reconnect is tried before answering "-2".
                if (!redis.isConnet())
                {
                    bool isConnect = redis.connet();
                    if (!isConnect)
                    {
                        logger.Info("Connect to redis false");
                        res.status = "-2";
                        res.message = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    else
                    {
                        var memoryCacheEntryOptions = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024,
                        };
                        // Setting the entry again after a successful reconnect renews its
                        // expiration options.
                        memoryCache.Set<redisConnection>("redis", redis, memoryCacheEntryOptions);
                    }

                }

                // Runs only once Redis is connected; a failed check answers "35" before the
                // database is touched.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    res.status = "35";
                    res.message = "Check Authen false";
                    return Ok(res);
                }

                DataSet ds = usersDataAccess.USERS_GET_PROVICE(language, serviceId);
                logger.Info("Call database usersGetProvice success:");

                // Only the first table of the DataSet is read; a null DataSet or an empty first
                // table gives status "1".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    res.status = "0";
                    res.message = "Success";

                    // The array is sized to the row count so row i fills entry i; for example, 3
                    // rows give a listProvice of length 3 in the order the database returned them.
                    res.listProvice = new usersProvice[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        usersProvice itemProvice = new usersProvice();
                        itemProvice.id = ds.Tables[0].Rows[i]["id"].ToString();
                        itemProvice.code = ds.Tables[0].Rows[i]["code"].ToString();
                        itemProvice.name = ds.Tables[0].Rows[i]["name"].ToString();
                        res.listProvice[i] = itemProvice;
                    }
                }
                else
                {
                    res.status = "1";
                    res.message = "No data";
                }


            }
            catch (Exception ex)
            {
                // Any exception, from parsing through the data access call, sets status "-2" and
                // falls through to the shared response log and Ok.
                logger.Error("usersGetProvice error: " + ex.ToString());
                res.status = "-2";
                res.message = "System Update";
            }
            logger.Info("Responase to web: " + res.ToString());
            return Ok(res);
        }
        #endregion

    }
}
