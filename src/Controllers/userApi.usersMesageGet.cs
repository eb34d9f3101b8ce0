/*
 * Returns one page of a user's messages for a service. Missing body fields are replaced with fixed
 * defaults, and the body is logged without its token. The caller is authenticated against the
 * Redis connection cached under "redis". Nine values are then passed to USERS_MSG_GET, and every
 * returned row is mapped into a usersMsgObj. The paging counters come from the first row, status 0
 * means rows were found, and status 1 means none were found.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using CommonObj;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        #region users  messsage
        [HttpPost]
        public IActionResult usersMesageGet([FromBody] dynamic sendData)
        {
            // usersMsgList carries the status and message plus paging fields and the message
            // array; it starts as an error reply.
            usersMsgList result = new usersMsgList();
            result.status = "-1";
            result.message = "Err unknow";
            try
            {
                JObject jsonData = JObject.Parse(sendData.ToString());
                // The variable names here do not follow the body keys; each variable holds the
                // value of the key it reads, and that value goes to the database in its own
                // argument position.
                var _token = Convert.ToString(jsonData["users"]);
                var serviceId = Convert.ToString(jsonData["serviceId"]);
                var _userName = Convert.ToString(jsonData["messageId"]);
                var _userType = Convert.ToString(jsonData["isSend"]);
                var _nodecode = Convert.ToString(jsonData["langegua"]);
                var _branchno = Convert.ToString(jsonData["fromDate"]);
                var _cashdrawer = Convert.ToString(jsonData["toDate"]);

                // For example, a body without rowsOnPage and seqPage sends 1000000 and 1 in those
                // positions, per the defaults below.
                var _flightDate = Convert.ToString(jsonData["rowsOnPage"]);
                var _datasync = Convert.ToString(jsonData["seqPage"]);
                var language = Convert.ToString(jsonData["language"]);
                // Any field that is missing or empty is replaced by a default: -1 for users,
                // serviceId, messageId, fromDate and toDate; 1 for isSend; 0 for langegua and
                // language.
                if (string.IsNullOrEmpty(_nodecode)) _nodecode = "0";
                if (string.IsNullOrEmpty(_token)) _token = "-1";
                if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (string.IsNullOrEmpty(_userName)) _userName = "-1";
                if (string.IsNullOrEmpty(_userType)) _userType = "1";
                if (string.IsNullOrEmpty(_branchno)) _branchno = "-1";
                if (string.IsNullOrEmpty(_cashdrawer)) _cashdrawer = "-1";
                if (string.IsNullOrEmpty(_flightDate)) _flightDate = "1000000";
                if (string.IsNullOrEmpty(_datasync)) _datasync = "1";
                if (string.IsNullOrEmpty(language)) language = "0";

                // The JObject copy constructor gives a separate tree, so removing token from
                // logData leaves jsonData intact for the token read just after.
                JObject logData = new JObject(jsonData);
                logData.Remove("token");
                logger.Info("New request income usersMesageSend :" + logData.ToString());
                var token = Convert.ToString(jsonData["token"]);
                var channel = Convert.ToString(jsonData["channel"]);
                // When RemoteIpAddress is null, this throws and the catch returns status -1 with
                // the generic message.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                CommonObj.common.redisConnection redis = null;
                MemoryCacheEntryOptions cacheEntryOptions = null;
                // The same cached connection is used by the other handlers; a missing or null
                // entry leads to creating and caching a new one.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The sliding expiry is set first here, but the settings match the other
                    // handlers: 2 minutes sliding, 12 months absolute, size 1024.
                    cacheEntryOptions = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // A failed first connect is not checked; the isConnet branch retries once and
                    // returns status -2 if that attempt also fails.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        result.status = "-2";
                        result.message = "System Update";

                        logger.Info("confirmTicket response : " + result.ToString());
                        return Ok(result);
                    }
                    else
                    {
                        cacheEntryOptions = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetPriority(CacheItemPriority.High)
                           .SetSize(1024);
                        // Caching the object again after a successful reconnect refreshes its
                        // expiry times.
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                //Check IP address, check session
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    result.status = "35";
                    result.message = "Check Authen false";
                    return Ok(result);
                }
                // The order of arguments is users, serviceId, isSend, messageId, language,
                // fromDate, toDate, rowsOnPage, seqPage; langegua is not passed.
                var dsUsersMesage = usersDataAccess.USERS_MSG_GET(_token, serviceId, _userType, _userName, language, _branchno, _cashdrawer, _flightDate, _datasync);
                logger.Info("Call database USERS_MSG_SEND success:");
                // Any row at all counts as success, and the paging fields are taken from row 0
                // alone, on the assumption that each row repeats them.
                if (dsUsersMesage != null && dsUsersMesage.Tables[0].Rows.Count > 0)
                {
                    result.status = "0";
                    result.message = "Success";
                    result.rowsOnPage = dsUsersMesage.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    result.seqPage = dsUsersMesage.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    result.totalPage = dsUsersMesage.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count, so a result of 3 rows gives listMesage
                    // entries at indexes 0, 1 and 2.
                    result.listMesage = new usersMsgObj[dsUsersMesage.Tables[0].Rows.Count];
                    for (int i = 0; i < dsUsersMesage.Tables[0].Rows.Count; i++)
                    {
                        usersMsgObj item = new usersMsgObj();
                        // Each column is read by name; a missing column throws and sends the whole
                        // request to the catch with status -1.
                        item.id = dsUsersMesage.Tables[0].Rows[i]["id"].ToString();
                        item.usersFrom = dsUsersMesage.Tables[0].Rows[i]["usersFrom"].ToString();
                        item.userFromId = dsUsersMesage.Tables[0].Rows[i]["userFromId"].ToString();
                        item.usersFromName = dsUsersMesage.Tables[0].Rows[i]["usersFromName"].ToString();
                        item.usersTo = dsUsersMesage.Tables[0].Rows[i]["usersTo"].ToString();
                        item.usersToId = dsUsersMesage.Tables[0].Rows[i]["usersToId"].ToString();
                        item.usersToName = dsUsersMesage.Tables[0].Rows[i]["usersToName"].ToString();
                        item.serviceId = dsUsersMesage.Tables[0].Rows[i]["serviceId"].ToString();
                        item.message = dsUsersMesage.Tables[0].Rows[i]["message"].ToString();
                        item.dateSend = dsUsersMesage.Tables[0].Rows[i]["dateSend"].ToString();
                        item.isCheck = dsUsersMesage.Tables[0].Rows[i]["isCheck"].ToString();
                        result.listMesage[i] = item;
                    }

                }
                else
                {
                    // Status 1 tells the caller the query ran but matched nothing, which differs
                    // from the -1 error status.
                    result.status = "1";
                    result.message = "No data";


                }
            }
            catch (Exception ex)
            {
                // Both status and message are reset here, so any data mapped before the exception
                // is reported with the error.
                result.status = "-1";
                result.message = "Err unknow";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + result.ToString());
            return Ok(result);

        }
        #endregion
    }
}
