/*
 * Lists user pictures filtered by picId, users, serviceId and top, once the caller's token is
 * accepted. The body is parsed once, defaults are filled in, and a copy without the token is
 * logged. Authentication goes through the Redis connection shared in the memory cache under
 * "redis", which is created or reconnected here when needed. After that, USERS_PIC_GET runs and
 * each row of its first table becomes one usersPic, in row order. Status 0 means rows were found,
 * 1 means none, 35 means a bad token, -2 means Redis is down, and -1 means an exception.
 */
namespace ApiProcess.Controllers
{
    using System;
    using System.Collections.Generic;
    using ResfullApi.Models;
    using Newtonsoft.Json.Linq;
    using log4net;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Caching.Memory;

	public partial class userApi : ControllerBase
	{
		[HttpPost]
        public IActionResult usersPicGet([FromBody]object sendData)
        {
            // The response holds status, message and the listPic array. listPic is only assigned
            // when the query returns rows.
            usersPicList response = new usersPicList();
            response.status = "-1";
            response.message = "Err unknow";
            try
            {
                JObject obj = JObject.Parse(sendData.ToString());
                string id = Convert.ToString(obj["picId"]);
                string users = Convert.ToString(obj["users"]);
                string serviceId = Convert.ToString(obj["serviceId"]);
                string top = Convert.ToString(obj["top"]);
                string language = Convert.ToString(obj["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                // A missing picId is sent to USERS_PIC_GET as "-1". Missing users, serviceId or
                // top values are sent as empty strings.
                if (String.IsNullOrEmpty(id)) id = "-1";
                // The token is stripped from a clone, so obj still has it for the read below.
                JObject logObj = (JObject)obj.DeepClone();
                logObj.Remove("token");
                logger.Info("New request income usersPicGet :" + logObj.ToString());
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);
                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                bool isConnecRedis = memoryCache.TryGetValue("redis", out redis);
                // A missing or expired "redis" entry leaves redis null. A new connection is then
                // built, connected once without checking the result, and cached for two minutes of
                // sliding expiry, capped at twelve months.
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetPriority(CacheItemPriority.High)
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(RedisIp, RedisPort, RedisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect. Success stores it in the cache again
                // with fresh expiration; failure answers -2 "System Update".
                var isConnect = redis.isConnet();
                if (!isConnect)
                {
                    var isConnectNew = redis.connet();
                    if (!isConnectNew)
                    {
                        logger.Info("Connect to redis false");
                        response.status = "-2";
                        response.message = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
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
                // The token, client IP and channel are checked against Redis. Only a passing check
                // reaches the database.
                bool checkTokenIp = CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                if (!checkTokenIp)
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }
                else {
                    // Runs only after authentication. Each row of the first table is one picture.
                    System.Data.DataSet dt = usersDataAccess.USERS_PIC_GET(id, users, serviceId, top);
                    logger.Info("Call database USERS_PIC_GET success:");
                    // Any non-empty first table counts as success, with status 0. An empty table
                    // falls to status 1 "No data".
                    if (dt != null & dt.Tables[0].Rows.Count > 0)
                    {
                        response.status = "0";
                        response.message = "Success";
                        // The array is sized to the row count, so listPic[i] comes from row i. For
                        // example, 3 rows fill listPic[0] through listPic[2].
                        response.listPic = new usersPic[dt.Tables[0].Rows.Count];
                        for (int i = 0; i < dt.Tables[0].Rows.Count; i++)
                        {
                            usersPic pic = new usersPic();
                            pic.id = dt.Tables[0].Rows[i]["id"].ToString();
                            pic.usersId = dt.Tables[0].Rows[i]["USER_ID"].ToString();
                            pic.url = dt.Tables[0].Rows[i]["URL"].ToString();
                            // createdDate is the vsysdate column turned into text with ToString(),
                            // so its format is whatever that conversion produces.
                            pic.createdDate = dt.Tables[0].Rows[i]["vsysdate"].ToString();
                            pic.note = dt.Tables[0].Rows[i]["NOTE"].ToString();
                            response.listPic[i] = pic;
                        }
                    }
                    else
                    {
                        response.status = "1";
                        response.message = "No data";
                    }
                }
            }catch(Exception e)
            {
                // Both fields are reset. If the loop failed partway, listPic may already hold some
                // entries and leave the rest unset.
                response.status = "-1";
                response.message = "Err unknow";
                logger.Info("Err:" + e.ToString());
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
