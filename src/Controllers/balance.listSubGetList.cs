/*
 * Returns one page of list records from balanceDataAccess.listSubGetList, filtered by the fields
 * of a JSON request body. Empty filters become "-1", and paging gets defaults of ascending order,
 * page 1 and a page size of 1000000000000. As in the other balance actions, a redisConnection
 * cached in memoryCache under "redis" is reused or rebuilt, and the caller's token must pass
 * CommonFunction.checkToken before the query runs. The first table of the returned DataSet is
 * copied row by row into listSubObj items, and paging totals are taken from its first row.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ApiProcess.Models;
using CommonObj.common;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// Only POST requests are routed here; the reply is HTTP 200 on every path, with the
        /// outcome carried in responseCode.
        /// </summary>
        [HttpPost]
        public IActionResult listSubGetList([FromBody]dynamic sendData)
        {
            logger.Info("New request income listSubGetList :" + maskRequestToken(sendData));
            ApiProcess.Models.balance.listSubList _result = new ApiProcess.Models.balance.listSubList();
            _result.responseCode = "-1";
            _result.responseMessage = "Err unknow";

            try
            {
                // The body is parsed into a dynamic JObject, so fields can be read either as
                // members such as v.users or by key as v["id"]; both forms read the same property.
                dynamic v = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(v.users);
                string id = Convert.ToString(v["id"]);
                string name = Convert.ToString(v.name);
                string subType = Convert.ToString(v.subType);
                string code = Convert.ToString(v.code);
                string fromDate = Convert.ToString(v.fromDate);
                string toDate = Convert.ToString(v.toDate);
                string isActive = Convert.ToString(v.isActive);
                string order = Convert.ToString(v.order);
                string rowsOnPage = Convert.ToString(v.rowsOnPage);
                string seqPage = Convert.ToString(v.seqPage);
                string token = Convert.ToString(v.token);
                string channel = Convert.ToString(v.channel);
                string lang = Convert.ToString(v.language);

                // Each empty filter is replaced with "-1" before it reaches the database call.
                if (string.IsNullOrEmpty(subType))
                    subType = "-1";

                if (string.IsNullOrEmpty(users))
                    users = "-1";
                   
                if (string.IsNullOrEmpty(id))
                    id = "-1";
                if (string.IsNullOrEmpty(name))
                    name = "-1";
                if (string.IsNullOrEmpty(code))
                    code = "-1";
                if (string.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (string.IsNullOrEmpty(toDate))
                    toDate = "-1";

                // Paging defaults are order "asc", seqPage "1" and rowsOnPage "1000000000000"; all
                // are passed on as strings, so no numeric check or limit is applied here.
                if (string.IsNullOrEmpty(order))
                    order = "asc";
                if (string.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage))
                    seqPage = "1";
               
                if (string.IsNullOrEmpty(isActive))
                    isActive = "-1";
                if (string.IsNullOrEmpty(lang))
                    lang = "-1";

                string _redisIp, _redisPass, _redisPort;
                _redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                _redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                _redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                // A connection with no remote address makes ToString throw, which the catch turns
                // into -2.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;

                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // The entry uses a 12-month absolute cap, a 2-minute sliding window, high
                    // priority and a size of 1024 units, which counts against the cache's
                    // SizeLimit when one is configured.
                    var cacheExpiryOption = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    redis = new redisConnection(_redisIp, _redisPort, _redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheExpiryOption);
                }

                // A cached or newly created connection gets one reconnect attempt; if that fails
                // the request stops with -2 before the token check.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        _result.responseCode = "-2";
                        _result.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + _result);

                        return Ok(_result);
                    }
                    else
                    {
                        var cacheExpiryOption = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024,
                        };
                        memoryCache.Set("redis", redis, cacheExpiryOption);
                    }
                }

                CommonObj.model.tokenObj tokenObj = null;

                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    _result.responseCode = "35";
                    // The text for code "35" is looked up in Redis by channel and language, with
                    // "-1" sent when no language was given.
                    _result.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, _result.responseCode, lang);
                    logger.Info("confirmTicket response : " + _result);

                    return Ok(_result);
                }
                    
                // The argument order is id, users, subType, name, code, the two dates, then order,
                // rowsOnPage, seqPage and isActive last, which is not the order the fields were
                // parsed in.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.listSubGetList(id, users, subType, name, code, fromDate, toDate, order, rowsOnPage, seqPage, isActive);

                logger.Info("Call database listSubGetList success:");

                // Success is set before the rows are examined, so an empty first table still
                // returns "0" with list, rowsOnPage, seqPage and totalPage left unset.
                _result.responseCode = "0";
                _result.responseMessage = "Success";
                if(ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    // Paging values are read from row 0 only.
                    _result.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _result.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    _result.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count so row i fills list[i]; a missing column
                    // throws and ends in the catch with -2, while a database null becomes an empty
                    // string through DBNull.ToString.
                    _result.list = new ApiProcess.Models.balance.listSubObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ApiProcess.Models.balance.listSubObj temp = new ApiProcess.Models.balance.listSubObj();
                        temp.id = ds.Tables[0].Rows[i]["id"].ToString();
                        temp.code= ds.Tables[0].Rows[i]["code"].ToString();
                        temp.name = ds.Tables[0].Rows[i]["name"].ToString();
                        temp.listType = ds.Tables[0].Rows[i]["LIST_TYPE"].ToString();
                        temp.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        temp.totalFile = ds.Tables[0].Rows[i]["TOTAL_FILE"].ToString();
                        temp.totalRecord = ds.Tables[0].Rows[i]["TOTAL_RECORD"].ToString();
                        temp.totalSuccess = ds.Tables[0].Rows[i]["TOTAL_SUCCESS"].ToString();
                        temp.totalFalse = ds.Tables[0].Rows[i]["TOTAL_FALSE"].ToString();
                        temp.isDelete = ds.Tables[0].Rows[i]["IS_DELETE"].ToString();
                        temp.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                        temp.usersCreated = ds.Tables[0].Rows[i]["USERS_CREATED"].ToString();
                        temp.dateCreated = ds.Tables[0].Rows[i]["DATE_CREATED"].ToString();
                        temp.usersUpdate = ds.Tables[0].Rows[i]["USERS_UPDATE"].ToString();
                        temp.dateUpdate = ds.Tables[0].Rows[i]["DATE_UPDATE"].ToString();
                        temp.isActive = ds.Tables[0].Rows[i]["IS_ACTIVE"].ToString();
                        _result.list[i] = temp;
                    }
                }
            }
            catch(Exception ex)
            {
                logger.Info("exception: " + ex.ToString());
                _result.responseCode = "-2";
                _result.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + _result);

            return Ok(_result);
        }

    }
}
