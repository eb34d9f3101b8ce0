/*
 * Handles a POST that returns one page of service-add records, filtered by id, code, name, user
 * and date range and sorted by order. The body is parsed and missing fields get defaults. The
 * Redis connection cached under "redis" is then reused or created, and the token is checked before
 * the paged query runs. Paging figures are copied from the first result row and every row becomes
 * a serviceAddObj. The static maskToken helper defined here hides the token value before the
 * request is logged.
 */
using ApiProcess.Models;
using CommonObj;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult svAddGetList([FromBody] dynamic sendData)
        {
            // sendData is dynamic, so ToString yields the JSON text, which maskToken parses again
            // only to blank the token for the log line.
            logger.Info("New request income balanceGetList :" + maskToken(sendData.ToString()));
            ApiProcess.Models.balance.serviceAddObjList response = new ApiProcess.Models.balance.serviceAddObjList();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            try
            {
                var json = JObject.Parse(sendData.ToString());
                string rowsOnPage = Convert.ToString(json["rowsOnPage"]);
                string seqPage = Convert.ToString(json["seqPage"]);
                string users = Convert.ToString(json["users"]);
                string id = Convert.ToString(json["id"]);
                string code = Convert.ToString(json["code"]);
                string name = Convert.ToString(json["name"]);
                string fromDate = Convert.ToString(json["fromDate"]);
                string toDate = Convert.ToString(json["toDate"]);
                string order = Convert.ToString(json["order"]);
                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);
                string language = Convert.ToString(json["language"]);


                // Empty filters become "-1", order falls back to "asc", and seqPage falls back to
                // the first page.
                if (String.IsNullOrEmpty(users)) users = "-1";
                if (String.IsNullOrEmpty(id)) id = "-1";
                if (String.IsNullOrEmpty(code)) code = "-1";
                if (String.IsNullOrEmpty(name)) name = "-1";
                if (String.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (String.IsNullOrEmpty(toDate)) toDate = "-1";
                if (String.IsNullOrEmpty(order)) order = "asc";
                // With no rowsOnPage supplied, this fixed string is passed to the query as the
                // page size.
                if (String.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000000";
                if (String.IsNullOrEmpty(seqPage)) seqPage = "1";



                if (String.IsNullOrEmpty(language)) language = "-1";
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // The cached connection is shared by every action that uses the "redis" key, so
                // expirations set here also affect the others.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetSize(1024)
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetPriority(CacheItemPriority.High);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect attempt; if it fails, the request ends
                // with "-2" before the token check.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else
                    {
                        //Set connection to cache
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                     .SetSize(1024)
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                     .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                     .SetPriority(CacheItemPriority.High);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;
                // Token validation needs the live Redis connection; a rejection ends with code
                // "35" and a message looked up by channel and language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }

                // The argument order (id, users, name, code, dates, order, page size, page number)
                // differs from the order the fields are read, so changes here must follow the
                // data-access signature.
                DataSet dsData = ResfullApi.Models.balance.balanceDataAccess.svAddGetList(id, users, name, code, fromDate, toDate, order, rowsOnPage, seqPage);
                logger.Info("Call database balGetList success:");
                response.responseCode = "0";
                response.responseMessage = "Success";
                // An empty or missing result still answers "0" with paging fields and list unset.
                if (dsData != null && dsData.Tables[0].Rows.Count > 0)
                {
                    // ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE are read from the first row only and
                    // copied to the response as strings.
                    response.rowsOnPage = dsData.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    response.seqPage = dsData.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    response.totalPage = dsData.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array length equals the row count of the first table, so index i always
                    // has a slot.
                    response.list = new ApiProcess.Models.balance.serviceAddObj[dsData.Tables[0].Rows.Count];
                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.balance.serviceAddObj item = new ApiProcess.Models.balance.serviceAddObj();
                        // Column names must match exactly; a missing column throws inside the try
                        // and turns the whole response into "-2".
                        item.id = dsData.Tables[0].Rows[i]["ID"].ToString();
                        item.code = dsData.Tables[0].Rows[i]["CODE"].ToString();
                        item.name = dsData.Tables[0].Rows[i]["NAME"].ToString();
                        item.addType = dsData.Tables[0].Rows[i]["ADD_TYPE"].ToString();
                        item.numberDisplay = dsData.Tables[0].Rows[i]["NUMBER_DISPLAY"].ToString();
                        item.priority = dsData.Tables[0].Rows[i]["PRIORITY"].ToString();
                        item.serviceId = dsData.Tables[0].Rows[i]["SERVICE_ID"].ToString();
                        item.note = dsData.Tables[0].Rows[i]["NOTE"].ToString();
                        item.usersCreated = dsData.Tables[0].Rows[i]["USERS_CREATED"].ToString();
                        item.dateCreated = dsData.Tables[0].Rows[i]["DATE_CREATED"].ToString();
                        item.usersUpdate = dsData.Tables[0].Rows[i]["USERS_UPDATE"].ToString();
                        item.dateUpdate = dsData.Tables[0].Rows[i]["DATE_UPDATE"].ToString();
                        response.list[i] = item;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }

        /// <summary>
        /// Parses the text as a JSON object, replaces any token value with "***", and re-serialises
        /// it without indentation. If parsing fails, the input is returned unchanged, so logging
        /// never fails because of this helper.
        /// </summary>
        private static string maskToken(string data)
        {
            try
            {
                JObject obj = JObject.Parse(data);
                // The indexer returns null only when the key is absent, so a token present with
                // any value, including JSON null, is masked.
                if (obj["token"] != null) obj["token"] = "***";
                return obj.ToString(Formatting.None);
            }
            catch (Exception)
            {
                return data;
            }
        }
    }
}
