/*
 * Handles a POST that stores a batch of e-voucher lines. It first reads the common fields from the
 * JSON body, gets or reconnects the shared Redis connection, and checks the token for the channel.
 * The same body is then deserialized a second time into uploadEvoucherObj. A header record is
 * written through THAILAN_EVOUCHER_IN with the token's user. The id it returns is paired with
 * every voucher line when the lines go to LOTO_PKG.THAILAN_EVOUCHER_DETAIL_IN as six parallel
 * column lists. Code 0 means both calls finished, -2 a Redis failure or no header row, 35 a
 * refused token, and -1 a caught exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using Microsoft.Extensions.Configuration;
using CommonObj.common;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.model;
using ResfullApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models.bet;
using log4net;
using System.Security.Cryptography.X509Certificates;
using CommonObj.lotoModel;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult uploadEvoucher([FromBody] Object sendData)
        {
            logger.Info("Request from UI uploadEvoucher: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            // The reply is left at -1 "Err unknow" when an exception is caught, because the catch
            // only logs.
            Response response = new Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            string log = "";
            string productId = string.Empty;
            string serialKey = string.Empty;
            string language = string.Empty;

            string token = string.Empty;
            string channel = string.Empty;
            string gameId = string.Empty;

            try
            {
                JObject jsonData = JObject.Parse(sendData.ToString());
                language = Convert.ToString(jsonData["language"]);

                token = Convert.ToString(jsonData["token"]);
                channel = Convert.ToString(jsonData["channel"]);
                gameId = Convert.ToString(jsonData["gameId"]);
                if (string.IsNullOrEmpty(serialKey)) serialKey = "";
                // Language defaults to "0", and token to "" so that checkToken refuses a missing
                // token.
                if (string.IsNullOrEmpty(language)) language = "0";
                if (string.IsNullOrEmpty(token)) token = "";

                string redishost = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisport = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                //get redis from cache
                redisConnection redis;
                // This is the same "redis" cache entry the other actions use; a new connection is
                // made and stored only when it is missing or expired.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                    redis = new redisConnection(redishost, redisport, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // A dropped connection gets one reconnect attempt; if it succeeds, the entry is
                // stored again to reset its expiry, and if not the reply is -2.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions()
                       .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                tokenObj tokenObj = null;

                // On success tokenObj holds the stored token, whose users field becomes the
                // uploader passed to THAILAN_EVOUCHER_IN.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                // The body is parsed again into the typed object for name, code, totalRow,
                // totalMoney and the voucher list; the earlier JObject only served the common
                // fields.
                uploadEvoucherObj cmd = JsonConvert.DeserializeObject<uploadEvoucherObj>(sendData.ToString());

                // totalRow and totalMoney are passed on as the client sent them.
                DataSet rs = lotoDataAccess.THAILAN_EVOUCHER_IN(cmd.name, cmd.code, tokenObj.users, cmd.totalRow, cmd.totalMoney);

                // A null DataSet or one without rows counts as a failed header insert and yields
                // -2, with the channel's message for that code.
                if (rs != null && rs.Tables[0].Rows.Count > 0)
                {
                    // This is the id of the header row just created, read from its id column.
                    string id = rs.Tables[0].Rows[0]["id"].ToString();
                    // The lines are turned into columns: one list per field, each with one entry
                    // per voucher, in the order of cmd.list.
                    List<List<string>> param = new List<List<string>>();
                    List<string> idmod = new List<string>();
                    List<string> serial = new List<string>();
                    List<string> evoucher = new List<string>();
                    List<string> money = new List<string>();
                    List<string> expireDate = new List<string>();
                    List<string> createDate = new List<string>();
                    foreach (evoucherObj line in cmd.list)
                    {
                        // The header id is repeated for every line: with three vouchers and id 57
                        // the first column is 57, 57, 57.
                        idmod.Add(id);
                        serial.Add(line.serial);
                        evoucher.Add(line.evoucher);
                        money.Add(line.money);
                        expireDate.Add(line.expireDate);
                        createDate.Add(line.createDate);
                    }

                    // The detail call receives only a list of lists, so each column is identified
                    // by its position: id, serial, evoucher, money, expireDate, createDate.
                    param.Add(idmod);
                    param.Add(serial);
                    param.Add(evoucher);
                    param.Add(money);
                    param.Add(expireDate);
                    param.Add(createDate);
                    // A null list makes the foreach above throw, which ends in the catch with -1;
                    // an empty list sends six empty columns.
                    lotoDataAccess.THAILAN_EVOUCHER_DETAIL_IN("LOTO_PKG.THAILAN_EVOUCHER_DETAIL_IN", param);
                    logger.Info("Call database export_created success:");
                    // Success is reported once the detail call returns without throwing.
                    response.responseCode = "0";
                    response.responseMessage = "Success";

                    return Ok(response);
                }
                else
                {
                    response.responseCode = "-2";
                    response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
                    logger.Info("upload evoucher response : " + response.ToString());
                    return Ok(response);
                }

            }
            catch (Exception ex)
            {
                logger.Info("getCurentTerm exception: " + ex.ToString());
            }

            logger.Info("confirmTicket response : " + response.ToString());
            return Ok(response);
        }


    }
}
