/*
 * Lists balance service records for an authenticated caller, with optional filters and paging. It
 * reads the request fields from the JSON body and replaces missing ones with sentinel defaults. It
 * then gets a Redis connection object from the in-memory cache, or creates and caches one, and
 * validates the token against Redis. Only after that does it call the data layer and copy each
 * returned row into the response list. Every outcome, including failures, is returned as HTTP 200,
 * and the outcome is carried in responseCode: "0" success, "35" token rejected, "-2" Redis
 * unreachable or any exception.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using ResfullApi.Models.balance;
using CommonObj.model;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult svGetList([FromBody] object sendData)
        {
            logger.Info("New request income balanceGetList :" + maskRequestToken(sendData));
            Models.balance.serviceObjList serviceObj = new Models.balance.serviceObjList();
            serviceObj.responseCode = "-1";
            serviceObj.responseMessage = "Err unknow";

            try
            {
                // The bound body is turned back into text and parsed again. Malformed JSON throws
                // here and ends in the catch block, giving "-2".
                JObject jsonObj = JObject.Parse(sendData.ToString());

                // A key missing from the body yields a null token, which Convert.ToString turns
                // into an empty string. The checks below then replace it with a default.
                String uName = Convert.ToString(jsonObj["users"]);
                String id = Convert.ToString(jsonObj["id"]);
                String name = Convert.ToString(jsonObj["name"]);
                String code = Convert.ToString(jsonObj["code"]);
                String fromDate = Convert.ToString(jsonObj["fromDate"]);
                String toDate = Convert.ToString(jsonObj["toDate"]);
                //info need for start page
                String col_order = Convert.ToString(jsonObj["order"]);
                String rowsOnPage = Convert.ToString(jsonObj["rowsOnPage"]);
                String seqPage = Convert.ToString(jsonObj["seqPage"]);
                //end
                String isActive = Convert.ToString(jsonObj["isActive"]);
                String token = Convert.ToString(jsonObj["token"]);
                String channel = Convert.ToString(jsonObj["channel"]);
                String language = Convert.ToString(jsonObj["language"]);


                //check value null set to "-1"
                if (string.IsNullOrEmpty(id)) id = "-1";
                // Empty filters become "-1", and that value is passed positionally to the data
                // layer as the value for an unset filter.
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                // Sort order defaults to "asc" when the client sends none.
                if (string.IsNullOrEmpty(col_order)) col_order = "asc";
                // Without paging input, the request asks for page 1 with a page size of
                // 1000000000000, so the whole result comes back on a single page.
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                if (string.IsNullOrEmpty(isActive)) isActive = "-1";
                if (string.IsNullOrEmpty(uName)) uName = "-1";
                if (string.IsNullOrEmpty(name)) name = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";

                //get config redis and check, create connect to redis
                string REDIS_IP = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                // The Redis address, port and password come from the webConfig section of the app
                // settings on every request. They are only used when a new connection object has
                // to be built.
                string REDIS_PORT = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string REDIS_PASSWORD = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The caller's remote address is passed to checkToken together with the token and
                // channel.
                String hostIp = Request.HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // The connection object is shared through the memory cache under the key "redis",
                // and the other actions in this class read and write the same key.
                memoryCache.TryGetValue<CommonObj.common.redisConnection>("redis", out redis);
                if (redis == null)
                {
                    // The entry expires 2 minutes after its last access, and in any case 12 months
                    // from now. It has High priority and counts 1024 units against the cache's
                    // size limit if one is configured.
                    var cacheEntryOption = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(REDIS_IP, REDIS_PORT, REDIS_PASSWORD);
                    // The result of this first connet call is ignored. The isConnet check just
                    // below catches a failed attempt and retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOption);
                }
                //Check redis connection state
                if (!redis.isConnet())
                {
                    // If the second attempt also fails, the client gets "-2" "System Update" and
                    // the database is never called.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        serviceObj.responseCode = "-2";
                        serviceObj.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + serviceObj.ToString());
                        return Ok(serviceObj);
                    }
                    else
                    {
                        var cacheEntryOption = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                        // The reconnected object is stored again so that its cache entry gets
                        // fresh expiry times.
                        memoryCache.Set("redis", redis, cacheEntryOption);
                    }
                }

                //check token
                CommonObj.model.tokenObj tokenObj = null;
                // checkToken fills tokenObj when it succeeds. On failure the message text is
                // looked up in Redis by channel, code "35" and language, which is "-1" when the
                // client sent none.
                if (!CommonObj.common.CommonFunction.checkToken(hostIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    serviceObj.responseCode = "35";
                    serviceObj.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, serviceObj.responseCode, language);
                    logger.Info("confirmTicket response : " + serviceObj.ToString());
                    return Ok(serviceObj);
                }

                // Every argument is a string and the order is positional. Swapping name and code,
                // for example, would filter on the wrong columns without any error.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.svGetList(id, uName, name, code, fromDate, toDate, col_order, rowsOnPage, seqPage, isActive);
                logger.Info("Call database balGetList success:");
                // Success is set before the rows are checked, so an empty result still returns "0"
                // "Success" with no list assigned.
                serviceObj.responseCode = "0";
                serviceObj.responseMessage = "Success";
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    // Paging values are read from the first row only, so each row is expected to
                    // carry the same ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE.
                    serviceObj.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    serviceObj.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    serviceObj.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the exact row count. A column name missing from the
                    // result makes the row indexer throw, which leads to "-2", and a DBNull cell
                    // becomes an empty string through ToString.
                    serviceObj.list = new Models.balance.serviceObj[ds.Tables[0].Rows.Count];
                    for (int count = 0; count < ds.Tables[0].Rows.Count; count++)
                    {
                        Models.balance.serviceObj obj = new Models.balance.serviceObj();
                        obj.id = ds.Tables[0].Rows[count]["ID"].ToString();
                        obj.code = ds.Tables[0].Rows[count]["CODE"].ToString();
                        obj.name = ds.Tables[0].Rows[count]["NAME"].ToString();
                        obj.description = ds.Tables[0].Rows[count]["DESCRIPTION"].ToString();
                        obj.shortCode = ds.Tables[0].Rows[count]["SHORT_CODE"].ToString();
                        obj.command = ds.Tables[0].Rows[count]["COMMAND_REGISTER"].ToString();
                        obj.contentEn = ds.Tables[0].Rows[count]["CONTENT_EN"].ToString();
                        obj.contentFr = ds.Tables[0].Rows[count]["CONTENT_FR"].ToString();
                        obj.contentLc = ds.Tables[0].Rows[count]["CONTENT_LC"].ToString();
                        obj.note = ds.Tables[0].Rows[count]["NOTE"].ToString();
                        obj.companyId = ds.Tables[0].Rows[count]["COMPANY_ID"].ToString();
                        obj.usersCreated = ds.Tables[0].Rows[count]["USERS_CREATED"].ToString();
                        obj.dateCreated = ds.Tables[0].Rows[count]["DATE_CREATED"].ToString();
                        obj.usersUpdate = ds.Tables[0].Rows[count]["USERS_UPDATE"].ToString();
                        obj.dateUpdate = ds.Tables[0].Rows[count]["DATE_UPDATE"].ToString();
                        obj.dateUpdate = ds.Tables[0].Rows[count]["DATE_UPDATE"].ToString();
                        obj.msgRegisterSuccess = ds.Tables[0].Rows[count]["USSD_MSG_REGISTER_SUC"].ToString();
                        obj.msgRegisterFlase = ds.Tables[0].Rows[count]["USSD_MSG_REGISTER_FAIL"].ToString();
                        obj.msgConfirm = ds.Tables[0].Rows[count]["USSD_CONFIRM"].ToString();
                        obj.isActive = ds.Tables[0].Rows[count]["IS_ACTIVE"].ToString();
                        obj.isMyService = ds.Tables[0].Rows[count]["IS_MYSERVICE"].ToString();
                        serviceObj.list[count] = obj;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from parsing, the Redis calls, the data access or the
                // column mapping, is logged in full and reported as "-2" "System upgrade".
                logger.Info("exception: " + ex.ToString());
                serviceObj.responseCode = "-2";
                serviceObj.responseMessage = "System upgrade";
            }
            // The success path and the exception path both end at this single log line and return.
            logger.Info("Responase to web: " + serviceObj.ToString());
            return Ok(serviceObj);
        }

     }
    
}
