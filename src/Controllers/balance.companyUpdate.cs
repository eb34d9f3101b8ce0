/*
 * Updates a company record from a POST body that names it by id. It reads code, name, phone,
 * email, address, description, note, type and users, and sends "-1" for any that are empty. A
 * Redis connection, kept in the shared memory cache under the key "redis" and rebuilt or
 * reconnected as needed, is used to check the token. balanceDataAccess.comUpdate runs only after
 * that check passes, and the first row it returns sets the response code and message. Every path
 * returns HTTP 200.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj;
using CommonObj.common;
using CommonObj.model;
using log4net;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult companyUpdate([FromBody] object sendData)
        {
            logger.Info("New request income companyUpdate :" + maskRequestToken(sendData));
            // Starts at -1 "Err unknow", which is kept when the database returns no rows.
            model.Response er = new model.Response();
            er.responseCode = "-1";
            er.responseMessage = "Err unknow";
            try
            {
                // The body's string form is parsed into a JObject. A key that is absent converts
                // to an empty string.
                JObject json = JObject.Parse(sendData.ToString());
                string id = Convert.ToString(json["id"]);
                string code = Convert.ToString(json["code"]);
                string name = Convert.ToString(json["name"]);
                string phone = Convert.ToString(json["phone"]);
                string email = Convert.ToString(json["email"]);
                string address = Convert.ToString(json["address"]);
                string description = Convert.ToString(json["description"]);
                string note = Convert.ToString(json["note"]);
                string type = Convert.ToString(json["type"]);
                string users = Convert.ToString(json["users"]);


                // Each empty value becomes "-1" before the update. For example,
                // {"id":"12","name":"A"} is sent with code, phone, email, address, description,
                // note, type and users all set to "-1".
                if (string.IsNullOrEmpty(id)) id = "-1";
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(name)) name = "-1";
                if (string.IsNullOrEmpty(phone)) phone = "-1";
                if (string.IsNullOrEmpty(email)) email = "-1";
                if (string.IsNullOrEmpty(address)) address = "-1";
                if (string.IsNullOrEmpty(description)) description = "-1";
                if (string.IsNullOrEmpty(note)) note = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";

                // Token and channel get no "-1" default, unlike the other fields.
                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);
                string language = Convert.ToString(json["language"]);

                if (string.IsNullOrEmpty(language)) language = "-1";

                // connect to redis
                string redis_ip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redis_port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redis_pass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //check if connection havent set , set it
                redisConnection redis;
                // When the cache holds no connection, one is created from the webConfig settings
                // and cached whatever its first connect returns. The isConnet check below handles
                // a failure.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {

                    // The entry expires if no request reads it for 2 minutes, and after 12 months
                    // at most. Its size of 1024 counts toward the cache's SizeLimit when one is
                    // configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                             .SetAbsoluteExpiration(absolute: DateTime.Now.AddMonths(12))
                                             .SetPriority(priority: CacheItemPriority.High)
                                             .SetSlidingExpiration(offset: TimeSpan.FromMinutes(2))
                                             .SetSize(size: 1024);

                    redis = new redisConnection(redis_ip, redis_port, redis_pass);
                    redis.connet();
                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A connection that is down gets one reconnect. If that fails, the request ends
                // with -2 "System Update" and nothing is updated.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        er.responseCode = "-2";
                        er.responseMessage = "System Update";

                        logger.Info("confirmTicket response : " + er.ToString());
                        return Ok(er);
                    }

                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                                             .SetAbsoluteExpiration(absolute: DateTime.Now.AddMonths(12))
                                             .SetPriority(priority: CacheItemPriority.High)
                                             .SetSlidingExpiration(offset: TimeSpan.FromMinutes(2))
                                             .SetSize(size: 1024);



                    // Save data in cache.
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }
                tokenObj tokenObj = null;
                // A false result from checkToken stops the request before the update, with code 35
                // and a message text that Redis resolves for the channel and language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    er.responseCode = "35";
                    er.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, er.responseCode, language);

                    logger.Info("confirmTicket response : " + er.ToString());
                    return Ok(er);

                }

                // Argument order differs from the field order above: users comes before type,
                // which is passed last.
                var data = ResfullApi.Models.balance.balanceDataAccess.comUpdate(id, code, name, phone, email, address, description, note, users, type);
                logger.Info("Call database comUpdate success:");
                // Only row 0 of the first table is read. Its status and msg become the response
                // code and message.
                if (data != null && data.Tables[0].Rows.Count > 0)
                {

                    logger.Info("Call database success comUpdate not null");
                    er.responseCode = data.Tables[0].Rows[0]["status"].ToString();

                    er.responseMessage = data.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    logger.Info("Call database success comUpdate is null");
                    er.responseCode = "-1";
                    er.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Exceptions of any kind, including a missing status or msg column, produce -2
                // "System upgrade".
                logger.Info("exception: " + ex.ToString());
                er.responseCode = "-2";
                er.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + er.ToString());
            return Ok(er);
        }
       
       
    }
}
