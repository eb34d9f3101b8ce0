/*
 * Updates a record through balanceDataAccess.blistSubUpdate from a JSON request body, using the
 * same Redis and token gate as the other balance actions. Keys are read into locals with names of
 * their own: "id" as appId, "code" as appPass, "name" as username, "subType" as mtid, "note" as
 * timestamp and "type" as ip. Empty values default to "-1", except mtid, which defaults to "1",
 * and status, which keeps what was sent. The database's first row supplies responseCode and
 * responseMessage, and every outcome returns HTTP 200.
 */
using System;
using System.Data;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult listSubUpdate([FromBody] Object sendData)
        {
            logger.Info("New request income balanceUpdate :" + maskRequestToken(sendData));
            CommonObj.model.Response resp = new CommonObj.model.Response();
            resp.responseCode = "-1";
            resp.responseMessage = "Err unknow";
            try
            {
                // A body that is not a JSON object throws here, and the catch answers -2.
                JObject jsonRequest = JObject.Parse(sendData.ToString());
                String appId = Convert.ToString(jsonRequest["id"]);
                if (string.IsNullOrEmpty(appId)) appId = "-1";

                String appPass = Convert.ToString(jsonRequest["code"]);
                if (string.IsNullOrEmpty(appPass)) appPass = "-1";

                String username = Convert.ToString(jsonRequest["name"]);
                if (string.IsNullOrEmpty(username)) username = "-1";

                String mtid = Convert.ToString(jsonRequest["subType"]);
                // mtid, read from "subType", is the only field that defaults to "1".
                if (string.IsNullOrEmpty(mtid)) mtid = "1";

                String timestamp = Convert.ToString(jsonRequest["note"]);
                if (string.IsNullOrEmpty(timestamp)) timestamp = "-1";

                String ip = Convert.ToString(jsonRequest["type"]);
                if (string.IsNullOrEmpty(ip)) ip = "-1";

                // status gets no default, so an absent "status" key reaches blistSubUpdate as an
                // empty string.
                String status = Convert.ToString(jsonRequest["status"]);

                String users = Convert.ToString(jsonRequest["users"]);
                if (string.IsNullOrEmpty(users)) users = "-1";

                String token = Convert.ToString(jsonRequest["token"]);
                String channel = Convert.ToString(jsonRequest["channel"]);
                String language = Convert.ToString(jsonRequest["language"]);
                if (string.IsNullOrEmpty(language)) language = "-1";

                // The named arguments look up RedisIp, RedisPort and RedisPass under "webConfig";
                // they are read on every request but used only when a new connection must be
                // built.
                var requestIp = ResfullApi.Models.Common.GetValuesAppSetting(env: "webConfig", id: "RedisIp");
                var requestPort = ResfullApi.Models.Common.GetValuesAppSetting(env: "webConfig", id: "RedisPort");
                var requestPass = ResfullApi.Models.Common.GetValuesAppSetting(env: "webConfig", id: "RedisPass");
                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // Kiểm tra token
                CommonObj.common.redisConnection redis;
                // The generic TryGetValue leaves redis null when nothing of that type is cached
                // under "redis", as after two idle minutes under the sliding expiration.
                memoryCache.TryGetValue<CommonObj.common.redisConnection>("redis", out redis);

                if (redis == null)
                {
                    //Set redis cache
                    var redisCacheOptions = new MemoryCacheEntryOptions()
                    {
                        AbsoluteExpiration = (DateTime?)DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };

                    redis = new CommonObj.common.redisConnection(requestIp, requestPort, requestPass);
                    // The result of the first connet is not checked; the isConnet test below
                    // retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, redisCacheOptions);
                }
                if (!redis.isConnet())
                {
                    // A second failed connect ends the request with -2 before the token is
                    // checked.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resp.responseCode = "-2";
                        resp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + resp);
                        return Ok(resp);
                    }
                    var redisCacheOptions = new MemoryCacheEntryOptions()
                    {
                        AbsoluteExpiration = (DateTime?)DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    // Setting the entry again after a successful reconnect restarts its expiration
                    // windows.
                    memoryCache.Set("redis", redis, redisCacheOptions);
                }
                CommonObj.model.tokenObj tokenObj = null;
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resp.responseCode = "35";
                    // The message for code "35" comes from Redis by channel and language, with
                    // "-1" when no language was given.
                    resp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, language);
                    logger.Info("confirmTicket response : " + resp);
                    return Ok(resp);
                }
                // The argument order is appId, appPass, username, mtid, timestamp, users, ip,
                // status, so users comes before ip, unlike the parsing order.
                DataSet result = ResfullApi.Models.balance.balanceDataAccess.blistSubUpdate(appId, appPass, username, mtid, timestamp, users, ip, status);
                logger.Info("Call database blistSubUpdate success:");
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success blistSubUpdate not null");
                    // Only row 0 of the first table is read; its status and msg are passed to the
                    // caller unchanged.
                    resp.responseCode = result.Tables[0].Rows[0]["status"].ToString();
                    resp.responseMessage = result.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success blistSubUpdate is null");
                    resp.responseCode = "-1";
                    resp.responseMessage = "Err unknow";
                }
            }
            catch (Exception e)
            {
                // Exceptions from parsing, Redis, the token check or the database all end here
                // with -2.
                logger.Info("exception: " + e.ToString());
                resp.responseCode = "-2";
                resp.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + resp);
            return Ok(resp);
        }

    }
}
