/*
 * Returns a page of a user's chats from USERS_CHAT_GET, using the same Redis-backed token check
 * and the same usersChatList reply as usersChatGet but with no keyword. Fields come from a single
 * parse of the body, and the request is logged field by field. The shared connection under the
 * "redis" cache key is created or reconnected before checkToken runs. Rows map to usersChat column
 * for column as in usersChatGet.
 */
using System;
using System.Data;
using CommonObj;
using Oracle.ManagedDataAccess.Client;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using ResfullApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersChatGet_BK([FromBody] dynamic sendData)
        {

            ResfullApi.Models.usersChatList usersChatList = new ResfullApi.Models.usersChatList();
            try
            {
                // sendData is dynamic, so ToString gives the raw JSON text. That text is parsed
                // once, and the result is indexed for each field.
                dynamic data = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(data["users"]);
                string serviceId = Convert.ToString(data["serviceId"]);
                string rowsOnPage = Convert.ToString(data["rowsOnPage"]);
                string seqPage = Convert.ToString(data["seqPage"]);

                // Empty paging values default to 100000000 rows per page and page 1 before the
                // query receives them.
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "100000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                string language = Convert.ToString(data["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";
                // The log line names its fields explicitly, so the token never reaches the log
                // here.
                logger.Info("New request income usersChatGetList : users=" + users + ", serviceId=" + serviceId + ", rowsOnPage=" + rowsOnPage + ", seqPage=" + seqPage + ", language=" + language);
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);

                // Get Configuration on appseting
                string strRedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string strRedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string strRedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();



                common.redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                // On a cache miss a connection is built, connected and cached. A failed connect is
                // caught by the isConnet check that follows.
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                       .SetPriority(CacheItemPriority.High)
                       .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                       .SetSize(1024);
                    redis = new common.redisConnection(strRedisIp, strRedisPort, strRedisPass);
                    // Connect Redis
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (redis.isConnet() == false)
                {
                    // One reconnect attempt is made. If it fails, the reply is -2 "System Update";
                    // if it succeeds, the entry is cached again with fresh expirations.
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        usersChatList.status = "-2";
                        usersChatList.message = "System Update";
                        logger.Info("confirmTicket response : " + usersChatList.ToString() + "");
                        return Ok(usersChatList);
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
                // This is the five-argument checkToken, so no tokenObj comes back and no
                // role-based users comparison follows.
                if (common.CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {
                    logger.Info("Authen token false");
                    usersChatList.status = "35";
                    usersChatList.message = "Check Authen false";
                    return Ok(usersChatList);
                }
                DataSet dsReturn = usersDataAccess.USERS_CHAT_GET(users, serviceId, rowsOnPage, seqPage);
                logger.Info("Call database USERS_CHAT_GET success:");
                // When the first table has rows, the reply gets status 0 and paging values from
                // the first row. Otherwise it gets status 1 "No data".
                if (dsReturn != null & dsReturn.Tables[0].Rows.Count > 0)
                {
                    usersChatList.status = "0";
                    usersChatList.message = "Success";
                    usersChatList.rowsOnPage = dsReturn.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    usersChatList.seqPage = dsReturn.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    usersChatList.totalPage = dsReturn.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    usersChatList.listUsersChat = new usersChat[dsReturn.Tables[0].Rows.Count];
                    for (int row = 0; row < dsReturn.Tables[0].Rows.Count; row++)
                    {
                        // Each row is built into a local usersChat and then stored at the same
                        // index, which keeps the list in query order.
                        usersChat uC = new usersChat();
                        uC.seq = dsReturn.Tables[0].Rows[row]["SEQ"].ToString();
                        uC.id = dsReturn.Tables[0].Rows[row]["CHAT_ID"].ToString();
                        uC.title = dsReturn.Tables[0].Rows[row]["TITLE"].ToString();
                        uC.createdDate = dsReturn.Tables[0].Rows[row]["vsysdate"].ToString();
                        uC.lastUpdateDate = dsReturn.Tables[0].Rows[row]["LASTUPDATE"].ToString();
                        uC.youId = dsReturn.Tables[0].Rows[row]["YOU_ID"].ToString();
                        uC.youName = dsReturn.Tables[0].Rows[row]["YOU_NAME"].ToString();
                        uC.youUsers = dsReturn.Tables[0].Rows[row]["YOU_USER"].ToString();
                        uC.youPictrure = dsReturn.Tables[0].Rows[row]["YOU_PIC"].ToString();
                        uC.frendId = dsReturn.Tables[0].Rows[row]["FREND_ID"].ToString();
                        uC.frendName = dsReturn.Tables[0].Rows[row]["FREND_NAME"].ToString();
                        uC.frendUsers = dsReturn.Tables[0].Rows[row]["FREND_USER"].ToString();
                        uC.frendPicture = dsReturn.Tables[0].Rows[row]["FREND_PIC"].ToString();
                        uC.totalNotCheck = dsReturn.Tables[0].Rows[row]["TOTAL_NOT_CHECK"].ToString();
                        usersChatList.listUsersChat[row] = uC;
                    }
                }
                else
                {
                    usersChatList.status = "1";
                    usersChatList.message = "No data";
                }
            }
            catch (Exception ex)
            {
                // An exception is logged at Error level and turned into -2 "System Update".
                logger.Error("usersChatGet_BK error: " + ex.ToString());
                usersChatList.status = "-2";
                usersChatList.message = "System Update";
            }
            {
                logger.Info("Responase to web: " + usersChatList.ToString() + "");
            }
            // in ra web.
            return Ok(usersChatList);
        }
    }
}
