/*
 * Handles an export action request: it checks the caller, checks the app key, and then passes the
 * export fields to the data layer. It first fills three memory-cache entries from the "webConfig"
 * settings. These hold the error-message lookup URL, its key, and the expected app key. The other
 * luckyGameCms export actions use the same cache keys, so an entry filled here also serves them.
 * The steps then run in a fixed order: connect to Redis, check the token, compare the decrypted
 * app key, then call export_action. The first failure returns at once with its own response code.
 * MaskExportRequestSecrets keeps the token and key values out of the request log.
 */
using ApiProcess.Models.bet;
using CommonObj.common;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ResfullApi.Models;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// Always answers HTTP 200, even on failure. The result is carried only in responseCode: -2
        /// for a Redis failure or an exception, 35 for a failed token check, -3 for an app-key
        /// mismatch, 1 when the database returns no rows, and otherwise the status the database
        /// returns.
        /// </summary>
        [HttpPost]
        public IActionResult exportAction([FromBody] dynamic sendData)
        {
            string _url = string.Empty;
            string _key = string.Empty;
            string _keyConfig = string.Empty;
            // When the key is missing, TryGetValue leaves _url null, so the IsNullOrEmpty check
            // reloads it. A value that is cached but empty is also read again from configuration
            // on every call.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out _url);
            if (string.IsNullOrEmpty(_url))
            {
                //  Key not in cache, so get data.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                _url = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                // The entry lapses 2 minutes after its last read, or 5 minutes after this Set,
                // whichever comes first. The Size of 1024 counts against the cache's SizeLimit if
                // one is configured.
                memoryCache.Set("urlPostGetErrCodeMessage", _url, cacheEntryOptions);
            }
            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out _key);
            if (string.IsNullOrEmpty(_key))
            {
                //  Key not in cache, so get data.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                _key = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", _key, cacheEntryOptions);
            }

            // _keyConfig is the plain value that the decrypted request key must equal exactly
            // before the database is touched.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                //  Key not in cache, so get data.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMinutes(5))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheEntryOptions);
            }

            // "-1" / "Err unknow" is what the caller sees if no later branch overwrites the
            // response.
            ResCommnon t = new ResCommnon();
            t.responseCode = "-1";
            t.responseMessage = "Err unknow";
            // The request is logged with token and key masked, so these secrets never reach the
            // log in clear text.
            logger.Info("Request from UI export_created: " + MaskExportRequestSecrets(sendData.ToString()));

            // The request is read from a fresh parse of the JSON text, separate from the masked
            // copy used for logging.
            var obj = JObject.Parse(sendData.ToString());
            string usersName = Convert.ToString(obj["usersName"]);
            string exportId = Convert.ToString(obj["exportId"]);
            string type = Convert.ToString(obj["type"]);
            string note = Convert.ToString(obj["note"]);
            string key = Convert.ToString(obj["key"]);
            string language = Convert.ToString(obj["language"]);
            if (string.IsNullOrEmpty(language)) language = "0";
            // A missing or empty field becomes the string "-1", so the database call always
            // receives non-empty arguments.
            if (string.IsNullOrEmpty(usersName)) usersName = "-1";
            if (string.IsNullOrEmpty(exportId)) exportId = "-1";
            if (string.IsNullOrEmpty(type)) type = "-1";
            if (string.IsNullOrEmpty(note)) note = "-1";
            if (string.IsNullOrEmpty(key)) key = "-1";
            try
            {
                string token = Convert.ToString(obj["token"]);
                string channel = Convert.ToString(obj["channel"]);
                string ipRedis = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string portRedis = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string passRedis = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // Each request opens its own Redis connection; nothing is kept between calls.
                var RedisConnection = new redisConnection(ipRedis, portRedis, passRedis);
                var connect = RedisConnection.connet();
                if (!connect)
                {
                    logger.Info("Connect to redis false");
                    t.responseCode = "-2";
                    t.responseMessage = "System Update";
                    return Ok(t);
                }
                // The token is checked against the caller's remote IP and channel through the
                // Redis connection, after the connection has succeeded.
                if (!CommonFunction.checkToken(clientIp, token, channel, RedisConnection, logger))
                {
                    logger.Info("Authen token false");
                    t.responseCode = "35";
                    t.responseMessage = "Check Authen false";
                    return Ok(t);
                }
                // A request with no key is decrypted as the literal "-1" and is then compared to
                // the configured key like any other value.
                string keyDecrypted = CustomEncryption.Decrypt(key);
                if (keyDecrypted != _keyConfig)
                {
                    t.responseCode = "-3";
                    // The message text is fetched from the configured lookup URL using the code
                    // "-3", "0" and "APP", instead of a fixed string.
                    t.responseMessage = Common.GetErrMessageFromErrCode(t.responseCode, "0", _url, _key, "APP");
                    logger.Info("Responase to web: " + t.ToString());
                    return Ok(t);

                }
                var getSolotteryResult = balanceDataAccess.export_action(usersName, exportId, type, note);
                logger.Info("Call database export_created success:");
                // Only the first row of the first table is read. Its "status" and "msg" columns
                // become the response code and message, and any further rows are ignored.
                if (getSolotteryResult != null && getSolotteryResult.Tables[0].Rows.Count > 0)
                {
                    t.responseCode = getSolotteryResult.Tables[0].Rows[0]["status"].ToString();
                    t.responseMessage = getSolotteryResult.Tables[0].Rows[0]["msg"].ToString();

                }
                else
                {
                    // A null DataSet or an empty first table is reported as code "1", "Nodata".
                    t.responseCode = "1";
                    t.responseMessage = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try block lands here, including a failed Decrypt or
                // database call. The message is then looked up for code "-2".
                logger.Info("getResultOfTerm exception: " + ex.ToString());
                t.responseCode = "-2";
                t.responseMessage = "System upgrade";
                t.responseMessage = Common.GetErrMessageFromErrCode(t.responseCode, "0", _url, _key, "APP"); ;
            }
            return Ok(t);
        }

        /// <summary>
        /// Returns compact, one-line JSON in which token and key, when present, are replaced by
        /// "***". The property names are kept, so the log still shows that the fields were sent.
        /// </summary>
        private static string MaskExportRequestSecrets(string request)
        {
            try
            {
                var masked = JObject.Parse(request);
                if (masked["token"] != null) masked["token"] = "***";
                if (masked["key"] != null) masked["key"] = "***";
                return masked.ToString(Formatting.None);
            }
            catch (Exception)
            {
                // When the text is not valid JSON, a fixed marker is logged instead of the raw
                // request.
                return "<invalid request>";
            }
        }
    }
}
