/*
 * Updates a balance service record by id from a JSON body and relays the database's status and
 * message. It extracts sixteen fields, defaults several of them, and logs the body with any token
 * value masked by maskTokenForLog. The same cached Redis connection pattern and token check guard
 * the data call. The result mapping and the error codes follow svInsert: the first row's status
 * and msg, "-1" for no rows, and "-2" for Redis failure or an exception.
 */
using CommonObj.common;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.balance;
using System;
using System.Text.RegularExpressions;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult svUpdate([FromBody] dynamic sendData)
        {
            // sendData is dynamic, so ToString is dispatched at runtime and yields the body text
            // that is masked here and parsed below.
            logger.Info("New request income companyGetList :" + maskTokenForLog(sendData.ToString()));
            CommonObj.model.Response resp = new CommonObj.model.Response();
            resp.responseCode = "-1";
            resp.responseMessage = "Err unknow";
            try
            {
                // Parsing the text again gives indexer access by key. A missing key reads as an
                // empty string after Convert.ToString.
                JObject ChannelInput = JObject.Parse(sendData.ToString());

                string id = Convert.ToString(ChannelInput["id"]);
                string code = Convert.ToString(ChannelInput["code"]);
                string name = Convert.ToString(ChannelInput["name"]);
                string description = Convert.ToString(ChannelInput["description"]);
                string shortCode = Convert.ToString(ChannelInput["shortCode"]);
                string command = Convert.ToString(ChannelInput["command"]);
                string contentEn = Convert.ToString(ChannelInput["contentEn"]);
                string contentFr = Convert.ToString(ChannelInput["contentFr"]);
                string contentLc = Convert.ToString(ChannelInput["contentLc"]);
                string note = Convert.ToString(ChannelInput["note"]);
                string companyId = Convert.ToString(ChannelInput["companyId"]);
                string type = Convert.ToString(ChannelInput["type"]);
                string users = Convert.ToString(ChannelInput["users"]);
                string msgRegisterSuccess = Convert.ToString(ChannelInput["msgRegisterSuccess"]);
                // The client sends this value under the key "msgRegisterFlase", the same spelling
                // svInsert reads.
                string msgRegisterFalse = Convert.ToString(ChannelInput["msgRegisterFlase"]);
                string msgConfirm = Convert.ToString(ChannelInput["msgConfirm"]);

                // Empty id, users and both register messages become "-1", but an empty type
                // becomes "0". Code, name, companyId and the other text fields pass through
                // undefaulted.
                if (String.IsNullOrEmpty(msgRegisterSuccess))
                    msgRegisterSuccess = "-1";
                if (String.IsNullOrEmpty(msgRegisterFalse))
                    msgRegisterFalse = "-1";
                if (String.IsNullOrEmpty(id))
                    id = "-1";
                if (String.IsNullOrEmpty(type))
                    type = "0";
                if (String.IsNullOrEmpty(users))
                    users = "-1";

                string token = Convert.ToString(ChannelInput["token"]);
                string channel = Convert.ToString(ChannelInput["channel"]);
                string language = Convert.ToString(ChannelInput["language"]);
                if (String.IsNullOrEmpty(language))
                    language = "-1";
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // The connection object is shared with the other actions through the memory-cache
                // key "redis", and null means it was never stored or has expired.
                memoryCache.TryGetValue("redis", out redis);

                if (redis == null)
                {
                    // The entry expires 2 minutes after its last access or 12 months after now,
                    // whichever comes first. It has High priority and counts 1024 against a
                    // configured size limit.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetSize(1024)
                            .SetPriority(CacheItemPriority.High)
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2));

                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // One reconnect attempt is made. If it fails, the client gets "-2" "System
                    // Update" before the token check.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        resp.responseCode = "-2";
                        resp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + resp.ToString());
                        return Ok(resp);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetSize(1024)
                            .SetPriority(CacheItemPriority.High)
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2));
                    // The reconnected object is stored again with new options, which restarts its
                    // expiry times.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                CommonObj.model.tokenObj tokenObj = null;
                // checkToken validates the token against Redis using the client IP and channel. A
                // failure returns "35" with a language-specific message from Redis.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    resp.responseCode = "35";
                    resp.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, resp.responseCode, language);
                    logger.Info("confirmTicket response : " + resp.ToString());
                    return Ok(resp);
                }


                // The sixteen positional arguments place type after users, so the order here
                // differs from svInsert's call and must match svUpdate's own signature.
                System.Data.DataSet ds = balanceDataAccess.svUpdate(id, code, name, description, shortCode, command, contentEn, contentFr, contentLc, note, companyId, users, type, msgRegisterSuccess, msgRegisterFalse, msgConfirm);
                logger.Info("Call database svUpdate success:");
                // The database's "status" and "msg" from the first row become the response as-is.
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success svUpdate not null");
                    resp.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    resp.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    // A null or empty result gives "-1" "Err unknow".
                    logger.Info("Call database success svUpdate is null");
                    resp.responseCode = "-1";
                    resp.responseMessage = "Err unknow";
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into "-2" "System upgrade".
                logger.Info("exception: " + ex.ToString());
                resp.responseCode = "-2";
                resp.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + resp.ToString());
            return Ok(resp);
        }

        /// <summary>
        /// Returns the body with the value of every "token" string field replaced by "***". For
        /// example, {"token" : "abc"} becomes {"token" : "***"}.
        /// </summary>
        private static string maskTokenForLog(string body)
        {
            // A null or empty body is returned unchanged, so Regex.Replace never receives null.
            if (String.IsNullOrEmpty(body))
                return body;
            // Group 1 keeps the quoted key, the colon and any whitespace around it, so only the
            // quoted value is replaced. A token value that is not a double-quoted string, such as
            // a number, is not matched and is left as it is.
            return Regex.Replace(body, "(\"token\"\\s*:\\s*)\"[^\"]*\"", "$1\"***\"");
        }
    }
}
