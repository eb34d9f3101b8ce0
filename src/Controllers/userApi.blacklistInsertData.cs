/*
 * Bulk-inserts blacklist entries. The body is read twice: as a JObject for token, channel and
 * language, and as a blackImportDataList whose type, serviceId and users apply to every item in
 * its data list. After the shared Redis connection is ready and the token checks out, the items
 * are turned into five parallel column lists. These lists go to
 * usersDataAccess.InsertBulkBlackList together with the procedure name "BALANCE_PKG.BLACK_INSERT".
 * The reply is "0" whenever that call returns without throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {

        [HttpPost]
        public IActionResult blacklistInsertData([FromBody] dynamic sendData)
        {
            // This handler replies with CommonObj.model.Response (responseCode/responseMessage)
            // rather than the status/message object used by updateCoins and the chat handlers.
            CommonObj.model.Response commonRss = new CommonObj.model.Response();
            commonRss.responseCode = "-1";
            commonRss.responseMessage = "Err unknow";

            logger.Info("Request from UI blacklistInsertData: " + common.CommonFunction.maskSecrets(sendData.ToString())); //log request from ui

            // The parse and the deserialize below sit outside the try, so malformed JSON escapes
            // this action instead of becoming "-2".
            var objJsonReq = JObject.Parse(sendData.ToString());

            ApiProcess.Models.balance.blackImportDataList res = JsonConvert.DeserializeObject<ApiProcess.Models.balance.blackImportDataList>(sendData.ToString());

            // These three header values are copied into every entry below, so "-1" ends up in each
            // row when one is empty.
            if (string.IsNullOrEmpty(res.type))
                res.type = "-1";
            if (string.IsNullOrEmpty(res.serviceId))
                res.serviceId = "-1";
            if (string.IsNullOrEmpty(res.users))
                res.users = "-1";

            try
            {
                string token = Convert.ToString(objJsonReq["token"]);
                string channel = Convert.ToString(objJsonReq["channel"]);
                string language = Convert.ToString(objJsonReq["language"]);



                if (string.IsNullOrEmpty(language))
                    language = "-1";

                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");



                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // Unlike the other handlers, this one branches on TryGetValue's bool result
                // instead of a null check.
                if (!memoryCache.TryGetValue("redis", out redis))
                {



                    // Set cache options.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        // Keep in cache for this time, reset time if accessed.
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))

                     .SetPriority(CacheItemPriority.High)

                    // Set the actual size of the cache entry.
                     .SetSize(1024)
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12));

                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The connect result is ignored; the isConnet() test below decides whether the
                    // request can continue.
                    redis.connet();


                    memoryCache.Set("redis", redis, cacheEntryOptions);





                }

                // A connection that is not connected gets one reconnect; failing that, the request
                // stops with "-2".
                if (redis.isConnet() == false)
                {
                    if (redis.connet() == false)
                    {
                        logger.Info("Connect to redis false");
                        commonRss.responseCode = "-2";
                        commonRss.responseMessage = "System Update";

                        logger.Info("confirmTicket response : " + commonRss.ToString());//log response
                        return Ok(commonRss);
                    }

                    // Set cache options.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        // Keep in cache for this time, reset time if accessed.
                     .SetSlidingExpiration(TimeSpan.FromMinutes(2))

                     .SetPriority(CacheItemPriority.High)

                    // Set the actual size of the cache entry.
                     .SetSize(1024)
                    .SetAbsoluteExpiration(DateTime.Now.AddMonths(12));

                    // The reconnected object is stored again, which resets its two-minute sliding
                    // timer.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }


                CommonObj.model.tokenObj tokenObj = null;
                // Authentication must pass before anything is written; on failure the message
                // comes from Redis for code "35".
                if (CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj) == false)
                {
                    logger.Info("Authen token false");
                    commonRss.responseCode = "35";
                    commonRss.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, commonRss.responseCode, language);

                    logger.Info("confirmTicket response : " + commonRss.ToString());//log response
                    return Ok(commonRss);
                }




                // rowData is column-major: each inner list is one column, and index i across all
                // five lists is one blacklist entry.
                List<List<string>> rowData = new List<List<string>>();
                List<string> data = new List<string>();

                List<string> type = new List<string>();
                List<string> serviceId = new List<string>();
                List<string> users = new List<string>();
                List<string> action = new List<string>();

                // For each item the header values are repeated so all five lists have equal
                // length. For example, three items with type "2" give a type column of
                // ["2","2","2"]. A null data list throws here and is answered with "-2".
                foreach (var j in res.data)
                {
                    type.Add(res.type);
                    serviceId.Add(res.serviceId);
                    users.Add(res.users);
                    data.Add(j.msisdn);
                    action.Add(j.action);


                }

                // InsertBulkBlackList gets these columns by position, in the order msisdn, type,
                // serviceId, action, users; reordering the Add calls changes what each position
                // holds.
                rowData.Add(data);
                rowData.Add(type);
                rowData.Add(serviceId);
                rowData.Add(action);
                rowData.Add(users);


                // The return value is not inspected, so success depends only on the call not
                // throwing.
                ResfullApi.Models.usersDataAccess.InsertBulkBlackList("BALANCE_PKG.BLACK_INSERT", rowData);

                logger.Info("Call database export_created success:");
                commonRss.responseCode = "0";
                commonRss.responseMessage = "Success";


            }
            catch (Exception e)
            {
                // Any failure after parsing, including Redis, token lookup or the bulk insert, is
                // reported as "-2" "System upgrade".
                logger.Info("getResultOfTerm exception: " + e.ToString());
                commonRss.responseCode = "-2";
                commonRss.responseMessage = "System upgrade";
            }

            // Unlike the other handlers, this path does not log the final response before
            // returning.
            return Ok(commonRss);
        }
    }
}
