/*
 * Returns a page of chats for the users and serviceId in the JSON body, optionally narrowed by
 * keyword, after authenticating the token against Redis. The body is read into fields with
 * defaults filled in, and the token is removed from a copy that is logged. The shared Redis
 * connection is then fetched from, or put into, the in-memory cache under "redis". checkToken
 * fills a tokenObj whose role and users decide whether the caller may read another user's chats.
 * USERS_CHAT_SEARCH then supplies the paging values and one usersChat per row.
 */
using System;
using System.Collections.Generic;
using CommonObj;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {

        [HttpPost]
        public IActionResult usersChatGet([FromBody] object sendData)
        {
            // Every exit returns this one reply object, and each branch sets its status and
            // message before returning: 0 for rows, 1 for none, 35 for failed authentication, and
            // -2 when Redis is down or an exception occurs.
            usersChatList responePackage = new usersChatList();
            try
            {
                // Each field comes from a fresh parse of the body. A missing key yields null,
                // which Convert.ToString turns into an empty string, and the defaults below rely
                // on that.
                string user = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["users"]);
                string serviceId = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["serviceId"]);
                string rowsOnPage = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["rowsOnPage"]);
                string seqPage = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["seqPage"]);
                string key = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["keyword"]);

                // Empty paging input becomes rowsOnPage 100000000 and seqPage 1, and an empty
                // keyword becomes -1. USERS_CHAT_SEARCH therefore always receives non-empty
                // strings for all three.
                if (String.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "100000000";

                if (String.IsNullOrEmpty(seqPage))
                    seqPage = "1";

                if (String.IsNullOrEmpty(key))
                    key = "-1";

                string language = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";

                // Logging works on its own parse, so removing the token here does not affect the
                // token read further down.
                JObject logData = JObject.Parse(Convert.ToString(sendData));
                logData.Remove("token");
                logger.Info($"New request income usersChatGetList :" + logData);

                string tokenValue = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["token"]);
                string mobile = Convert.ToString(JObject.Parse(Convert.ToString(sendData))["channel"]);


                //IP DB redis check
                string redisServerip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisServerPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
           
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString(); //IP ของไคลเอนต์ ที่ใช้งาน application(web)

                memoryCache.TryGetValue("redis", out common.redisConnection connection);
                // On a cache miss a new connection is built and cached. Its connect result is not
                // checked here because the isConnet test below retries once and reports a failure.
                if (connection == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                              .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                              .SetPriority(CacheItemPriority.High)
                              // Keep in cache for this time, reset time if accessed.
                              .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                              // Set cache entry size via property.
                              .SetSize(1024);

                    connection = new common.redisConnection(redisServerip, redisServerPort, redisPass);
                    connection.connet();

                    // ไว้ใน cache
                    memoryCache.Set("redis", connection, cacheEntryOptions);
                }

                if (!connection.isConnet())
                {
                    if (!connection.connet())
                    {
                        // บันทึกว่า ไม่สามารถเชื่อมต่อกับ redis ได้
                        logger.Info($"Connect to redis false");
                        responePackage.status = "-2";
                        responePackage.message = "System Update";
                        logger.Info($"confirmTicket response : " + responePackage.ToString());
                        return Ok(responePackage);
                    }

                    // After a successful reconnect the same object is stored again, which gives
                    // the entry a fresh two-minute sliding expiration and a fresh 12-month
                    // absolute expiration.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                           .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                           .SetPriority(CacheItemPriority.High)
                           // Keep in cache for this time, reset time if accessed.
                           .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                           // Set cache entry size via property.
                           .SetSize(1024);

                    // ไว้ใน cache
                    memoryCache.Set("redis", connection, cacheEntryOptions);
                }

                // check authen token
                CommonObj.model.tokenObj tokenObj = null;
                // This overload also returns the decoded token in tokenObj, and the next check
                // uses it.
                bool checkTokenAuthen = common.CommonFunction.checkToken(clientIp, tokenValue, mobile, connection, logger, ref tokenObj);
                if (checkTokenAuthen == false) //ไม่ผ่านการ authen token
                {
                    logger.Info($"Authen token false");
                    responePackage.status = "35";
                    responePackage.message = "Check Authen false";
                    return Ok(responePackage);
                }
                // A USER-role token may only list its own chats. For example, a USER token for "a"
                // that asks for users "b" gets 35. Other roles, or a null tokenObj, pass with any
                // users value.
                if (tokenObj != null && tokenObj.role == "USER" && tokenObj.users != user)
                {
                    logger.Info($"Authen token false");
                    responePackage.status = "35";
                    responePackage.message = "Check Authen false";
                    return Ok(responePackage);
                }

                var dataResponse = usersDataAccess.USERS_CHAT_SEARCH(user, serviceId, rowsOnPage, seqPage, key);
                logger.Info($"Call database USERS_CHAT_SEARCH success:");

                if (dataResponse != null & dataResponse.Tables[0].Rows.Count > 0)
                {
                    // พบข้อมูลผลค้นหา
                    responePackage.status = "0";
                    responePackage.message = "Success";
                    // Paging values come from the first row only. Every row is then mapped, so
                    // listUsersChat holds exactly as many entries as the table has rows.
                    responePackage.rowsOnPage = dataResponse.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    responePackage.seqPage = dataResponse.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    responePackage.totalPage = dataResponse.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    responePackage.listUsersChat = new ResfullApi.Models.usersChat[dataResponse.Tables[0].Rows.Count];
                    for (int i = 0; i < dataResponse.Tables[0].Rows.Count; i++)
                    {
                        responePackage.listUsersChat[i] = new ResfullApi.Models.usersChat();
                        responePackage.listUsersChat[i].seq = dataResponse.Tables[0].Rows[i]["SEQ"].ToString();
                        responePackage.listUsersChat[i].id = dataResponse.Tables[0].Rows[i]["CHAT_ID"].ToString();
                        responePackage.listUsersChat[i].title = dataResponse.Tables[0].Rows[i]["TITLE"].ToString();                     
                        // createdDate is read from the vsysdate column. Every other field maps one
                        // column to one field, with model names kept as they stand.
                        responePackage.listUsersChat[i].createdDate = dataResponse.Tables[0].Rows[i]["vsysdate"].ToString();
                        responePackage.listUsersChat[i].lastUpdateDate = dataResponse.Tables[0].Rows[i]["LASTUPDATE"].ToString();
                        responePackage.listUsersChat[i].youId = dataResponse.Tables[0].Rows[i]["YOU_ID"].ToString();
                        responePackage.listUsersChat[i].youName = dataResponse.Tables[0].Rows[i]["YOU_NAME"].ToString();
                        responePackage.listUsersChat[i].youUsers = dataResponse.Tables[0].Rows[i]["YOU_USER"].ToString();
                        responePackage.listUsersChat[i].youPictrure = dataResponse.Tables[0].Rows[i]["YOU_PIC"].ToString();                 
                        responePackage.listUsersChat[i].frendId = dataResponse.Tables[0].Rows[i]["FREND_ID"].ToString();
                        responePackage.listUsersChat[i].frendName = dataResponse.Tables[0].Rows[i]["FREND_NAME"].ToString();
                        responePackage.listUsersChat[i].frendUsers = dataResponse.Tables[0].Rows[i]["FREND_USER"].ToString();
                        responePackage.listUsersChat[i].frendPicture = dataResponse.Tables[0].Rows[i]["FREND_PIC"].ToString();
                        responePackage.listUsersChat[i].totalNotCheck = dataResponse.Tables[0].Rows[i]["TOTAL_NOT_CHECK"].ToString();
                    }
                }
                else
                {
                    // ไม่พบข้อมูลผลค้นหา
                    responePackage.status = "1";
                    responePackage.message = "No data";
                }
            }
            catch (Exception e)
            {
                // Here an exception is logged at Error level and reported as -2 "System Update",
                // the same reply the client gets when Redis is unreachable.
                logger.Error($"usersChatGet error : " + e.ToString());
                responePackage.status = "-2";
                responePackage.message = "System Update";
            }

            logger.Info($"Responase to web: " + responePackage.ToString());
            return Ok(responePackage);
        }
    }
}
