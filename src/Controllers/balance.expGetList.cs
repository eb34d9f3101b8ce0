/*
 * Lists expiry-date records a page at a time for a POST body that carries filters, paging values,
 * an active flag and a token. Empty filters become "-1", order defaults to "asc", and the page
 * size and page number get fixed defaults. The shared Redis connection is taken from the memory
 * cache, or built or reconnected, and used to check the token. Only after that does
 * balanceDataAccess.expGetList run. The first table supplies the paging totals from row 0 and one
 * list item per row. Every result is sent with HTTP 200 and identified by responseCode.
 */
using System;
using System.Data;
using log4net;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using CommonObj.common;
using CommonObj.model;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult expGetList([FromBody] object sendData)
        {
            // The log text names balanceGetList, and maskRequestToken prepares the body before it
            // is written.
            logger.Info("New request income balanceGetList :" + maskRequestToken(sendData));
            ApiProcess.Models.balance.expireDateList res = new ApiProcess.Models.balance.expireDateList();

            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            try
            {
                var json = JObject.Parse(sendData.ToString());


                string users = Convert.ToString(json["users"]);
                // id_token holds the body's "id" field and is passed to expGetList as the first
                // argument, ahead of users.
                string id_token = Convert.ToString(json["id"]);
                // isActive gets its "-1" default at once and is passed as the last argument to
                // expGetList.
                string isActive = Convert.ToString(json["isActive"]);
                if (String.IsNullOrEmpty(isActive))
                    isActive = "-1";
                string name = Convert.ToString(json["name"]);
                string code = Convert.ToString(json["code"]);
                string fromDate = Convert.ToString(json["fromDate"]);
                string toDate = Convert.ToString(json["toDate"]);
                string order = Convert.ToString(json["order"]);
                string rowsOnPage = Convert.ToString(json["rowsOnPage"]);
                string seqPage = Convert.ToString(json["seqPage"]);
                string token = Convert.ToString(json["token"]);
                string channel = Convert.ToString(json["channel"]);
                string language = Convert.ToString(json["language"]);

                if (String.IsNullOrEmpty(name))
                    name = "-1";
                if (String.IsNullOrEmpty(code))
                    code = "-1";
                if (String.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (String.IsNullOrEmpty(toDate))
                    toDate = "-1";
                if (String.IsNullOrEmpty(order))
                    order = "asc";
                // With no paging values, the query asks for page 1 with a 13-digit page size in
                // ascending order.
                if (String.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "1000000000000";
                if (String.IsNullOrEmpty(seqPage))
                    seqPage = "1";
                if (String.IsNullOrEmpty(users))
                    users = "-1";
                if (String.IsNullOrEmpty(id_token))
                    id_token = "-1";
                if (String.IsNullOrEmpty(language))
                    language = "-1";


                // cmd, env and pass hold the Redis address, port and password from webConfig.
                string cmd = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string env = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // A connection is built here only when the cache has no "redis" entry. It is
                // cached even if its first connect fails, because the next check retries.
                if (!memoryCache.TryGetValue("redis", out redis))
                {

                    // The 2-minute sliding expiration drops the connection after 2 minutes without
                    // a read. The 12-month absolute expiration caps its life.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    redis = new redisConnection(cmd, env, pass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                // If the single reconnect fails, the request returns -2 "System Update" and the
                // database is not queried. If it succeeds, the entry is stored again, which
                // restarts its expiration.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + res);
                        return Ok(res);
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

                //check token
                tokenObj tokenObj = null;
                // A rejected token returns code 35, with a message read from Redis for the channel
                // and language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res);
                    return Ok(res);
                }


                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.expGetList(id_token, users, name, code, fromDate, toDate, order, rowsOnPage, seqPage, isActive);
                logger.Info("Call database balGetList success:");

                // The code is set to 0 "Success" before the rows are checked. An empty result
                // still succeeds, with an empty list and no paging values.
                res.responseCode = "0";
                res.responseMessage = "Success";

                // The paging totals are taken from the first row alone.
                if ((ds != null) & (ds.Tables[0].Rows.Count > 0))
                {
                    res.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    res.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    res.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();


                    // The list has one entry per result row, kept in database order. Columns are
                    // copied as strings, so TOTAL_DAY_USE, V_MIN, V_MAX and IS_ACTIVE arrive as
                    // their text form.
                    res.list = new ApiProcess.Models.balance.expireDate[ds.Tables[0].Rows.Count];

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        var item = new ApiProcess.Models.balance.expireDate();

                        item.id = ds.Tables[0].Rows[i]["id"].ToString();
                        item.code = ds.Tables[0].Rows[i]["code"].ToString();
                        item.name = ds.Tables[0].Rows[i]["name"].ToString();
                        item.totalDay = ds.Tables[0].Rows[i]["TOTAL_DAY_USE"].ToString();
                        item.min = ds.Tables[0].Rows[i]["V_MIN"].ToString();
                        item.max = ds.Tables[0].Rows[i]["V_MAX"].ToString();

                        item.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        item.usersCreated = ds.Tables[0].Rows[i]["USERS_CREATED"].ToString();
                        item.dateCreated = ds.Tables[0].Rows[i]["DATE_CREATED"].ToString();
                        item.usersUpdate = ds.Tables[0].Rows[i]["USERS_UPDATE"].ToString();
                        item.dateUpdate = ds.Tables[0].Rows[i]["DATE_UPDATE"].ToString();
                        item.isActive = ds.Tables[0].Rows[i]["IS_ACTIVE"].ToString();

                        res.list[i] = item;

                    }
                }

            }
            catch (Exception e)
            {
                // Any exception is logged in full and returned as -2 "System upgrade".
                logger.Info("exception: " + e);

                res.responseCode = "-2";
                res.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + res);
            return Ok(res);
        }

    }
}
