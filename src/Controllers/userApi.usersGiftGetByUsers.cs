/*
 * Returns one page of gift sends for a user. It reads the user, service, type and paging fields
 * from the JSON body and fills defaults for the optional ones. It then makes sure the shared Redis
 * connection is cached and connected, validates the token, and calls USERS_GIFT_GET_BUY_USERS. The
 * paging totals come from the first result row, and every row becomes a usersGiftSend entry.
 * Outcomes are reported in status as "0", "1", "35", or "-2" for Redis failure or any exception.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using CommonObj;
using ResfullApi.Models;
using log4net;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        /// <summary>
        /// HttpPost restricts this action to POST requests.
        /// </summary>
        [HttpPost]
        public IActionResult usersGiftGetByUsers([FromBody] object sendData)
        {
            usersGiftSendList returnJSON = new usersGiftSendList();
            try
            {
                dynamic myRequest = JObject.Parse(sendData.ToString());
                // The "users" field is passed to the database as usersSendId with no default, so
                // an absent value reaches it as an empty or null string.
                string usersSendId = Convert.ToString(myRequest["users"]);
                string serviceId = Convert.ToString(myRequest["serviceId"]);
                string type = Convert.ToString(myRequest["type"]);
                string rowsOnPage = Convert.ToString(myRequest["rowsOnPage"]);
                string seqPage = Convert.ToString(myRequest["seqPage"]);
                string language = Convert.ToString(myRequest["language"]);
                string token = Convert.ToString(myRequest["token"]);
                string channel = Convert.ToString(myRequest["channel"]);

                // With no rowsOnPage the page size is 100000000, so page "1" holds practically
                // every row. type defaults to "1" and language to "0". All values stay strings and
                // are handed to the database unparsed.
                if (String.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "100000000";
                if (String.IsNullOrEmpty(seqPage)) seqPage = "1";
                if (String.IsNullOrEmpty(type)) type = "1";
                if (String.IsNullOrEmpty(language)) language = "0";
                // The body is logged through maskSecrets rather than as received.
                logger.Info("New request income usersGiftGetByUsers :" + common.CommonFunction.maskSecrets(sendData.ToString()));
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                common.redisConnection redis;
                // This branch follows the return value of TryGetValue instead of testing redis for
                // null: a miss builds, connects and caches a new connection.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12) /*Fixed time to expire*/,
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2) /*if item not request -> remove after 2p*/,
                        Size = 1024,
                    };
                    redis = new common.redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // If the first connect above failed, or the cached connection has dropped, one
                // more connect is tried; failure ends the request with "-2".
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        returnJSON.status = "-2";
                        returnJSON.message = "System Update";
                        logger.Info("confirmTicket response : " + returnJSON.ToString());
                        return Ok(returnJSON);
                    }
                    var cacheEntryOptions = new MemoryCacheEntryOptions
                    {
                        AbsoluteExpiration = DateTime.Now.AddMonths(12) /*Fixed time to expire*/,
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes(2), /*if item not request -> remove after 2p*/
                        Size = 1024,
                    };
                    // Reached only after a successful reconnect; storing the object again renews
                    // the entry's expiry.
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                // Token validation needs the connected redis object, so it comes after the
                // reconnect logic; a rejected token answers "35".
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    returnJSON.status = "35";
                    returnJSON.message = "Check Authen false";
                    return Ok(returnJSON);
                }
                else
                {
                    // Receives the user, service, page size, page number and type; language is not
                    // among the arguments.
                    var response = usersDataAccess.USERS_GIFT_GET_BUY_USERS(usersSendId, serviceId, rowsOnPage, seqPage, type);
                    logger.Info("Call database USERS_GIFT_GET_BUY_USERS success:");
                    // Only the first table is read; a null DataSet or zero rows gives "1", and no
                    // paging fields are set.
                    if (response != null && response.Tables[0].Rows.Count > 0)
                    {
                        returnJSON.status = "0";
                        returnJSON.message = "Success";
                        // Paging values are read from row 0 alone. For example, a request with
                        // rowsOnPage "10" and seqPage "2" gets back the ROW_ON_PAGE, SEQ_PAGE and
                        // TOTAL_PAGE held by the first returned row, not the values it sent.
                        returnJSON.rowsOnPage = response.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                        returnJSON.seqPage = response.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                        returnJSON.totalPage = response.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                        
                        // One entry per row, in result order; a column name missing from the table
                        // makes the DataRow indexer throw ArgumentException, which lands in the
                        // catch.
                        returnJSON.listGiftSend = new usersGiftSend[response.Tables[0].Rows.Count];
                        for (int i = 0; i < response.Tables[0].Rows.Count; i++)
                        {
                            usersGiftSend send = new usersGiftSend();
                            send.seq = response.Tables[0].Rows[i]["SEQ"].ToString();
                            send.giftSendId = response.Tables[0].Rows[i]["giftSendId"].ToString();
                            send.usersSendId = response.Tables[0].Rows[i]["usersSendId"].ToString();
                            send.usersSendName = response.Tables[0].Rows[i]["usersSendName"].ToString();
                            send.usersRecevedId = response.Tables[0].Rows[i]["usersRecevedId"].ToString();
                            send.usersRecevedName = response.Tables[0].Rows[i]["usersRecevedName"].ToString();
                            send.dateSend = response.Tables[0].Rows[i]["dateSend"].ToString();
                            send.giftId = response.Tables[0].Rows[i]["giftId"].ToString();
                            send.code = response.Tables[0].Rows[i]["code"].ToString();
                            send.name = response.Tables[0].Rows[i]["name"].ToString();
                            send.chargMoney = response.Tables[0].Rows[i]["chargMoney"].ToString();
                            send.chargeCode = response.Tables[0].Rows[i]["chargeCode"].ToString();
                            send.coin = response.Tables[0].Rows[i]["coin"].ToString();
                            // This is the row's own STATUS column and is separate from
                            // returnJSON.status.
                            send.status = response.Tables[0].Rows[i]["status"].ToString();

                            returnJSON.listGiftSend[i] = send;
                        }
                    }
                    else
                    {
                        returnJSON.status = "1";
                        returnJSON.message = "No data";
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the log4net overload that takes the exception as a separate argument, so
                // its details are written along with the message.
                logger.Error("usersGiftGetByUsers error", ex);
                returnJSON.status = "-2";
                returnJSON.message = "System Update";
            }
            // Logged for the success, no-data and exception outcomes; the Redis and token early
            // returns bypass it.
            logger.Info("Responase to web: " + returnJSON.ToString());
            return Ok(returnJSON);
        }
    }
}
