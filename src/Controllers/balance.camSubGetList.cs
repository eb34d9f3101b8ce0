/*
 * Returns one page of a campaign's subscriber rows. Filter and paging fields are read from the
 * JSON body, and absent ones get defaults. After making sure the Redis connection cached under
 * "redis" is live and checking the token, the method asks getListCommon.getListSubOfCam for the
 * rows. The paging variables sent in are overwritten by the call's out values, so the response
 * reports the paging that getListSubOfCam returns, together with totalPage and the list. A failed
 * token check returns 35, and other failures return -2.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using CommonObj;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using ApiProcess.Models;
using log4net;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using ApiProcess.Models.balance;
using ApiProcess;
using ApiProcessToken.Models;
using ApiProcessToken.Models.banlance;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.common;
using System.Xml.Serialization;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        /// <summary>
        /// Unlike the update endpoints, success here does not come from a database status column.
        /// Once getListSubOfCam returns without throwing, the response is 0 / Success even if the
        /// list is empty.
        /// </summary>
        [HttpPost]
        public IActionResult camSubGetList([FromBody] dynamic sendData)
        {
            // The body is logged through maskRequestToken before parsing, so even malformed
            // requests are recorded.
            logger.Info("New request income camSubGetList :" + maskRequestToken(sendData));
            campaignSubObjList e = new campaignSubObjList();
            e.responseCode = "-1";
            e.responseMessage = "Err unknow";
            try
            {
                var j = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(j["users"]);
                // The body's "id" field is held as idCampaign, separate from campaignId; both
                // default to "-1" below.
                string idCampaign = Convert.ToString(j["id"]);
                string campaignId = Convert.ToString(j["campaignId"]);
                string fromDate = Convert.ToString(j["fromDate"]);
                string toDate = Convert.ToString(j["toDate"]);
                string order = Convert.ToString(j["order"]);
                string rowsOnPage = Convert.ToString(j["rowsOnPage"]);
                string seqPage = Convert.ToString(j["seqPage"]);
                string token = Convert.ToString(j["token"]);
                string channel = Convert.ToString(j["channel"]);
                string language = Convert.ToString(j["language"]);
              
                if (string.IsNullOrEmpty(campaignId)) campaignId = "-1";
                if (string.IsNullOrEmpty(fromDate)) fromDate = "-1";
                if (string.IsNullOrEmpty(toDate)) toDate = "-1";
                // Without paging fields the request asks for page 1 in ascending order, with a
                // page size of 1000000000000 rows.
                if (string.IsNullOrEmpty(order)) order = "asc";
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                    string _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(idCampaign)) idCampaign = "-1";
                    if (string.IsNullOrEmpty(language)) language = "-1";
                    string _redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                    string _redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                    string _redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                    var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                    redisConnection redis;
                    // If the key is absent, redis stays null and a new connection is created,
                    // connected and cached.
                    memoryCache.TryGetValue("redis", out redis);
                    if (redis == null)
                    {
                        // The entry expires after two minutes without access or after twelve
                        // months at most. The size is required if the cache has a size limit.
                        var cacheEntryOption = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);

                        redis = new redisConnection(_redisIp, _redisPort, _redisPass);
                        // This connect result is not checked here. The isConnet test that follows
                        // retries once, and if that retry fails the request returns -2.
                        redis.connet();
                        memoryCache.Set("redis", redis, cacheEntryOption);
                    }
                    if (!redis.isConnet())
                    {
                        if (!redis.connet())
                        {
                            logger.Info("Connect to redis false");
                            e.responseCode = "-2";
                            e.responseMessage = "System Update";
                            logger.Info("confirmTicket response : " + e.ToString());
                            return Ok(e);
                        }

                        var cacheEntryOption = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        // After a successful reconnect the same object is stored again, which
                        // renews its expiry.
                        memoryCache.Set("redis", redis, cacheEntryOption);
                    }
                    CommonObj.model.tokenObj tokenObj = null;
                    // The token is checked against Redis using the caller's IP and the channel.
                    // tokenObj is filled by reference but not used afterwards.
                    if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                    {
                        logger.Info("Authen token false");
                        e.responseCode = "35";
                        // The text for code 35 is fetched from Redis by channel and language, with
                        // "-1" as the language when none was given.
                        e.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, e.responseCode, language);
                    logger.Info("confirmTicket response : " + e.ToString());
                    return Ok(e);
                    }
                string totalPage;

               
                // rowsOnPage and seqPage are passed in and then written back through out, so after
                // the call they hold what the method returned rather than the request's values.
                List <campaignSubObj> list =  getListCommon.getListSubOfCam(idCampaign, users, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language, out rowsOnPage, out seqPage, out totalPage);
                logger.Info("Call database balGetList success:");
                e.responseCode = "0";
                e.responseMessage = "Success";
                e.rowsOnPage = rowsOnPage;
                e.seqPage = seqPage;
                // totalPage is set only by the out argument, so it exists only when the call
                // completes.
                e.totalPage = totalPage;
                e.list = list;

               
            }
            catch (Exception ex)
            {
                // If the query throws, the response carries -2, and list, rowsOnPage, seqPage and
                // totalPage stay unset.
                logger.Info("exception: " + ex.ToString());
                e.responseCode = "-2";
                e.responseMessage = "System upgrade";
            }

            logger.Info("Responase to web: " + e.ToString());
            return Ok(e);
        }
       
        }
    }
