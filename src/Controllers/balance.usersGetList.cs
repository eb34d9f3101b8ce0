/*
 * Lists user accounts for a caller whose token is of type "LOGIN_ADMIN". It reads two filters and
 * the auth fields from the JSON body, then uses the shared Redis connection object from the memory
 * cache, creating or reconnecting it as needed. The token is checked first for validity and then
 * for its type. Each row of the query result is then mapped into a usersObj array. Failures come
 * back as HTTP 200 with responseCode "35" for token problems and "-2" for Redis failure or an
 * exception.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using ApiProcess.Models.balance;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]
        public IActionResult usersGetList([FromBody] dynamic sendData)
        {
            logger.Info("New request income balanceGetList :" + maskRequestToken(sendData));
            usersObjList objlist = new usersObjList();
            objlist.responseCode = "-1";
            objlist.responseMessage = "Err unknow";
            try
            {
                // JsonConvert.DeserializeObject without a target type returns a JObject for a JSON
                // object, so the string indexers below read its properties.
                dynamic obj = JsonConvert.DeserializeObject(sendData.ToString());
                // The request's "users" value supplies the isLock filter and "id" supplies
                // userType.
                string isLock = Convert.ToString(obj["users"]);
                string userType = Convert.ToString(obj["id"]);
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);
                string language = Convert.ToString(obj["language"]);

                // An empty filter becomes "-1", as does an empty language for the error-message
                // lookup.
                if (String.IsNullOrEmpty(isLock)) isLock = "-1";
                if (String.IsNullOrEmpty(userType)) userType = "-1";
                if (String.IsNullOrEmpty(language)) language = "-1";
                string getIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string getPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string getPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                //
                //connect to redis
                //
                CommonObj.common.redisConnection redis;
                // Cache presence is decided here by TryGetValue's return value rather than by a
                // null check on redis.
                bool isInMemmory = memoryCache.TryGetValue("redis", out redis);
                if (isInMemmory == false)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);

                    redis = new CommonObj.common.redisConnection(getIp, getPort, getPass);
                    // The outcome of this connect is checked by the isConnet test below, which
                    // retries once.
                    redis.connet();
                    // Keep in cache for this time, reset time if accessed.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (redis.isConnet() == false)
                {
                    // When the retry fails, the response is "-2" "System Update" and neither the
                    // token check nor the query runs.
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        objlist.responseCode = "-2";
                        objlist.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + objlist.ToString());
                        return Ok(objlist);
                    }

                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetSize(1024);
                    // Keep in cache for this time, reset time if accessed.
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                CommonObj.model.tokenObj tokenObj = null;
                // checkToken must succeed before tokenObj is read on the next check.
                if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
                {
                    logger.Info("Authen token false");
                    objlist.responseCode = "35";
                    objlist.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, objlist.responseCode, language);
                    logger.Info("confirmTicket response : " + objlist.ToString());
                    return Ok(objlist);
                }
                // A valid token of any type other than "LOGIN_ADMIN" is rejected with the same
                // code "35" and message as an invalid token.
                if (tokenObj.type != "LOGIN_ADMIN")
                {
                    logger.Info("Authen token false");
                    objlist.responseCode = "35";
                    objlist.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, objlist.responseCode, language);
                    logger.Info("confirmTicket response : " + objlist.ToString());
                    return Ok(objlist);
                }



                // The arguments go in the order userType then isLock, the reverse of the order in
                // which they were read from the body.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.usersGetList(userType, isLock);
                logger.Info("Call database balGetList success:");
                // Success is set before the rows are checked, so no matching users still returns
                // "0" "Success" with no list.
                objlist.responseCode = "0";
                objlist.responseMessage = "Success";
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    // The array is sized to the row count. A missing column throws inside the loop
                    // and ends in the catch block with "-2".
                    objlist.list = new usersObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        usersObj tlist = new usersObj();
                        tlist.id = ds.Tables[0].Rows[i]["ID"].ToString();
                        tlist.userName = ds.Tables[0].Rows[i]["USERNAME"].ToString();
                        tlist.pasword = ResfullApi.Models.CustomEncryption.Decrypt(ds.Tables[0].Rows[i]["PASSWORD"].ToString());
                        tlist.role = ds.Tables[0].Rows[i]["ROLE"].ToString();
                        tlist.contryCode = ds.Tables[0].Rows[i]["COUNTRY_CODE"].ToString();
                        tlist.isLock = ds.Tables[0].Rows[i]["IS_LOCK"].ToString();
                        tlist.totalFalse = ds.Tables[0].Rows[i]["TOTAL_FALSE"].ToString();
                        tlist.timeLock = ds.Tables[0].Rows[i]["TIME_LOCK"].ToString();
                        tlist.note = ds.Tables[0].Rows[i]["NOTE"].ToString();

                        objlist.list[i] = tlist;

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged in full and reported as "-2" "System upgrade".
                logger.Info("exception: " + ex.ToString());
                objlist.responseCode = "-2";
                objlist.responseMessage = "System upgrade";
            }
            // Both the success path and the exception path reach this single return.
            logger.Info("Responase to web: " + objlist.ToString());
            return Ok(objlist);
        }



    }


}
