/*
 * Returns lottery records between two dates for a POST body. The body is deserialized into
 * newsWebLotteryRequest for fromDate and toDate, and parsed as a JObject for token, channel and
 * language. It reuses the Redis connection cached under the key redis, which GetList in the same
 * class also reads and writes, and reconnects it if it has dropped. It then checks the caller with
 * CommonFunction.checkToken before calling newsWebDataAccess.web_lettery_get. Each returned row
 * becomes a newsWebLotteryObj holding the morning and evening values. Exceptions are only logged,
 * so the reply keeps whatever status was last assigned.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class newsWeb : ControllerBase
    {

        [HttpPost]
        public IActionResult GetLotteryList([FromBody] dynamic sendData)
        {
            // The caller sees -1 and Err unknow if an exception is thrown before another status is
            // assigned.
            newsWebLotteryResponse responseData = new newsWebLotteryResponse();
            responseData.status = "-1";
            responseData.message = "Err unknow";
            try
            {
                newsWebLotteryRequest requestData = JsonConvert.DeserializeObject<newsWebLotteryRequest>(sendData.ToString());
                logger.Info("New request income GetLotteryList :" + requestData.ToString());
                JObject o = JObject.Parse(sendData.ToString());
                string token = Convert.ToString(o["token"]);
                string channel = Convert.ToString(o["channel"]);
                string language = Convert.ToString(o["language"]);
                if (String.IsNullOrEmpty(language)) {
                    language = "0";
                }
                
                string RedisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // A miss leaves redis null; with the generic TryGetValue, an entry of another type
                // under this key also leaves it null.
                memoryCache.TryGetValue<redisConnection>("redis", out redis);
                if (redis == null)   
                {
                    // The entry is kept at most 12 months and evicted after 2 minutes without a
                    // read; the size of 1024 matters only if the cache has a SizeLimit.
                    var cacheEntryOptionsTemp = new MemoryCacheEntryOptions()    
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))    
                        .SetPriority(CacheItemPriority.High)     
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))    
                        .SetSize(1024);  
                    redis = new redisConnection(RedisIp,(RedisPort),RedisPass);
                    // The result of this first connect is ignored, and the isConnet check just
                    // below makes one more attempt if it failed.
                    redis.connet();                          
                    memoryCache.Set("redis", redis, cacheEntryOptionsTemp);          
                }
                // A failed reconnect returns -2 System Update, while a successful one stores the
                // same object again and restarts its expiration.
                if(!redis.isConnet()){
                    bool connect = redis.connet();
                    if(!connect){
                         logger.Info("Connect to redis false");
                        responseData.status = "-2";
                        responseData.message = "System Update";
                        logger.Info("confirmTicket response : " + responseData.ToString());
                        return Ok(responseData); 
                    }else{
                        var cacheEntryOptionsTemp = new MemoryCacheEntryOptions()    
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))    
                        .SetPriority(CacheItemPriority.High)     
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))    
                        .SetSize(1024);  
                        memoryCache.Set("redis", redis, cacheEntryOptionsTemp);    
                    }
                }
                // The token is checked against the caller IP and channel; a failure returns 35
                // without touching the database.
                if (!CommonFunction.checkToken(clientIp, token,channel, redis, logger))
                {
                       logger.Info("Authen token false");
                    responseData.status = "35";
                    responseData.message = "Check Authen false";
                    return Ok(responseData);
                }
                // Both dates are passed exactly as given in the request; no check or default is
                // applied to them here.
                System.Data.DataSet lstresultserDB = newsWebDataAccess.web_lettery_get(requestData.fromDate,requestData.toDate);
                logger.Info("Call database GetLotteryList success:");
                // A null DataSet or an empty first table gives status 1 with No data.
                if (lstresultserDB != null && lstresultserDB.Tables[0].Rows.Count>0)
                {
                    responseData.status = "0";
                    responseData.message = "Success";
                     responseData.listLottery = new newsWebLotteryObj[lstresultserDB.Tables[0].Rows.Count];
                    for(int i=0; i<lstresultserDB.Tables[0].Rows.Count; i++){
                        newsWebLotteryObj record=new newsWebLotteryObj();
                        record.id = lstresultserDB.Tables[0].Rows[i]["id"].ToString();
                        // Values are copied as strings, so a database NULL becomes an empty
                        // string.
                        record.sysdate = lstresultserDB.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        record.numberMorning = lstresultserDB.Tables[0].Rows[i]["NUMBER_MORNING"].ToString();
                        record.numberEvening = lstresultserDB.Tables[0].Rows[i]["NUMBER_EVENING"].ToString();
                        record.win4Morning = lstresultserDB.Tables[0].Rows[i]["WIN4_MORNING"].ToString();
                        record.win4Evening = lstresultserDB.Tables[0].Rows[i]["WIN4_EVENING"].ToString();
                        responseData.listLottery [i] = record;
                    }
                }else{
                    responseData.status = "1";
                    responseData.message = "No data";
                }
            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            // The success, no-data and exception paths log the reply here; the -2 return logs its
            // own line and the 35 return logs none.
            logger.Info("Responase to web: " + responseData.ToString());
            return Ok(responseData);
        }

    }
}
