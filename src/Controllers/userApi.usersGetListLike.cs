/*
 * Returns one page of profiles tied to a user's likes, each with its own interest list. The
 * request supplies users, serviceId, type and paging fields; the cached Redis connection validates
 * the token, and USERS_GET_LIKE_PROFILE supplies the profile rows. For every profile row, a second
 * query, USERS_GET_INTERESTS_BY_USER, fills that profile's listInterests, so a page of n profiles
 * costs n + 1 database calls. Paging metadata is taken from the first row, and results go out as
 * HTTP 200 with status "0", "1", "35" or "-2".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text.Json;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.CSharp.RuntimeBinder;
using ResfullApi.Models;
using CommonObj.common;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersGetListLike([FromBody] Object sendData)
        {
            // Created outside the try so that the catch and the final return send the same object.
            usersObjProfileList data = new usersObjProfileList();
            try
            {
                JObject request = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(request["users"]);
                string serviceId = Convert.ToString(request["serviceId"]);
                string type = Convert.ToString(request["type"]);
                string rowsOnPage = Convert.ToString(request["rowsOnPage"]);
                string seqPage = Convert.ToString(request["seqPage"]);
                string language = Convert.ToString(request["language"]);
                // Omitted paging fields fall back to rowsOnPage 100000000 and seqPage 1; all
                // paging values stay strings and are passed to the query without parsing.
                if (string.IsNullOrEmpty(rowsOnPage))
                    rowsOnPage = "100000000";
                if (string.IsNullOrEmpty(seqPage))
                    seqPage = "1";
                // Here language defaults to "-1", not "0"; it is used only for the per-profile
                // interests query, not for the profile query.
                if (string.IsNullOrEmpty(language))
                    language = "-1";
                // The token is removed from a deep copy so it stays out of the log; removing it
                // from request itself would leave token empty below and fail authentication.
                JObject logData = (JObject)request.DeepClone();
                logData.Remove("token");
                logger.Info("New request income usersGetListLike :" + logData.ToString());
                string token = Convert.ToString(request["token"]);
                string channel = Convert.ToString(request["channel"]);
                string RedisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                redisConnection redis;
                // The cache entry "redis" is shared with usersGetInterests and
                // usersGetInterestsByUser.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    // These are the same options as the other cached actions: two idle minutes
                    // evict the entry, and twelve months cap its lifetime.
                    var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                    redis = new redisConnection(RedisIp, RedisPort, RedisPass);
                    // The result is not checked here; the isConnet test below retries once.
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);
                }
                if (!redis.isConnet())
                {
                    // One reconnect attempt; on failure the request ends with "-2" before
                    // authentication.
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        data.status = "-2";
                        data.message = "System Update";
                        logger.Info("confirmTicket response : " + data.ToString());
                        return Ok(data);
                    }
                    {
                        var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(System.DateTime.Now.AddMonths(12)).SetPriority(CacheItemPriority.High).SetSlidingExpiration(TimeSpan.FromMinutes(2)).SetSize(1024);
                        memoryCache.Set("redis", redis, cacheEntryOptions);
                    }
                }
                // A rejected token ends the request with status "35" before any database call.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    data.status = "35";
                    data.message = "Check Authen false";
                    return Ok(data);
                }

                // type, rowsOnPage and seqPage are forwarded as strings; language is not part of
                // this call.
                DataSet ds = usersDataAccess.USERS_GET_LIKE_PROFILE(users, serviceId, type, rowsOnPage, seqPage);
                logger.Info("Call database usersSeachProfile success:");
                // A null DataSet or an empty first table gives "1"; a DataSet without tables
                // throws and ends as "-2".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    data.status = "0";
                    data.message = "Success";
                    // Paging values come from row 0 only; for example, if the first row holds
                    // ROW_ON_PAGE 10, SEQ_PAGE 2 and TOTAL_PAGE 5, the response reports those
                    // three for the whole page.
                    data.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    data.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    data.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count, so listProfile[i] matches row i; DBNull
                    // columns become empty strings.
                    data.listProfile = new usersObjProfile[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        usersObjProfile item = new usersObjProfile();
                        item.id = ds.Tables[0].Rows[i]["id"].ToString();
                        item.users = ds.Tables[0].Rows[i]["users"].ToString();
                        item.serviceid = ds.Tables[0].Rows[i]["serviceid"].ToString();
                        item.fullName = ds.Tables[0].Rows[i]["fullName"].ToString();
                        item.sex = ds.Tables[0].Rows[i]["sex"].ToString();
                        item.address = ds.Tables[0].Rows[i]["address"].ToString();
                        item.provinceId = ds.Tables[0].Rows[i]["provinceId"].ToString();
                        item.cardNumber = ds.Tables[0].Rows[i]["cardNumber"].ToString();
                        item.email = ds.Tables[0].Rows[i]["email"].ToString();
                        item.company = ds.Tables[0].Rows[i]["company"].ToString();
                        item.description = ds.Tables[0].Rows[i]["description"].ToString();
                        item.picture = ds.Tables[0].Rows[i]["picture"].ToString();
                        item.sexNeed = ds.Tables[0].Rows[i]["sexNeed"].ToString();
                        item.birthday = ds.Tables[0].Rows[i]["birthday"].ToString();
                        item.height = ds.Tables[0].Rows[i]["height"].ToString();
                        item.weight = ds.Tables[0].Rows[i]["weight"].ToString();
                        item.work = ds.Tables[0].Rows[i]["work"].ToString();
                        item.isLike = ds.Tables[0].Rows[i]["isLike"].ToString();
                        item.usersId = ds.Tables[0].Rows[i]["USER_ID"].ToString();
                        item.totalPic = ds.Tables[0].Rows[i]["PIC_TOTAL"].ToString();
                        item.lookingFor = ds.Tables[0].Rows[i]["LOOKING_FOR"].ToString();
                        DataSet ds_interests = new DataSet();
                        // Interests are looked up by this row's users column, not the requester's
                        // users, together with the request's serviceId and language.
                        ds_interests = usersDataAccess.USERS_GET_INTERESTS_BY_USER(language, item.users, serviceId);
                        // When a profile has no interest rows, its listInterests is left unset
                        // rather than given an empty array.
                        if (ds_interests != null && ds_interests.Tables[0].Rows.Count > 0)
                        {
                            item.listInterests = new usersInterests[ds_interests.Tables[0].Rows.Count];
                            for (int j = 0; j < ds_interests.Tables[0].Rows.Count; j++)
                            {
                                usersInterests _item = new usersInterests();
                                _item.id = ds_interests.Tables[0].Rows[j]["id"].ToString();
                                _item.code = ds_interests.Tables[0].Rows[j]["code"].ToString();
                                _item.name = ds_interests.Tables[0].Rows[j]["name"].ToString();
                                _item.picture = ds_interests.Tables[0].Rows[j]["PICTURE"].ToString();
                                item.listInterests[j] = _item;

                            }
                        }
                        data.listProfile[i] = item;
                    }
                }
                else
                {
                    data.status = "1";
                    data.message = "No data";
                }

            }
            catch (System.Exception ex)
            {
                // The exception goes to log4net's Error overload with its stack; the client gets
                // "-2" with the message "System error", not the "System Update" text used for
                // Redis failures.
                logger.Error("usersGetListLike error", ex);
                data.status = "-2";
                data.message = "System error";
            }
            logger.Info("Responase to web: " + data.ToString());
            return Ok(data);
        }
    }
}
