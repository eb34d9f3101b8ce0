/*
 * Handles a JSON insert request. It reads code, name, totalDay, min, max, note and users from the
 * body and fills any blank ones with defaults. Next it makes sure the Redis connection shared
 * through memoryCache is up and checks the caller's token against Redis. It then passes the fields
 * to balanceDataAccess.expInsert and relays the status and msg of the first result row. Every
 * return statement sends HTTP 200, so success and failure are told apart only by responseCode and
 * responseMessage.
 */
using System;
using log4net;
using System.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {    
        public IActionResult expInsert([FromBody] object sendData )
        {
            logger.Info("New request income balanceInsert :" + maskRequestToken(sendData) );
            // The response starts as -1 "Err unknow" and keeps that value unless a later branch
            // decides the outcome.
            CommonObj.model.Response conf =new CommonObj.model.Response();
            conf.responseCode = "-1";
            conf.responseMessage = "Err unknow";
            try
            {
                // sendData arrives as a plain object, so it is turned back into JSON text and
                // parsed. A body that is not a JSON object throws here and ends in the catch with
                // -2.
                JObject data = JObject.Parse(sendData.ToString());
                string code = Convert.ToString(data["code"]);
                string name = Convert.ToString(data["name"]);
                string totalDay = Convert.ToString(data["totalDay"]);
                string min = Convert.ToString(data["min"]);
                string max = Convert.ToString(data["max"]);
                string note = Convert.ToString(data["note"]);
                string users = Convert.ToString(data["users"]);
                // Missing or empty fields get placeholders before the database call: -1 for the
                // text fields, and 0 and 100000 for min and max. An empty body therefore still
                // yields a full parameter set.
                if (string.IsNullOrEmpty(code) ) code = "-1";
                if (string.IsNullOrEmpty(name) ) name = "-1";
                if (string.IsNullOrEmpty(min) ) min = "0";
                if (string.IsNullOrEmpty(max) ) max = "100000";
                if (string.IsNullOrEmpty(totalDay) ) totalDay = "-1";
                if (string.IsNullOrEmpty(note) ) note = "-1";
                if (string.IsNullOrEmpty(users) ) users = "-1";

                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                string language = Convert.ToString(data["language"]);
                if (string.IsNullOrEmpty(language)) language = "-1";
                // The Redis host, port and password come from the webConfig settings. They are
                // used only when a new connection object has to be built.
                string redisIp = Common.GetValuesAppSetting("webConfig","RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig","RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig","RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // One redisConnection is kept in memoryCache under the key "redis" and shared with
                // the other balance actions. A request reuses it rather than opening its own.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null  )
                {
                    // The entry is dropped after 2 minutes without use, or after 12 months at
                    // most. Its Size of 1024 counts against the cache's size limit when one is
                    // configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(redisIp,redisPort,redisPass);
                    // The result of this first connect is not checked. The isConnet test below
                    // catches a failed attempt and tries once more.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                
                // A connection that is not up gets one more connect attempt. On success it is
                // stored again with fresh cache options. On failure the request ends with -2
                // "System Update" before any token check.
                if( ! redis.isConnet() )
                {
                    if (redis.connet())
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }else
                    {
                        logger.Info("Connect to redis false" );
                        conf.responseCode = "-2";
                        conf.responseMessage = "System Update";
                        logger.Info("confirmTicket response : "+ conf.ToString());  return Ok(conf);
                    }
                }
                
                CommonObj.model.tokenObj tokenObj = null ;
                // A rejected token ends the request with code 35. Its message is looked up in
                // Redis for the channel and for the language, which is -1 when none was sent.
                if( ! CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) )
                {
                    logger.Info("Authen token false" );
                    conf.responseCode = "35";
                    conf.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis,channel,conf.responseCode, language);
                    logger.Info("confirmTicket response : "+ conf.ToString());  return Ok(conf);
                }

                // The arguments follow the order the data layer expects (code, name, totalDay,
                // note, users, min, max), not the order they were read.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.expInsert( code, name, totalDay, note, users, min, max);
                logger.Info("Call database expInsert success:"  );
                // The first row of the first table carries the outcome: status becomes
                // responseCode and msg becomes responseMessage. A null DataSet or an empty table
                // sets -1 again.
                if (ds != null && ds.Tables[0].Rows.Count >0 )
                {
                    logger.Info("Call database success expInsert not null");
                    conf.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    conf.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                    
                }else
                {
                    logger.Info("Call database success expInsert is null");
                    conf.responseCode = "-1";
                    conf.responseMessage = "Err unknow"; 
                    
                }
                
            }
            catch (System.Exception ex)
            {
                // Any exception from parsing, Redis, the token check or the database is logged in
                // full and reported as -2 "System upgrade".
                logger.Info("exception: "+ex.ToString() );
                conf.responseCode = "-2";
                conf.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: "+ conf.ToString());
            return Ok(conf);
        }
        
        
    }
}
