/*
 * Handles a POST that returns one page of balance records. The JSON body is read field by field,
 * and missing filters become "-1" while paging gets defaults. A Redis connection kept in the
 * in-memory cache under the key "redis" is reused or opened, and the caller's token is checked
 * against it. Only then is the data layer queried. Rows of the first result table are copied into
 * balanceObj entries, with paging totals taken from the first row. Each outcome, including
 * exceptions, is returned as HTTP 200 with the result in responseCode.
 */
using System;
using Oracle.ManagedDataAccess;
using Oracle.ManagedDataAccess.Types;
using Oracle.ManagedDataAccess.Client;
using Microsoft.AspNetCore.Mvc;
using log4net;
using CommonObj;
using CommonObj.common;
using System.Data;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using ResfullApi.Models.balance;
using ApiProcess.Models;
using ApiProcess.Models.balance;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult balanceGetList([FromBody] object sendData)
        {
            logger.Info("New request income balanceGetList :" + maskRequestToken(sendData));
            // The response starts as -1 "Err unknow" so that any path that does not overwrite it
            // still reports failure to the caller.
            balanceList toSend = new balanceList();
            toSend.responseCode = "-1";
            toSend.responseMessage = "Err unknow";
            try
            {
                // The bound object is turned back into text and parsed into a JObject so fields
                // can be read by name; the IsNullOrEmpty checks below then treat a missing field
                // and an empty one alike.
                dynamic data = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(data["users"]);
                string pass = Convert.ToString(data["id"]);
                string name = Convert.ToString(data["name"]);
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                string language = Convert.ToString(data["language"]);
                string code = Convert.ToString(data["code"]);
                string fromDate = Convert.ToString(data["fromDate"]);
                string toDate = Convert.ToString(data["toDate"]);
                string isActive = Convert.ToString(data["isActive"]);
                string order = Convert.ToString(data["order"]);
                string rowsOnPage = Convert.ToString(data["rowsOnPage"]);
                string seqPage = Convert.ToString(data["seqPage"]);
                // "-1" is what the data layer receives for a filter the caller left out; a body
                // with only users, token and channel sends id, name, code, fromDate, toDate and
                // isActive all as "-1".
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(pass)) pass = "-1";
                if (string.IsNullOrEmpty(name)) name = "-1";
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                if (string.IsNullOrEmpty(isActive)) isActive = "-1";
                if (string.IsNullOrEmpty(order)) order = "asc";
                // Without rowsOnPage the request asks balGetList for page 1 with a page size of
                // 1000000000000, instead of a normal page size.
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                if (string.IsNullOrEmpty(language)) language = "-1";
                // Redis settings are read on every request, but they are only used when a new
                // connection has to be built below.
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // If RemoteIpAddress is null this ToString call throws, and the catch block turns
                // that into the -2 response.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // The connection is shared through the memory cache under "redis" by this
                // controller's actions, so a connection opened by one request is reused by later
                // ones.
                memoryCache.TryGetValue<redisConnection>("redis", out redis);
                if (redis == null)
                {
                    // The entry is dropped after 2 idle minutes or after 12 months at most; Size
                    // 1024 counts against the cache's SizeLimit when one is configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The result of this first connect is not checked here; a failed connection is
                    // still cached and is then caught by the isConnet check that follows.
                    redis.connet();
                    memoryCache.Set<redisConnection>("redis", redis, cacheEntryOptions);
                }

                // A cached connection may have dropped, so one reconnect is tried; if it fails,
                // the request ends with -2 before any token or database work.
                if (!redis.isConnet())
                {
                    bool isConnect = redis.connet();
                    if (isConnect == false)
                    {
                        logger.Info("Connect to redis false");
                        toSend.responseCode = "-2";
                        toSend.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + toSend.ToString());
                        return Ok(toSend);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    // Storing the entry again after a successful reconnect gives it fresh expiry
                    // options.
                    memoryCache.Set<redisConnection>("redis", redis, cacheEntryOptions);
                }

                CommonObj.model.tokenObj tokenObj = null;
                // The token check needs the client IP, token, channel and the live Redis
                // connection. On failure, the text for code 35 is looked up in Redis by channel
                // and language, with language "-1" when it was not sent.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    toSend.responseCode = "35";
                    toSend.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, toSend.responseCode, language);
                    logger.Info("confirmTicket response : " + toSend.ToString());
                    return Ok(toSend);
                }
                // pass, taken from the body's id field, is the first argument, and the order must
                // match balGetList's parameters.
                DataSet ds = balanceDataAccess.balGetList(pass, users, name, code, fromDate, toDate, order, rowsOnPage, seqPage, isActive);
                logger.Info("Call database balGetList success:");
                // Success is set before the rows are examined, so an empty result still returns
                // code 0 with list left unset.
                toSend.responseCode = "0";
                toSend.responseMessage = "Success";
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Paging values are taken from the first row alone.
                    toSend.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    toSend.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    toSend.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // One balanceObj is created per row, in result order; each column goes through
                    // ToString, so a DBNull becomes an empty string.
                    toSend.list = new balanceObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        balanceObj rec = new balanceObj();
                        rec.id = ds.Tables[0].Rows[i]["id"].ToString();
                        rec.code = ds.Tables[0].Rows[i]["code"].ToString();
                        rec.name = ds.Tables[0].Rows[i]["name"].ToString();
                        rec.min = ds.Tables[0].Rows[i]["v_min"].ToString();
                        rec.max = ds.Tables[0].Rows[i]["v_max"].ToString();
                        rec.isActive = ds.Tables[0].Rows[i]["IS_ACTIVE"].ToString();
                        rec.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        rec.usersCreated = ds.Tables[0].Rows[i]["USERS_CREATED"].ToString();
                        rec.dateCreated = ds.Tables[0].Rows[i]["DATE_CREATED"].ToString();
                        rec.usersUpdate = ds.Tables[0].Rows[i]["USERS_UPDATE"].ToString();
                        rec.dateUpdate = ds.Tables[0].Rows[i]["DATE_UPDATE"].ToString();
                        toSend.list[i] = rec;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in parsing, Redis, the token check or data access lands here and is
                // reported in the body as -2 "System upgrade", not as an HTTP error.
                logger.Info("exception: " + ex.ToString());
                toSend.responseCode = "-2";
                toSend.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + toSend.ToString());
            return Ok(toSend);
        }
    }
}
