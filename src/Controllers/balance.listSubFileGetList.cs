/*
 * Returns one page of sub-file records matching optional filters (id, users, subId, name, code,
 * date range) with sort order and paging. Blank filters are set to -1 and paging defaults to the
 * first page. The request authenticates through the Redis connection shared in memoryCache and
 * then calls balanceDataAccess.listSubFileGetList. Each result row becomes a listSubFileObj, and
 * the paging totals are taken from the first row. Each return statement sends HTTP 200 with the
 * outcome in responseCode.
 */
using System;
using System.Data;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Mvc;
using CommonObj;
using log4net;
using Microsoft.Extensions.Caching.Memory;

using CommonObj.common;
using CommonObj.model;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {

        /// <summary>
        /// POST only. The body is bound as a plain object and parsed from its text.
        /// </summary>
        [HttpPost]
        public IActionResult listSubFileGetList([FromBody] Object sendData)
        {
            
            logger.Info("New request income listSubFileGetList :" + maskRequestToken(sendData));

            // Besides the code and message, the response carries paging values and the list. Both
            // stay unset unless the query returns rows.
            Models.balance.listSubFileList listCrTx = new Models.balance.listSubFileList();
            listCrTx.responseCode = "-1";
            listCrTx.responseMessage = "Err unknow";

            try
            {
                // Parsing into a dynamic JObject lets fields be read by key. A body that is not a
                // JSON object throws here and is reported as -2.
                dynamic data = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(data["users"]);
                string id = Convert.ToString(data["id"]);

                // Filters that are missing or empty become -1.
                if (String.IsNullOrEmpty(users))
                    users = "-1";
                if (String.IsNullOrEmpty(id))
                    id = "-1";
                string name = Convert.ToString(data["name"]);
                string subId = Convert.ToString(data["subId"]);
                if (String.IsNullOrEmpty(name))
                    name = "-1";
                if (String.IsNullOrEmpty(subId))
                    subId = "-1";

                string fromDate = Convert.ToString(data["fromDate"]);
                string toDate = Convert.ToString(data["toDate"]);
                if (String.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (String.IsNullOrEmpty(toDate))
                    toDate = "-1";
                string order = Convert.ToString(data["order"]);
                // Without an order the sort direction sent to the database is "asc".
                if(String.IsNullOrEmpty(order))
                    order = "asc";
                // Without rowsOnPage the page size is one trillion, so page 1 holds the whole
                // result unless it exceeds that count.
                string rowsOnPage = Convert.ToString(data["rowsOnPage"]);
                if (String.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "1000000000000";
                string seqPage = Convert.ToString(data["seqPage"]);
                // Pages are numbered from 1, and page 1 is used when seqPage is missing.
                if (String.IsNullOrEmpty(seqPage))
                    seqPage = "1";
                string code = Convert.ToString(data["code"]);
                if (String.IsNullOrEmpty(code))
                    code = "-1";

                // kiểm tra token
                string cmdRedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string envRedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string valueRedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                string language = Convert.ToString(data["language"]);
                if (String.IsNullOrEmpty(language))
                    language = "-1";
                
                // When no "redis" entry is cached, a new connection is built, connected and
                // stored. The entry expires after 2 minutes without use or 12 months at most.
                if (!memoryCache.TryGetValue("redis", out redisConnection redis))
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);

                    redis = new redisConnection(cmdRedisIp, envRedisPort, valueRedisPass);
                    // This connect result is not checked. The isConnet test below handles a failed
                    // attempt.
                    redis.connet();

                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // A dropped connection is retried once. If the retry fails, the request stops with
                // -2 "System Update" and returns no list.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        listCrTx.responseCode = "-2";
                        listCrTx.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + listCrTx.ToString());
                        return Ok(listCrTx);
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

                tokenObj tokenObj = null;
                // A failed token check returns code 35 with a message read from Redis for the
                // channel and language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    listCrTx.responseCode = "35";
                    listCrTx.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, listCrTx.responseCode, language);
                    logger.Info("confirmTicket response : " + listCrTx.ToString());
                    return Ok(listCrTx);
                }

                // Argument order: id, users, subId, name, code, fromDate, toDate, order,
                // rowsOnPage, seqPage.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.listSubFileGetList(id, users, subId, name, code, fromDate, toDate, order, rowsOnPage, seqPage);
                logger.Info("Call database listSubFileGetList success:");
                // Success is set before the rows are examined. An empty result therefore returns 0
                // "Success" with no list and no paging values.
                listCrTx.responseCode = "0";
                listCrTx.responseMessage = "Success";
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    // ROW_ON_PAGE, SEQ_PAGE and TOTAL_PAGE are read only from the first row and
                    // describe the whole page.
                    listCrTx.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    listCrTx.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    listCrTx.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count and filled in row order. For example, 3
                    // rows give list[0] to list[2].
                    listCrTx.list = new Models.balance.listSubFileObj[ds.Tables[0].Rows.Count];

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {

                        Models.balance.listSubFileObj woll = new Models.balance.listSubFileObj();

                        // Each column is read by name. If the result lacks one of these columns,
                        // the lookup throws and the whole request falls to the catch as -2.
                        woll.id = ds.Tables[0].Rows[i]["id"].ToString();
                        woll.code = ds.Tables[0].Rows[i]["code"].ToString();
                        woll.name = ds.Tables[0].Rows[i]["name"].ToString();
                        woll.fileId = ds.Tables[0].Rows[i]["FILE_ID"].ToString();
                        woll.fileName = ds.Tables[0].Rows[i]["FILE_NAME"].ToString();
                        woll.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        woll.totalRecord = ds.Tables[0].Rows[i]["TOTAL_RECORD"].ToString();
                        woll.totalSuccess = ds.Tables[0].Rows[i]["TOTAL_SUCCESS"].ToString();
                        woll.totalFalse = ds.Tables[0].Rows[i]["TOTAL_FALSE"].ToString();
                        woll.isDelete = ds.Tables[0].Rows[i]["IS_DELETE"].ToString();
                        woll.startDate = ds.Tables[0].Rows[i]["START_DATE"].ToString();
                        woll.endDate = ds.Tables[0].Rows[i]["END_DATE"].ToString();
                        woll.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        woll.usersCreated = ds.Tables[0].Rows[i]["USERS_CREATED"].ToString();
                        woll.dateCreated = ds.Tables[0].Rows[i]["DATE_CREATED"].ToString();
                        woll.usersUpdate = ds.Tables[0].Rows[i]["USERS_UPDATE"].ToString();
                        woll.dateUpdate = ds.Tables[0].Rows[i]["DATE_UPDATE"].ToString();
                       
                        listCrTx.list[i] = woll;
                    }
                }
               
            }
            catch (Exception ex)
            {
                // Any exception is logged and answered with -2 "System upgrade". A list filled
                // before the failure is still in the response.
                logger.Info("exception: " + ex.ToString());
                listCrTx.responseCode = "-2";
                listCrTx.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + listCrTx.ToString());
            return Ok(listCrTx);
        }
    }
}
