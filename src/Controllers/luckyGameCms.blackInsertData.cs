/*
 * Handles a POST that bulk-inserts blacklist rows for one user. The action first loads three
 * settings through the shared memoryCache: the error-message service URL, its key, and the
 * expected API key. It then parses the JSON body twice, once as a dynamic object for single fields
 * and once into lotoBlackInsertList for the rows. Redis connection, token check and key check run
 * in that order, and each can end the request early with its own response code. Only after all
 * three pass are the rows pivoted into column lists and sent to the database. The answer is always
 * an HTTP 200 whose responseCode says what happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using log4net;
using log4net.Config;
using ApiProcess.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration.UserSecrets;
using ApiProcess.Models.bet;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {

        [HttpPost]
        public IActionResult blackInsertData([FromBody] dynamic sendData)
        {

            string urlPost = "";
            string keyPost = "";
            string _keyConfig = "";

            // On a miss TryGetValue leaves urlPost null, so the setting is read and cached. An
            // empty setting is cached as well but fails IsNullOrEmpty again, which means it is
            // re-read on every request.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPost);
            if (string.IsNullOrEmpty(urlPost))
            {
                // The entry ends after 2 minutes without a read, and at most 5 minutes after it
                // was set even if it is read often. If the cache was built with a SizeLimit, the
                // Size of 1024 counts against that limit.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                urlPost = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPost, cacheEntryOptions);

            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPost);
            if (string.IsNullOrEmpty(keyPost))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                keyPost = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPost, cacheEntryOptions);

            }

            // The cached "key" setting is the value the decrypted request key must equal further
            // down.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                    .SetPriority(CacheItemPriority.High)
                    .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                    .SetSize(1024);
                _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);

            }

            // These defaults are only returned if a later step leaves them unchanged. Every path
            // below overwrites them.
            ResCommnon result = new ResCommnon();
            result.responseCode = "-1";
            result.responseMessage = "Err unknow";

            // The token and key fields are removed from a copy of the body before it is logged.
            // The parse sits outside the try block, so a body that is not valid JSON raises from
            // the action instead of producing a -2 response.
            JObject logData = JObject.Parse(sendData.ToString());
            logData.Remove("token");
            logData.Remove("key");
            logger.Info("Request from UI export_created: " + logData.ToString());

            dynamic obj = JObject.Parse(sendData.ToString());
            // The same body is also bound to lotoBlackInsertList, whose users and data fields
            // supply the rows inserted below.
            lotoBlackInsertList lotoBlackInsertList = JsonConvert.DeserializeObject<lotoBlackInsertList>(sendData.ToString());

            string key = Convert.ToString(obj["key"]);
            string language = Convert.ToString(obj["language"]);

            if (string.IsNullOrEmpty(language)) language = "0";
            // A missing key becomes "-1". It is still decrypted and compared, so it cannot skip
            // the key check.
            if (string.IsNullOrEmpty(key)) key = "-1";

            try
            {
                #region token
                var token = Convert.ToString(obj["token"]);
                var channel = Convert.ToString(obj["channel"]);

                string ipConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string portConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string passConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(ipConfig, portConfig, passConfig);

                // Redis must connect before checkToken can use it. A failed connection returns -2
                // with a fixed message, and the message lookup service is not called.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");

                    result.responseCode = "-2";
                    result.responseMessage = "System Update";

                    return Ok(result);
                }

                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");

                    result.responseCode = "35";
                    result.responseMessage = "Check Authen false";

                    return Ok(result);
                }
                #endregion

                // The decrypted key must match the cached "key" setting exactly. On a mismatch the
                // -3 message is fetched from the error-message service using the cached URL and
                // key.
                var keyDecrypted = ResfullApi.Models.CustomEncryption.Decrypt(key);

                if (keyDecrypted != _keyConfig)
                {
                    result.responseCode = "-3";
                    result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, "0", urlPost, keyPost, "APP");
                    logger.Info("Responase to web: " + result.ToString());
                    return Ok(result);
                }

                var user = lotoBlackInsertList.users;

                // The rows are pivoted into four parallel lists, one entry per data item, with the
                // single users value repeated on every row. For example, users "u1" with items
                // (m1,L1,n1) and (m2,L2,n2) gives [[u1,u1],[m1,m2],[L1,L2],[n1,n2]]. An empty data
                // array sends four empty lists. A null data array throws and ends in the catch.
                List<List<string>> blackList = new List<List<string>>();
                List<string> users = new List<string>();
                List<string> msisdns = new List<string>();
                List<string> islocks = new List<string>();
                List<string> notes = new List<string>();

                foreach (lotoBlackInsert item in lotoBlackInsertList.data)
                {
                    users.Add(user);
                    msisdns.Add(item.msisdn);
                    islocks.Add(item.isLock);
                    notes.Add(item.note);
                }

                blackList.Add(users);
                blackList.Add(msisdns);
                blackList.Add(islocks);
                blackList.Add(notes);

                // The four lists are passed in the fixed order users, msisdns, isLocks, notes
                // under the package procedure name.
                ResfullApi.Models.bet.balanceDataAccess.InsertBulkBlack("LOTO_CMS_PKG.blacklist_insert_data", blackList);
                logger.Info("Call database export_created success:");

                result.responseCode = "0";
                result.responseMessage = "Success";

            }
            catch(Exception ex)
            {
                logger.Info("getResultOfTerm exception: " + ex.ToString());

                // Any failure after parsing, such as a database error, is reported as -2. The
                // plain message is then replaced by the text the error-message service returns for
                // that code.
                result.responseCode = "-2";
                result.responseMessage = "System upgrade";
                result.responseMessage = ResfullApi.Models.Common.GetErrMessageFromErrCode(result.responseCode, "0", urlPost, keyPost, "APP");
            }

            return Ok(result);
        }        
    }

}
