/*
 * Inserts a company record from a POST body. It reads code, name, phone, email, address,
 * description, note and users, and replaces any empty value with "-1". Before the insert, it gets
 * the shared Redis connection from the memory cache, creating or reconnecting it when needed, and
 * checks the token, channel and client address against it. The first row returned by
 * balanceDataAccess.comInsert then sets the response code and message. Whatever the outcome, the
 * response goes back with HTTP 200.
 */
using System;
using CommonObj.model;
using CommonObj.common;
using Microsoft.AspNetCore.Mvc;
using log4net;
using Microsoft.AspNetCore.Http;
using ResfullApi.Models.balance;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        [HttpPost]      
        public IActionResult companyInsert([FromBody] dynamic sendData)
        {
            // The body is masked by maskRequestToken before it is logged.
            logger.Info("New request income companyInsert :"+maskRequestToken(sendData));

            Response responseWeb = new Response();
            
            responseWeb.responseCode = "-1";
            responseWeb.responseMessage = "Err unknow";

            
            try
            {
               
                // A missing key or an empty value yields an empty string, and the checks below
                // store it as "-1". For example, a body with only code and name inserts "-1" for
                // phone, email, address, description, note and users.
                JObject data = JObject.Parse(sendData.ToString());
                string code = Convert.ToString(data["code"]);
                string name = Convert.ToString(data["name"]);
                string phone = Convert.ToString(data["phone"]);
                string email = Convert.ToString(data["email"]);
                string address = Convert.ToString(data["address"]);
                string description = Convert.ToString(data["description"]);
                string note = Convert.ToString(data["note"]);
                string users = Convert.ToString(data["users"]);
                
                if (String.IsNullOrEmpty(code)) code = "-1";
                if (String.IsNullOrEmpty(name)) name = "-1";
                if (String.IsNullOrEmpty(phone)) phone = "-1";
                if (String.IsNullOrEmpty(email)) email = "-1";
                if (String.IsNullOrEmpty(address)) address = "-1";
                if (String.IsNullOrEmpty(description)) description = "-1";
                if (String.IsNullOrEmpty(note)) note = "-1";
                if (String.IsNullOrEmpty(users)) users = "-1";



                // Token and channel get no default and go to checkToken exactly as read.
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                string language = Convert.ToString(data["language"]);

                if(String.IsNullOrEmpty(language)) language = "-1";

            
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig","RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig","RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig","RedisPass");
                string clientIp= HttpContext.Connection.RemoteIpAddress.ToString();
      
                redisConnection redis;
   
                // The cached connection is shared by every action in this controller. A new one is
                // cached even if its first connect fails, because the next check retries.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {

                    // The entry expires after 2 minutes with no read, and after 12 months in any
                    // case.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()

                                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                    .SetPriority(CacheItemPriority.High)
                                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                    .SetSize(1024);
                    redis = new redisConnection(redisIp,redisPort,redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                 // One reconnect is tried. On failure the request stops with -2 "System Update",
                 // and nothing is inserted.
                 if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseWeb.responseCode = "-2";
                        responseWeb.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + responseWeb.ToString());
                        return Ok(responseWeb);
                    }
                 
                    var cacheEntryOptions = new MemoryCacheEntryOptions()

                                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                                    .SetPriority(CacheItemPriority.High)
                                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                                    .SetSize(1024);
                     // Caching the instance again after a reconnect restarts its 2-minute sliding
                     // window.
                     memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                tokenObj tokenObj = null;
                // If the token is rejected, no insert happens, and the reply is code 35 with a
                // message found in Redis by channel and language.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    responseWeb.responseCode = "35";
                    responseWeb.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, responseWeb.responseCode,language);
                    logger.Info("confirmTicket response : " + responseWeb.ToString());
                  
                    return Ok(responseWeb);
                }


               // Arguments are passed by position: code, name, phone, email, address, description,
               // note, users.
               System.Data.DataSet ds = balanceDataAccess.comInsert(code,name,phone,email,address,description,note,users);

                logger.Info("Call database comInsert success:");
                // The status and msg columns of the first row become the response, so the stored
                // procedure alone decides success. An empty or null result gives -1 "Err unknow".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success comInsert not null");
                    responseWeb.responseCode = ds.Tables[0].Rows[0]["status"].ToString();
                    responseWeb.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    logger.Info("Call database success comInsert is null");
                    responseWeb.responseCode = "-1";
                    responseWeb.responseMessage = "Err unknow";
                }

            }
            catch (Exception ex)
            {
                // Any failure after parsing starts, including the insert itself, returns -2
                // "System upgrade".
                logger.Info("exception: " + ex.ToString());
                responseWeb.responseCode = "-2";
                responseWeb.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + responseWeb.ToString());
            return Ok(responseWeb);
   
        }

    }
}
