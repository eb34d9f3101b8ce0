/*
 * Returns the CMS parameter list filtered by channel, code group and code. Like the other
 * luckyGameCms actions, it first fills three settings from the shared memoryCache: the
 * error-message service URL, its key, and the expected API key. It then parses the dynamic JSON
 * body. The Redis connection, token check and decrypted-key check must pass in that order before
 * balanceDataAccess.param_get_list runs. The first table of the result is mapped row by row into
 * cmsParam entries. Every path returns HTTP 200, with a responseCode of "0" for rows found, "1"
 * for none, or a failure code.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using ApiProcess.Models.bet;
using ApiProcess;
using ResfullApi.Models;
using CommonObj;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        [HttpPost]
        public IActionResult cmsGetParamList([FromBody] dynamic sendData)
        {
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;


            // A cache miss leaves the variable null, so webConfig is read and the value stored
            // under the same key the other actions use. An empty value is stored but read again on
            // every request.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);

            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // The entry is dropped after 2 minutes without a read, and always within 5 minutes
                // of being set. Its Size of 1024 counts against the cache's SizeLimit if one is
                // configured.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
               .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
               .SetPriority(CacheItemPriority.High)
               .SetSlidingExpiration(TimeSpan.FromMinutes(2))
               .SetSize(1024);

                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set<string>("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);

            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
               .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
               .SetPriority(CacheItemPriority.High)
               .SetSlidingExpiration(TimeSpan.FromMinutes(2))
               .SetSize(1024);

                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set<string>("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheEntryOptions);
            }

            memoryCache.TryGetValue("_keyConfig", out _keyConfig);

            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
               .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
               .SetPriority(CacheItemPriority.High)
               .SetSlidingExpiration(TimeSpan.FromMinutes(2))
               .SetSize(1024);

                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set<string>("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            cmsParamList returnResult = new cmsParamList();
            returnResult.responseCode = "-1";
            returnResult.responseMessage = "Err unknow";

            // Only the fact that a request arrived is logged. The body, which holds token and key,
            // is not written here.
            logger.Info("Request from UI cmsGetParamList received");
            dynamic param1 = JObject.Parse(sendData.ToString());
            string channel = Convert.ToString(param1["channel"]);
            // The body's codeGroup field is held in userId, and that is the value passed to
            // param_get_list as the second filter.
            string userId = Convert.ToString(param1["codeGroup"]);
            string code = Convert.ToString(param1["code"]);
            string key = Convert.ToString(param1["key"]);

            // Blank channel, codeGroup and code become "-1" before the database call. Channel is
            // defaulted before the token check, so checkToken receives "-1" when the field is
            // missing.
            if (string.IsNullOrEmpty(channel)) channel = "-1";
            if (string.IsNullOrEmpty(userId)) userId = "-1";
            if (string.IsNullOrEmpty(code)) code = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            string language = Convert.ToString(param1["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";

            try
            {
                string token = Convert.ToString(param1["token"]);
                string redit_ip = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redis_port = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redit_auth = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp;

                clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis = new redisConnection(redit_ip, redis_port, redit_auth);
                // A failed Redis connection returns -2 with a fixed message. A failed token check
                // returns 35. Neither of these paths calls the error-message service.
                if (redis.connet() == false)
                {
                    logger.Info("Connect to redis false");
                    returnResult.responseCode = "-2";
                    returnResult.responseMessage = "System Update";
                    return Ok(returnResult);
                }

                if (CommonFunction.checkToken(clientIp, token, channel, redis, logger) == false)
                {
                    logger.Info("Authen token false");
                    returnResult.responseCode = "35";
                    returnResult.responseMessage = "Check Authen false";
                    return Ok(returnResult);
                }

                /**Check key **/
                string keyDecrypted = CustomEncryption.Decrypt(key);
                // The key passes only if its decrypted text equals the cached "key" setting.
                // Otherwise the -3 text is fetched using the cached service URL and key.
                if (keyDecrypted != _keyConfig)
                {
                    returnResult.responseCode = "-3";
                    returnResult.responseMessage = Common.GetErrMessageFromErrCode(returnResult.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");

                    logger.Info("Responase to web: " + returnResult.ToString());
                    return Ok(returnResult);
                }

                // The filters are passed in the order channel, code group, code.
                DataSet result = ResfullApi.Models.bet.balanceDataAccess.param_get_list(channel, userId, code);

                logger.Info("Call database param_get_list success:");
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    returnResult.responseCode = "0";
                    returnResult.responseMessage = "Success";
                    // The array is sized to the row count, and index i holds row i, so the
                    // database order is kept. Each of the fourteen columns is copied as a string
                    // with ToString.
                    returnResult.listParam = new cmsParam[result.Tables[0].Rows.Count];
                    for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                    {
                        cmsParam param = new cmsParam();
                        param.id = result.Tables[0].Rows[i]["ID"].ToString();
                        param.code = result.Tables[0].Rows[i]["CODE"].ToString();
                        param.values = result.Tables[0].Rows[i]["SVALUES"].ToString();
                        param.note = result.Tables[0].Rows[i]["NOTE"].ToString();
                        param.status = result.Tables[0].Rows[i]["STATUS"].ToString();

                        param.codeGroup = result.Tables[0].Rows[i]["CODE_GROUP"].ToString();
                        param.display0 = result.Tables[0].Rows[i]["DISPLAY0"].ToString();
                        param.display1 = result.Tables[0].Rows[i]["DISPLAY1"].ToString();
                        param.display2 = result.Tables[0].Rows[i]["DISPLAY2"].ToString();
                        param.display3 = result.Tables[0].Rows[i]["DISPLAY3"].ToString();
                        param.display4 = result.Tables[0].Rows[i]["DISPLAY4"].ToString();
                        param.display5 = result.Tables[0].Rows[i]["DISPLAY5"].ToString();
                        param.gameId = result.Tables[0].Rows[i]["GAME_ID"].ToString();
                        param.channel = result.Tables[0].Rows[i]["CHANNEL"].ToString();

                        returnResult.listParam[i] = param;
                    }
                }
                else
                {
                    // An empty first table gives code "1", and listParam is left unset.
                    returnResult.responseCode = "1";
                    returnResult.responseMessage = "Nodata";
                }

            }
            catch (Exception ex)
            {
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                // Any exception after parsing becomes -2. The plain text is then replaced by the
                // error-message service's text for that code.
                returnResult.responseCode = "-2";
                returnResult.responseMessage = "System upgrade";
                returnResult.responseMessage = Common.GetErrMessageFromErrCode(returnResult.responseCode, "0", urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, "APP");
            }
            return Ok(returnResult);
        }
    }
}
