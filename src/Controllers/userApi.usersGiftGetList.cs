using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj.common;
using System.Web;
using System.Security.Cryptography;
using ResfullApi;
using ResfullApi.Models;
using System.Net.Http;


namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        public IActionResult usersGiftGetList([FromBody] dynamic sendData)
        {

            usersGiftList response = new usersGiftList();
            try
            {

                JObject jObject = JObject.Parse(sendData.ToString());
                String language = Convert.ToString(jObject["language"]);
                if (String.IsNullOrEmpty(language)) language = "0";
                String id = Convert.ToString(jObject["id"]);
                String serviceId = Convert.ToString(jObject["serviceId"]);
                if (String.IsNullOrEmpty(id)) id = "-1";
                if (String.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (String.IsNullOrEmpty(language)) language = "0";
                JObject logData = (JObject)jObject.DeepClone();
                if (logData["token"] != null) logData["token"] = "***";
                logger.Info("New request income usersGetGift :" + logData);
                String token = Convert.ToString(jObject["token"]);
                String channel = Convert.ToString(jObject["channel"]);

                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                /* Check connection: */
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null) /* Neu du lieu cache null thi connect va add vao memoryCache */
                {
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSize(1024) //Size amount
                        //Priority on removing when reaching size limit (memory pressure)
                        .SetPriority(CacheItemPriority.High)
                        //Keep in cache for this amount of time, reset it if accessed.
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        // Remove from cache after this time, regardless of sliding expiration
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12));

                    //Tao connect
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();

                    //them connect da tao vao cache
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }

                //check connection:
                if (!redis.isConnet()) //Kiem tra connection
                {
                    if (!redis.connet()) //Neu ket noi bij loi thi tra ve loi
                    {
                        logger.Info("Connect to redis false");
                        response.status = "-2";
                        response.message = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else //Ket noi thanh cong roi thi update du lieu moi vao MemoryCache sau do moi lam tiep
                    {
                        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSize(1024) //Size amount
                        .SetPriority(CacheItemPriority.High) //Priority on removing when reaching size limit (memory pressure)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2)) //Keep in cache for this amount of time, reset it if accessed.
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12)); //Remove from cache after this time, regardless of sliding expiration

                        //them connect da tao vao cache
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }

                //Check Authen
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }

                // goi store
                System.Data.DataSet ds = usersDataAccess.USERS_GIFT_GET(language, id, serviceId);
                logger.Info("Call database USERS_GET_GIFT success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    response.status = "0";
                    response.message = "Success";
                    response.listGift = new usersGift[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        usersGift users = new usersGift();
                        users.id = ds.Tables[0].Rows[i]["id"].ToString();
                        users.code = ds.Tables[0].Rows[i]["code"].ToString();
                        users.name = ds.Tables[0].Rows[i]["name"].ToString();
                        users.chargMoney = ds.Tables[0].Rows[i]["CHARGE_MONEY"].ToString();
                        users.chargeCode = ds.Tables[0].Rows[i]["CHARGE_CODE"].ToString();
                        users.coin = ds.Tables[0].Rows[i]["COIN"].ToString();
                        users.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        response.listGift[i] = users;
                    }

                }
                else
                {
                    response.status = "1";
                    response.message = "No data";
                }
            }
            catch (Exception ex)
            {
                logger.Error("usersGiftGetList error: " + ex.ToString());
                response.status = "-2";
                response.message = "System Update";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }
    }
}
