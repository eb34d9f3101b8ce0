/*
 * Lists campaign expiry records page by page for a caller with a valid token. Filters, order and
 * paging are read from the JSON body, with defaults for empty values. The Redis connection kept in
 * the shared memory cache is reused or rebuilt before the token is checked.
 * getListCommon.getListExpireOfCam then returns the records and three paging values, which fill
 * campaignExpObjList. A returned call gives "0", a rejected token "35", and a Redis failure or
 * exception "-2".
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult camExpireGetList([FromBody] object sendData)
        {
            // The body is logged through maskRequestToken rather than as raw text.
            logger.Info("New request income camExpireGetList :" + maskRequestToken(sendData));
            Models.balance.campaignExpObjList res = new Models.balance.campaignExpObjList();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            try
            {
                var data = JObject.Parse(sendData.ToString());
                // "users" is read as operatorUsr and "id" as camId; both are separate arguments to
                // getListExpireOfCam.
                string operatorUsr = Convert.ToString(data["users"]);
                string camId = Convert.ToString(data["id"]);
                string campaignId = Convert.ToString(data["campaignId"]);
                string fromDate = Convert.ToString(data["fromDate"]);
                string toDate = Convert.ToString(data["toDate"]);
                string order = Convert.ToString(data["order"]);
                string rowsOnPage = Convert.ToString(data["rowsOnPage"]);
                string seqPage = Convert.ToString(data["seqPage"]);
                string token = Convert.ToString(data["token"]);
                string channel = Convert.ToString(data["channel"]);
                string language = Convert.ToString(data["language"]);
                // Paging and filter defaults: "-1" for an absent id, campaign or date bound, "asc"
                // order, page "1", and "1000000000000" as rowsOnPage.
                if (string.IsNullOrEmpty(camId))
                    camId = "-1";
                if (string.IsNullOrEmpty(campaignId))
                    campaignId = "-1";
                if (string.IsNullOrEmpty(fromDate))
                    fromDate = "-1";
                if (string.IsNullOrEmpty(toDate))
                    toDate = "-1";
                if (string.IsNullOrEmpty(order))
                    order = "asc";
                if (string.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "1000000000000";
                if (string.IsNullOrEmpty(seqPage))
                    seqPage = "1";
                string _keyConfig = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "key");
                if (string.IsNullOrEmpty(operatorUsr))
                    operatorUsr = "-1";
                if (string.IsNullOrEmpty(language))
                    language = "-1";
                string ipRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string portRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string passRedis = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                CommonObj.common.redisConnection redis;
                // A missing cache entry leads to a new connection; the two-minute sliding
                // expiration means an idle gap also leads here.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2),
                        Size = 1024,
                    };
                    redis = new CommonObj.common.redisConnection(ipRedis, portRedis, passRedis);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // One reconnect is tried on a down connection; failure gives "-2" "System Update"
                // without the list query.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        res.responseCode = "-2";
                        res.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + res.ToString());
                        return Ok(res);
                    }
                    else
                    {
                        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                        {
                            AbsoluteExpiration = DateTime.Now.AddMonths(12),
                            Priority = CacheItemPriority.High,
                            SlidingExpiration = TimeSpan.FromMinutes(2),
                            Size = 1024,
                        };
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                CommonObj.model.tokenObj tokenObj = null;
                // The list is fetched only after the token passes; otherwise "35" is returned with
                // a message from Redis for that channel and language.
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }
                // These receive the data layer's paging figures, which replace the request's
                // rowsOnPage and seqPage in the reply.
                string rowsOnPage1, seqPage1, totalPage;
                var ls = ApiProcessToken.Models.banlance.getListCommon.getListExpireOfCam(camId, operatorUsr, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language, out rowsOnPage1, out seqPage1, out totalPage);
                logger.Info("Call database balGetList success:");
                // "0" and "Success" are set whenever the query returns, even with an empty list.
                res.responseCode = "0";
                res.responseMessage = "Success";
                res.rowsOnPage = rowsOnPage1;
                res.seqPage = seqPage1;
                res.totalPage = totalPage;
                res.list = ls;
            }
            catch (Exception e)
            {
                // Any exception leaves list unset and reports "-2" "System upgrade".
                logger.Info("exception: " + e.ToString());
                res.responseCode = "-2";
                res.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + res.ToString());
            return Ok(res);
        }
    }
}
