/*
 * Handles a POST that changes a status record. It reads users, type, id, status, token, channel
 * and language from the JSON body, and uses "-1" for any of them that is empty, except token and
 * channel. It gets a Redis connection that requests share through the memory cache under the key
 * "redis", and checks the token with it. Only a valid token reaches
 * balanceDataAccess.changeStatus, whose first result row supplies the response. Every path returns
 * HTTP 200, so callers tell outcomes apart only by responseCode.
 */
using CommonObj.common;
using CommonObj.model;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using CommonObj;
using System;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.balance;


namespace ApiProcess.Controllers{
    public partial class balance : ControllerBase {
          /// <summary>
 /// change status
 /// </summary>
 /// <param name="sendData"></param>
 /// <returns></returns>
        [HttpPost]
        public IActionResult changeStatus([FromBody] dynamic sendData)
        {
            logger.Info("New request income changeStatus");
            // Starts at -1 so that any path that does not overwrite it, such as an empty database
            // result, still reports failure.
            Response response = new Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            try
            {
                // A key missing from the body converts to an empty string, and the checks below
                // turn that into "-1". For example, {"id":"7"} alone is sent as type "-1", id "7",
                // status "-1" and users "-1".
                var jobj = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(jobj["users"]);
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                string type = Convert.ToString(jobj["type"]);
                if (string.IsNullOrEmpty(type))
                    type = "-1";
                string id = Convert.ToString(jobj["id"]);
                if (string.IsNullOrEmpty(id))
                    id = "-1";
                string status = Convert.ToString(jobj["status"]);
                if (string.IsNullOrEmpty(status))
                    status = "-1";
                string token = Convert.ToString(jobj["token"]);
                string channel = Convert.ToString(jobj["channel"]);
                string language = Convert.ToString(jobj["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "-1";
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");//redis_ip
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");//redis_port;
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");//redis_pass;
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // The connection lives in memoryCache across requests. When no entry exists, one
                // is built from the webConfig Redis settings and cached even if its first connect
                // fails, because the isConnet check below retries.
                memoryCache.TryGetValue("redis", out redisConnection myRedis);
                if (myRedis == null)
                {
                    // The entry is dropped after 2 minutes without a read, or after 12 months at
                    // most. One cached at 10:00 and not read again is gone by 10:02, and the next
                    // request builds a new connection.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    myRedis = new redisConnection(redisIp, redisPort, redisPass);
                    myRedis.connet();
                    memoryCache.Set("redis", myRedis, cacheEntryOptions);
                }
                // The request gets one reconnect attempt. If it fails, the request ends with -2
                // "System Update" before any token or database work.
                if (!myRedis.isConnet())
                {
                    if (!myRedis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    memoryCache.Set("redis", myRedis, cacheEntryOptions);
                }
                tokenObj tokenObj = null;
                // A false result from checkToken ends the request with code 35. Its message is
                // looked up in Redis by channel, code and language, which is "-1" if none was
                // sent.
                if (!CommonFunction.checkToken(clientIp, token, channel, myRedis, logger,ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(myRedis,
                                channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                else {
                    DataSet temp = balanceDataAccess.changeStatus(type, id, status, users);
                    logger.Info("Call database changeStatus success:");
                    // The database decides the outcome: the status and msg columns of the first
                    // row become the response code and message.
                    if (temp != null && temp.Tables[0].Rows.Count > 0)
                    {
                        logger.Info("Call database success changeStatus not null");
                        response.responseCode = temp.Tables[0].Rows[0]["status"].ToString();
                        response.responseMessage = temp.Tables[0].Rows[0]["msg"].ToString();
                    }
                    else
                    {
                        logger.Info("Call database success changeStatus is null");
                        response.responseCode = "-1";
                        response.responseMessage = "Err unknow";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed JSON or a missing column, maps to -2 "System
                // upgrade", which differs in text from the -2 "System Update" given on a Redis
                // failure.
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
