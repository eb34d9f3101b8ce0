/*
 * Deletes one user picture chosen by its picId. The JSON body is parsed, logged without its token,
 * and the caller is authenticated before USERS_PIC_DEL runs. Authentication uses a Redis
 * connection held in the shared memory cache under the key "redis", the same key every action here
 * reads. That connection is built on first use, reconnected if it has dropped, and put back in the
 * cache either way. Every reply is HTTP 200: status -1 means an exception, -2 means Redis is
 * unavailable, 35 means a failed token check, and any other value comes from the first database
 * row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Configuration.UserSecrets;
using log4net;
using log4net.Config;
using log4net.Repository;
using CommonObj;
using Microsoft.Extensions.Caching.Memory;


using Microsoft.Extensions.Configuration;
namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        
        public IActionResult usersPicDel([FromBody] object sendData)
        {

            // Starts at -1 / "Err unknow", so a null or empty database result, or an early
            // exception, still sends back a failure instead of a blank status.
            responseObjUtil returnObj = new responseObjUtil();
            returnObj.status = "-1";
            returnObj.message = "Err unknow";
            try
            {

                
                // sendData arrives as an untyped object, and its ToString() gives the JSON text,
                // which is parsed so fields can be read by name. A missing field yields a null
                // token, and Convert.ToString turns that into an empty string.
                JObject manageData = JObject.Parse(sendData.ToString());
                
                string id = Convert.ToString(manageData["picId"]);
                string language = Convert.ToString(manageData["language"]);
                if(string.IsNullOrEmpty(language))
                    language  = "0";
                
                // The token is removed from a deep copy, not from manageData, because manageData
                // is still read for the token a few lines below.
                JObject logData = (JObject)manageData.DeepClone();
                logData.Remove("token");
                logger.Info("New request income usersPicDel :"+logData.ToString());
                string token = Convert.ToString(manageData["token"]);

                String channel =  Convert.ToString(manageData["channel"]);
                string ip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
            common.redisConnection redis;
           
            // A missing or expired entry leaves redis null, which sends the code into the branch
            // that builds a new connection.
            memoryCache.TryGetValue("redis", out redis);
            if (redis == null)
            {
                // The entry lasts until two minutes pass without access, or twelve months at most.
                // The size of 1024 counts against the cache's SizeLimit when one is configured.
                var cacheEntryOptions2 = new MemoryCacheEntryOptions()
    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
    .SetPriority(CacheItemPriority.High)
    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
    .SetSize(1024);
            redis = new common.redisConnection(ip, port, pass);
                // The result of this first connect is not checked here. A failed attempt is caught
                // by the isConnet test that follows.
                redis.connet();
                memoryCache.Set("redis", redis, cacheEntryOptions2);
            }
          
            
            
            // A cached connection may have dropped since it was stored. One reconnect is tried,
            // and if that fails the reply is status -2 "System Update".
            if (!redis.isConnet())
            {
                if(!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    returnObj.status = "-2";
                    returnObj.message = "System Update";
                    logger.Info("confirmTicket response : " + returnObj.ToString());
                    return Ok(returnObj);
                }
                var cacheEntryOptions = new MemoryCacheEntryOptions()
    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
    .SetPriority(CacheItemPriority.High)
    //  When overall usage of the cache exceeds a certain threshold,
    // any cache entries with a low priority will be evicted
    // before evicting cache entries with a higher priority.
    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
    .SetSize(1024);
                // The same instance is stored again, which restarts its sliding and absolute
                // expiration.
                memoryCache.Set("redis", redis, cacheEntryOptions);

            }
            
            // The token is checked in Redis together with the client IP and channel. A failure
            // returns status 35 before any database call.
            if (!common.CommonFunction.checkToken(clientIp,token,channel,redis,logger))
            {
                    logger.Info("Authen token false");
                    returnObj.status = "35";
                    returnObj.message = "Check Authen false";
                    return Ok(returnObj);
            }
                DataSet dsResult;
                
            
                    
                dsResult = usersDataAccess.USERS_PIC_DEL(id);
                  logger.Info("Call database USERS_LIKE_UPDATE success:");
               
                // Status and message are copied from row 0 of the first table. Any other rows are
                // ignored.
                if (dsResult != null && dsResult.Tables[0].Rows.Count > 0)
                {
                       
                      
                    returnObj.status = dsResult.Tables[0].Rows[0]["status"].ToString();
                    returnObj.message = dsResult.Tables[0].Rows[0]["message"].ToString();
                   
                    
                    
                }

           
            }
            catch (Exception err)
            {
                // Malformed JSON, a Redis error or a database error all end up here, and the
                // message keeps its default.
                returnObj.status = "-1";
                logger.Info("Err:" + err.ToString());
            }

            logger.Info("Responase to web: " + returnObj.ToString());
            return Ok(returnObj);


        }

        

        



        
    }
}
