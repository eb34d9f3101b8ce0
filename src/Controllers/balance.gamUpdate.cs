/*
 * Handles a POST that updates a record through balanceDataAccess.ngamUpdate. It reads id, name,
 * serviceId, message, fromDate, toDate, percent, addType, type and users, plus token, channel and
 * language, from the JSON body. The Redis connection stored in memoryCache under "redis" is reused
 * or reopened, and the token is checked against it for the client IP and channel. The first result
 * row's status and msg become the reply. Each return statement sends HTTP 200 with the outcome
 * carried in responseCode.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// Only POST reaches this action. The dynamic body is converted to text and read as JSON.
        /// </summary>
        [HttpPost]
        public IActionResult gamUpdate([FromBody] dynamic sendData)
        {
            logger.Info("New request income companyGetList :" + maskRequestToken(sendData));
            // These initial values are what the caller receives if the database returns no rows,
            // because no later branch resets them.
            CommonObj.model.Response row = new CommonObj.model.Response();
            row.responseCode = "-1";
            row.responseMessage = "Err unknow";

            try
            {
                // Every field re-parses the whole body with JObject.Parse. A malformed body
                // therefore throws at this first read and ends in the catch as -2.
                string bookmaker_userid = Convert.ToString(JObject.Parse(sendData.ToString())["id"]);
                string name = Convert.ToString(JObject.Parse(sendData.ToString())["name"]);
                // Key to local mapping: serviceId goes to admin_id, serviceAddId to site_add_id,
                // fromDate to addtime and toDate to validtime.
                string admin_id = Convert.ToString(JObject.Parse(sendData.ToString())["serviceId"]);
                string site_add_id = Convert.ToString(JObject.Parse(sendData.ToString())["serviceAddId"]);
                string message = Convert.ToString(JObject.Parse(sendData.ToString())["message"]);
                string addtime = Convert.ToString(JObject.Parse(sendData.ToString())["fromDate"]);
                string validtime = Convert.ToString(JObject.Parse(sendData.ToString())["toDate"]);
                string percent = Convert.ToString(JObject.Parse(sendData.ToString())["percent"]);
                string entrytype = Convert.ToString(JObject.Parse(sendData.ToString())["addType"]);
                string addtime_nba = Convert.ToString(JObject.Parse(sendData.ToString())["sysdate"]);
                // type is stored in addtime_int and users in addtime_ibc. The data call takes
                // addtime_ibc before addtime_int, so users is passed ahead of type.
                string addtime_int = Convert.ToString(JObject.Parse(sendData.ToString())["type"]);
                string addtime_ibc = Convert.ToString(JObject.Parse(sendData.ToString())["users"]);
                // Only four fields get defaults. name, the dates, percent, addType, type and users
                // reach the database as read, which is an empty string when a key is missing.
                if (string.IsNullOrEmpty(bookmaker_userid)) bookmaker_userid = "-1";
                if (string.IsNullOrEmpty(admin_id)) admin_id = "-1";
                // message defaults to "0", unlike the -1 used for the id fields.
                if (string.IsNullOrEmpty(message)) message = "0";
                if (string.IsNullOrEmpty(site_add_id)) site_add_id = "-1";
                
                string token = Convert.ToString(JObject.Parse(sendData.ToString())["token"]);
                string channel_code = Convert.ToString(JObject.Parse(sendData.ToString())["channel"]);
                string lang = Convert.ToString(JObject.Parse(sendData.ToString())["language"]);
                if (string.IsNullOrEmpty(lang)) lang = "-1";
                #region declare
                string redis_ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string passReid = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                #endregion
                #region connect redis
                //Kiểm tra xem high cache đã tồn tại hay chưa?
                CommonObj.common.redisConnection _redis ;
                // The shared connection is taken from memoryCache, and a new one is created and
                // cached only when none is stored.
                memoryCache.TryGetValue("redis",out _redis); 
                if (_redis == null)
                {
                    //Cấu hình cache
                    MemoryCacheEntryOptions cacheOptions = new MemoryCacheEntryOptions()
                    {

                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = new TimeSpan(0, 2, 0),
                        Size = 1024,
                    };
                    _redis = new CommonObj.common.redisConnection(redis_ip, redisPort, passReid);
                    // This connect result is ignored. The isConnet test below decides whether the
                    // request can go on.
                    _redis.connet();
                    //Setting cache entries
                    memoryCache.Set("redis", _redis, cacheOptions);

                }
                // One reconnect attempt is made on a dropped connection. On success the entry is
                // stored again; on failure -2 "System Update" is returned before authentication.
                if (!_redis.isConnet())
                {
                    if (!_redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        row.responseCode = "-2";
                        row.responseMessage = "System Update";//Lỗi kết nối hệ thống.

                        logger.Info("confirmTicket response : " + row.ToString());
                        return Ok(row);
                    }
                    else
                    {
                        MemoryCacheEntryOptions cacheOptions = new MemoryCacheEntryOptions()
                        {

                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = new TimeSpan(0, 2, 0),
                            Size = 1024,
                        };

                        memoryCache.Set("redis", _redis, cacheOptions);
                    }
                }

                #endregion
                #region checkIpCheckToken
                CommonObj.model.tokenObj tokenObj = null;
                // A token that fails checkToken for this IP and channel returns code 35, with the
                // text for that code taken from Redis per channel and language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel_code, _redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    row.responseCode = "35";
                    row.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(_redis,channel_code, row.responseCode, lang);
                    logger.Info("confirmTicket response : " + row.ToString());
                    return Ok(row);
                }
                #endregion
                #region comInsert
                // Argument order: id, name, serviceId, message, fromDate, toDate, percent,
                // addType, users, type.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.ngamUpdate(bookmaker_userid, name, admin_id, message, addtime, validtime, percent, entrytype, addtime_ibc, addtime_int);
                logger.Info("Call database comInsert success:");
                // When the first table has rows, the first one supplies status and msg. Otherwise
                // the response keeps -1 "Err unknow".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    row.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    row.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }

                #endregion
            }
            catch (Exception e)
            {
                // Any exception is logged in full and answered with -2 "System upgrade".
                logger.Info("exception: " + e.ToString());
                row.responseCode = "-2";
                row.responseMessage = "System upgrade";//Lỗi hệ thống không mong muốn.

            }
            logger.Info("Responase to web: " + row.ToString());
            return Ok(row);
        }

    }
}
