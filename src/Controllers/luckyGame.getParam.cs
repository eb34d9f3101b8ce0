/*
 * Returns configuration parameters filtered by service, game, group code and code. Like getMoney,
 * it caches the error-message URL, its key and the shared key in memoryCache for up to 5 minutes.
 * It also rejects requests whose decrypted key differs from the configured one. It opens no Redis
 * connection and makes no token check. Each row of the first result table becomes an objParam, a
 * missing or empty result gives code 1, and any exception gives code -2 with a looked-up message.
 */
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models.bet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Linq;

using ResfullApi.Models;
using ResfullApi.Models.bet;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Caching.Memory;
using ApiProcess.Models.bet;


namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        [HttpPost]
        public IActionResult getParam([FromBody] object sendData)
        {
            string urlPostGetErrCodeMessage;
            // This uses the same cache pattern as getMoney and shares its keys, so either endpoint
            // can fill the entry the other one reads. An empty value is re-read from the settings
            // on every request.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                var objCachePostGetErrCodeMessage = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };

                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage"); 
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, objCachePostGetErrCodeMessage);
            }
            string keyPostGetErrCodeMessage;
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var objCachePostGetErrCodeMessage = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };

                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, objCachePostGetErrCodeMessage);
            }

            string _keyConfig;
            // _keyConfig holds the setting "key", which the decrypted request key must match.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var objCache = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024
                };

                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, objCache);
            }

            objParams objectResult = new objParams();
            objectResult.responseCode = "-1";
            objectResult.responseMessage = "Err unknow";

            logger.Info("Request from UI getMoney: " + sendData.ToString());
            
            // A missing field comes back as null from the JObject indexer, and Convert.ToString
            // turns that into an empty string for the defaults below.
            JObject jobj = JObject.Parse(sendData.ToString());
           
            string serviceId = Convert.ToString(jobj["serviceId"]);
            string gameId = Convert.ToString(jobj["gameId"]);
            string groupCode = Convert.ToString(jobj["groupCode"]);
            String code = Convert.ToString(jobj["code"]);
            string language = Convert.ToString(jobj["language"]);
            String key = Convert.ToString(jobj["key"]);
            string channel = Convert.ToString(jobj["channel"]);

            // Blank gameId, key, groupCode and code become "-1", and blank language becomes "0".
            // channel becomes "APP" and is used only for the error-message lookups.
            if (string.IsNullOrEmpty(gameId))
                gameId = "-1";
            if (string.IsNullOrEmpty(key))
                key = "-1";
            if (string.IsNullOrEmpty(language))
                language = "0";

            if (string.IsNullOrEmpty(groupCode)) groupCode = "-1";
            if (string.IsNullOrEmpty(code)) code = "-1";
            if (string.IsNullOrEmpty(channel)) channel = "APP";

            try
            {
                // Decrypt runs inside the try, so a failure there is reported as -2.
                var keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    objectResult.responseCode = "-3";
                    objectResult.responseMessage = Common.GetErrMessageFromErrCode(objectResult.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);                    
                    logger.Info("Responase to web: " + objectResult.ToString());
                    return Ok(objectResult);
                }                

                // The arguments go in the order serviceId, gameId, language, groupCode, code.
                var _ds = lotoDataAccess.getParams(serviceId, gameId, language, groupCode, code);
                logger.Info("Call database getMoney success:");
                // Code 0 is set before the row check and is replaced by 1 below when the first
                // table has no rows.
                objectResult.responseCode = "0";
                objectResult.responseMessage = "Success";

                if (_ds != null && _ds.Tables[0].Rows.Count > 0)
                {
                    // One objParam is created per row. The database columns CODE_GROUP and SVALUES
                    // map to codeGroup and values, and DBNull values become empty strings through
                    // ToString.
                    objectResult.paramList = new objParam[_ds.Tables[0].Rows.Count];
                    for (int i = 0; i < _ds.Tables[0].Rows.Count; i++)
                    {
                        objParam _param = new objParam();
                        _param.id = _ds.Tables[0].Rows[i]["id"].ToString();
                        _param.code = _ds.Tables[0].Rows[i]["code"].ToString();
                        _param.codeGroup = _ds.Tables[0].Rows[i]["CODE_GROUP"].ToString();
                        _param.values = _ds.Tables[0].Rows[i]["SVALUES"].ToString();
                        _param.display = _ds.Tables[0].Rows[i]["display"].ToString();
                        objectResult.paramList[i] = _param;
                    }

                }
                else
                {
                    objectResult.responseCode = "1";
                    objectResult.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // A DataSet with no tables throws at Tables[0] and also lands here as -2.
                logger.Info("getParam exception: " + ex.ToString());
                objectResult.responseCode = "-2";
                objectResult.responseMessage = "System upgrade";
                objectResult.responseMessage = Common.GetErrMessageFromErrCode(objectResult.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
            }

            // The success, no-data and exception outcomes all return here. Only the key mismatch
            // returns earlier.
            return Ok(objectResult);
        }
    }
}
