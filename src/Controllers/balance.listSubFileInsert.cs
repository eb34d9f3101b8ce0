/*
 * Inserts a sub-file record. It reads code, name, subId, fileId, fileName, note and users from the
 * JSON body and fills some blanks with -1. The Redis connection shared in memoryCache under
 * "redis" is reused or reopened, and the token is checked for the client IP and channel. It then
 * calls balanceDataAccess.blistSubFileInsert and copies status and msg from the first result row.
 * Each return statement sends HTTP 200, with failures shown by responseCode.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Data;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models.balance;
using System.Net.Http;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult listSubFileInsert([FromBody] dynamic sendData)
        {
            // The request is logged with its token masked by maskToken, which is applied to the
            // body text.
            logger.Info("New request income listSubFileInsert :" + maskToken(sendData.ToString()));
            // The response stays -1 "Err unknow" until a branch below decides the outcome.
            CommonObj.model.Response tmp = new CommonObj.model.Response();
            tmp.responseCode = "-1";
            tmp.responseMessage = "Err unknow";
            try
            {
                // A body that does not parse as a JSON object throws and ends as -2 in the catch.
                JObject sendData_obj = JObject.Parse(sendData.ToString());
                //Load information
                string code = Convert.ToString(sendData_obj["code"]);
                // Key to local mapping: name goes to billid, fileId to sub_3_name, fileName to
                // sub_4_name, note to sub_6_name and users to mode.
                string billid = Convert.ToString(sendData_obj["name"]);
                string subId = Convert.ToString(sendData_obj["subId"]);
                string sub_3_name = Convert.ToString(sendData_obj["fileId"]);
                string sub_4_name = Convert.ToString(sendData_obj["fileName"]);
                string sub_6_name = Convert.ToString(sendData_obj["note"]);
                string mode = Convert.ToString(sendData_obj["users"]);
                string token = Convert.ToString(sendData_obj["token"]);
                string channel = Convert.ToString(sendData_obj["channel"]);
                string language = Convert.ToString(sendData_obj["language"]);

                // Missing or empty values become -1, except fileId and fileName, which are passed
                // through as read, empty string when absent.
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(billid)) billid = "-1";
                if (string.IsNullOrEmpty(subId)) subId = "-1";
                if (string.IsNullOrEmpty(sub_6_name)) sub_6_name = "-1";
                if (string.IsNullOrEmpty(mode)) mode = "-1";
                if (string.IsNullOrEmpty(language)) language = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redispass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();


                CommonObj.common.redisConnection redis;
                // The connection shared by the balance actions is looked up in memoryCache, and a
                // new one is created and cached only when none is stored.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High)
                        .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redispass);
                    // The result of this connect is ignored. The isConnet check below decides
                    // whether to go on.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // One reconnect attempt is made. Failure ends the request with -2 "System Update";
                // success re-stores the connection with fresh cache options.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        tmp.responseCode = "-2";
                        tmp.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + tmp.ToString());
                        return base.Ok(tmp);
                    }
                    else
                    {
                        var cacheEntryOptions = new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions()
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(Microsoft.Extensions.Caching.Memory.CacheItemPriority.High)
                            .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                // tokenObj is passed by ref to checkToken. A failed check returns code 35 with a
                // message fetched from Redis for the channel and language.
                CommonObj.model.tokenObj tokenObj = null;

                //Check token
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    tmp.responseCode = "35";
                    tmp.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, tmp.responseCode, language);
                    logger.Info("confirmTicket response : " + tmp.ToString());
                    return base.Ok(tmp);
                }


              
                //Call database
                DataSet dataResponse = balanceDataAccess.blistSubFileInsert(code, billid, sub_6_name, mode, subId, sub_3_name, sub_4_name);
                // The insert call above receives code, name, note, users, subId, fileId and
                // fileName in that order. This line is logged whenever that call returns without
                // throwing.
                logger.Info("Call database listSubFileInsert success:");
                // The first row of the first table supplies status and msg. A null DataSet or no
                // rows gives -1 "Err unknow".
                if (dataResponse != null && dataResponse.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success listSubFileInsert not null");
                    tmp.responseCode = dataResponse.Tables[0].Rows[0]["status"].ToString();
                    tmp.responseMessage = dataResponse.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success listSubFileInsert is null");
                    tmp.responseCode = "-1";
                    tmp.responseMessage = "Err unknow";
                }
             
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, Redis, token checking or the insert are logged and
                // reported as -2 "System upgrade".
                logger.Info("exception: " + ex.ToString());
                tmp.responseCode = "-2";
                tmp.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + tmp.ToString());
            return base.Ok(tmp);
        }
    }
}
