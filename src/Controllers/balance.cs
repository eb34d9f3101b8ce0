/*
 * Handles admin login. The JSON body's fields are read, with "-1" put in place of missing
 * credentials. A Redis connection is shared across requests through IMemoryCache and reconnected
 * when it drops. The credentials are checked against the database using the encrypted password.
 * When the database reports status "0", the role's functions are loaded and a token is created
 * through Redis. Status codes returned: "-1" for an exception, "-2" when Redis cannot connect,
 * "35" for missing fields, "1" for no matching user, otherwise the database's own status.
 */
#pragma warning disable 1591
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml;
using Microsoft.Extensions.Caching.Memory;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;
using ApiProcessToken.Controllers;
using System.Runtime;

namespace ApiProcess.Controllers
{
    /// <summary>
    /// 餘額更正
    /// </summary>
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public partial class balance : ControllerBase
    {

        /// <summary>
        /// Controllers are created per request, so the injected cache is what lets the Redis
        /// connection outlive a single request.
        /// </summary>
        public balance(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }
         [HttpPost]

        public IActionResult usersAdminLogin([FromBody] dynamic sendData)
        {

            // Logs the body with the password masked; a body that cannot be parsed is logged as an
            // empty string.
            logger.Info("New request income admin Login :" + MaskLoginPassword(sendData));
            ResfullApi.Models.responseObjLogin responseObj = new ResfullApi.Models.responseObjLogin();
            // These defaults are what the caller gets when an exception is caught before any other
            // return.
            responseObj.status = "-1";
            responseObj.message = "Err unknow";

            try
            {
                var data = JObject.Parse(sendData.ToString());
                string username = Convert.ToString(data["users"]);
                string password = Convert.ToString(data["pass"]);
                string channel = Convert.ToString(data["channel"]);
                string language = Convert.ToString(data["language"]);

                // Empty or missing credentials become the "-1" sentinel, which the check before
                // the database call rejects with status "35".
                if (string.IsNullOrEmpty(language)) language = "0";
                if (string.IsNullOrEmpty(username)) username = "-1";
                if (string.IsNullOrEmpty(password)) password = "-1";
                if (string.IsNullOrEmpty(channel)) channel = "-1";
                
                // These settings are read on every request but only used when no cached connection
                // exists.
                string ipaddress = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string password1 = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // TryGetValue leaves redis null when the "redis" key is absent or has been
                // evicted.
                memoryCache.TryGetValue("redis", out redis);
                if (redis ==null)
                {
                    // A sliding expiry of 2 minutes evicts the connection after 2 idle minutes,
                    // with an absolute cap of 12 months. The size of 1024 counts against the
                    // cache's SizeLimit when one is configured.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                      .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                      .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                      .SetPriority(CacheItemPriority.High)
                      .SetSize(1024);
                    redis = new CommonObj.common.redisConnection(ipaddress, port, password1);
                    // The result of this connect is not checked here; the isConnet check below
                    // retries once and handles failure.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);


                }

                if (!redis.isConnet())
                {
                    // If this second attempt also fails, the method returns "-2" before touching
                    // the database or creating a token.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        responseObj.status = "-2";
                        responseObj.message = "System Update";
                        logger.Info("confirmTicket response : " + responseObj.ToString());
                        return Ok(responseObj);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                         .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                         .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                         .SetPriority(CacheItemPriority.High)
                         .SetSize(1024);
                    // Setting the entry again after reconnecting restarts its expiry timers.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }



                // This check comes after the Redis setup because the error text for status "35" is
                // looked up in Redis by channel, which may itself be "-1" here.
                if(username == "-1"||password =="-1" ||channel =="-1")
                {
                    logger.Info("Authen false" );
                    responseObj.status = "35";
                    responseObj.message = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, responseObj.status, "");
                    return Ok(responseObj);
                }
              
               
                // The password is encrypted before the lookup, so the database compares it against
                // the encrypted form. A null result or zero rows gives status "1" with an empty
                // role and token.
                DataSet dtData = ResfullApi.Models.balance.balanceDataAccess.ADMIN_USERS_INFO(username, ResfullApi.Models.CustomEncryption.Encrypt(password));
                logger.Info("Call database ADMIN_USERS_INFO success:");
                if (dtData == null || dtData.Tables[0].Rows.Count == 0) {
                    responseObj.status = "1";
                    responseObj.message = "Login false";
                    responseObj.role = "";
                    responseObj.token = "";
                    return Ok(responseObj);
                }

                string status = dtData.Tables[0].Rows[0]["status"].ToString();
                // Only status "0" issues a token; any other status, message and role from the
                // database are passed back with an empty token.
                if(status == "0")
                {
                    DataSet dtFunc = ResfullApi.Models.balance.balanceDataAccess.ADMIN_USERS_FUNCTION(dtData.Tables[0].Rows[0]["role"].ToString());
                    // The function array is sized to the row count; when the role has no rows,
                    // function is left unset.
                    if (dtFunc != null && dtFunc.Tables[0].Rows.Count>0)
                    {
                        responseObj.function = new ResfullApi.Models.adminFunctionObj[dtFunc.Tables[0].Rows.Count];
                        for (int i= 0; i<dtFunc.Tables[0].Rows.Count; i++)
                        {
                            ResfullApi.Models.adminFunctionObj fobj = new ResfullApi.Models.adminFunctionObj();
                            fobj.id = dtFunc.Tables[0].Rows[i]["id"].ToString();
                            fobj.role = dtFunc.Tables[0].Rows[i]["ROLE"].ToString();
                            fobj.name = dtFunc.Tables[0].Rows[i]["NAME"].ToString();
                            fobj.link = dtFunc.Tables[0].Rows[i]["LINK"].ToString();
                            fobj.note = dtFunc.Tables[0].Rows[i]["NOTE"].ToString();
                            responseObj.function[i] = fobj;
                        }
                    }

                    // A token of type "LOGIN_ADMIN" carrying the role is created through Redis,
                    // and only its token string is returned.
                    string token = CommonObj.common.CommonFunction.createToken(redis, username, password, channel,"LOGIN_ADMIN","", dtData.Tables[0].Rows[0]["role"].ToString()).token;
                    responseObj.status = dtData.Tables[0].Rows[0]["status"].ToString();
                    responseObj.message = dtData.Tables[0].Rows[0]["message"].ToString();
                    responseObj.role = dtData.Tables[0].Rows[0]["role"].ToString();
                    responseObj.token = token;
                    return Ok(responseObj);
                }
                responseObj.status = dtData.Tables[0].Rows[0]["status"].ToString();
                responseObj.message = dtData.Tables[0].Rows[0]["message"].ToString();
                responseObj.role = dtData.Tables[0].Rows[0]["role"].ToString();
                responseObj.token = "";
                return Ok(responseObj);
            }
            catch (Exception ex)
            {
                // After logging, control falls through and returns the "-1" default response.
                logger.Info("Err:" + ex.ToString());
            }

            logger.Info("Responase to web: " + responseObj.ToString());
            return Ok(responseObj);
        }

        /// <summary>
        /// Parses the body again and replaces "pass" with "***" only when that key exists, then
        /// writes compact JSON. Any parse failure returns an empty string, so logging does not
        /// throw.
        /// </summary>
        private static string MaskLoginPassword(object sendData)
        {
            try
            {
                JObject data = JObject.Parse(Convert.ToString(sendData));
                if (data["pass"] != null) data["pass"] = "***";
                return data.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
