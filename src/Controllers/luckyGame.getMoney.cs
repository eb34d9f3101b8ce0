/*
 * Returns the list of money amounts configured for a service and game. It first reads three
 * settings through memoryCache, each kept for up to 5 minutes: the error-message URL, its key, and
 * the shared key. The body is then parsed with defaults, and a fresh Redis connection is opened
 * for the token check. The decrypted request key must equal the configured key before the database
 * is queried. Rows of the first table become betMoneyObj entries, no rows gives code 1, and the -3
 * and -2 messages come from Common.GetErrMessageFromErrCode using the cached URL and key.
 */
using ApiProcess.Models.bet;
using CommonObj.common;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ResfullApi.Models.bet;
using System;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class luckyGame : ControllerBase
    {
        [HttpPost]
        public IActionResult getMoney([FromBody] object sendData)       
        {
            string urlPostGetErrCodeMessage = string.Empty;
            string keyPostGetErrCodeMessage = string.Empty;
            string _keyConfig = string.Empty;
            // A cache miss leaves the out value null. Because the check is IsNullOrEmpty, a
            // setting that is empty in the config is read again on every request instead of being
            // served from the cache.
            memoryCache.TryGetValue("urlPostGetErrCodeMessage", out urlPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(urlPostGetErrCodeMessage))
            {
                // Each cached setting expires 5 minutes after being set, or after 2 minutes
                // without a read, whichever comes first.
                var cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };

                urlPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "urlPostGetErrCodeMessage");
                memoryCache.Set("urlPostGetErrCodeMessage", urlPostGetErrCodeMessage, cacheOptions);
            }

            memoryCache.TryGetValue("keyPostGetErrCodeMessage", out keyPostGetErrCodeMessage);
            if (string.IsNullOrEmpty(keyPostGetErrCodeMessage))
            {
                var cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };

                keyPostGetErrCodeMessage = Common.GetValuesAppSetting("webConfig", "keyPostGetErrCodeMessage");
                memoryCache.Set("keyPostGetErrCodeMessage", keyPostGetErrCodeMessage, cacheOptions);
            }


            // _keyConfig is the configured key that the decrypted request key is compared against.
            memoryCache.TryGetValue("_keyConfig", out _keyConfig);
            if (string.IsNullOrEmpty(_keyConfig))
            {
                var cacheOptions = new MemoryCacheEntryOptions
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5),
                    Priority = CacheItemPriority.High,
                    SlidingExpiration = TimeSpan.FromMinutes(2),
                    Size = 1024,
                };
                _keyConfig = Common.GetValuesAppSetting("webConfig", "key");
                memoryCache.Set("_keyConfig", _keyConfig, cacheOptions);
            }

            betMoneyObjList resfull = new betMoneyObjList();
            resfull.responseCode = "-1";
            resfull.responseMessage = "Err unknow";
            // The body is logged through MaskRequestSecrets rather than as raw text.
            logger.Info("Request from UI getMoney: " + MaskRequestSecrets(sendData));

            // Indexing the JObject yields a JToken or null, and Convert.ToString of null gives an
            // empty string, so a missing field falls into the defaults below.
            JObject dataRequest = JObject.Parse(sendData.ToString());
            string serviceId = Convert.ToString(dataRequest["serviceId"]);
            string _gameId = Convert.ToString(dataRequest["gameId"]);
            string language = Convert.ToString(dataRequest["language"]);
            string key = Convert.ToString(dataRequest["key"]);
            string channel = Convert.ToString(dataRequest["channel"]);
            // Defaults: gameId "-1", key "-1", language "0" and channel "APP". A missing key is
            // sent to Decrypt as "-1", and unless the result equals _keyConfig the request never
            // reaches the database.
            if (string.IsNullOrEmpty(_gameId) == true)
                _gameId = "-1";

            if (string.IsNullOrEmpty(key) == true)
                key = "-1";

            if (string.IsNullOrEmpty(language) == true)
                language = "0";

            if (string.IsNullOrEmpty(channel) == true)
                channel = "APP";

            JObject objParse = JObject.Parse(sendData.ToString());
            string token = Convert.ToString(objParse["token"]);


            string _server = Common.GetValuesAppSetting("webConfig", "RedisIp");
            string _port = Common.GetValuesAppSetting("webConfig", "RedisPort");
            string _pass = Common.GetValuesAppSetting("webConfig", "RedisPass");
            string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
            // A new connection is made per request, separate from the cached one used by
            // getExecuteSendSms.
            var redisConnection = new CommonObj.common.redisConnection(_server, _port, _pass);

            if (!redisConnection.connet())
            {
                logger.Info("Connect to redis false");
                resfull.responseCode = "-2";
                resfull.responseMessage = "System Update";
                return Ok(resfull);
            }
            else
            {
                // This uses the checkToken overload without the ref tokenObj argument, and the
                // failure message is a literal rather than a Redis lookup.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redisConnection, logger))
                {
                    logger.Info("Authen token false");
                    resfull.responseCode = "35";
                    resfull.responseMessage = "Check Authen false";
                    return Ok(resfull);
                }
                else
                {
                    try
                    {
                        // Decrypt runs inside the try, so a key that fails to decrypt ends as -2
                        // instead of an unhandled error.
                        string keyDecrypted = CustomEncryption.Decrypt(key);
                        if (keyDecrypted != _keyConfig)
                        {
                            resfull.responseCode = "-3";
                            resfull.responseMessage = Common.GetErrMessageFromErrCode(resfull.responseCode, language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage, channel);
                            logger.Info("Responase to web: " + resfull.ToString());
                            return Ok(resfull);
                        }

                        // The arguments are serviceId, _gameId and language, and only the first
                        // table of the result is read.
                        DataSet dsGetDataFromDB = lotoDataAccess.getMoney(serviceId, _gameId, language);
                        logger.Info("Call database getMoney success:");


                        // A null DataSet or an empty first table gives code 1. A DataSet with no
                        // tables throws at Tables[0] and is turned into -2 by the catch.
                        if (dsGetDataFromDB != null && dsGetDataFromDB.Tables[0].Rows.Count > 0)
                        {
                            resfull.responseCode = "0";
                            resfull.responseMessage = "Success";
                            resfull.gameId = _gameId;
                            // The array is sized to the row count and filled index for index. Each
                            // column goes through ToString, so a DBNull value becomes an empty
                            // string.
                            resfull.listMoney = new betMoneyObj[dsGetDataFromDB.Tables[0].Rows.Count];
                            for (int i = 0; i < dsGetDataFromDB.Tables[0].Rows.Count; i++)
                            {
                                betMoneyObj bet = new betMoneyObj();
                                bet.id = dsGetDataFromDB.Tables[0].Rows[i]["id"].ToString();
                                bet.code = dsGetDataFromDB.Tables[0].Rows[i]["code"].ToString();
                                bet.money = dsGetDataFromDB.Tables[0].Rows[i]["money"].ToString();
                                resfull.listMoney[i] = bet;
                            }
                        }
                        else
                        {
                            resfull.responseCode = "1";
                            resfull.responseMessage = "Nodata";
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Info("getMoney exception: " + e.ToString());
                        resfull.responseCode = "-2";
                        resfull.responseMessage = "System upgrade";
                        // The final -2 message is the looked-up text, which replaces the literal
                        // on the line above.
                        resfull.responseMessage = Common.GetErrMessageFromErrCode(resfull.responseCode,language, urlPostGetErrCodeMessage, keyPostGetErrCodeMessage,channel);

                    }
                }

                // The success, no-data and exception outcomes all return through here.
                return Ok(resfull);
            }
        }
    }
}
