/*
 * Searches user profiles with filters and paging, then adds each profile's interests and
 * purchased-gift totals from two more queries. Request fields are read with defaults filled in,
 * and a copy without the token is logged. The caller is authenticated through the Redis connection
 * shared in the memory cache under "redis". USERS_SEARCHE_PROFILE returns one page of profiles,
 * and its first row also carries the page size, page number and total page count. Every reply is
 * HTTP 200: status 0 with listProfile, 1 when nothing matches, 35 for a bad token, and -2 for
 * either a Redis outage or any exception.
 */
using CommonObj;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase//Controller
    {



        [HttpPost]
        public IActionResult usersSeachProfile([FromBody] Object sendData)
        {
            // No default status is set here. Every path below, including the catch block, sets
            // status and message before returning.
            usersObjProfileList response = new usersObjProfileList();

            try
            {      //lay request chi tiet

                JObject request = JObject.Parse(sendData.ToString());
                // toKen holds the body's users field, not the token. It is the first argument
                // passed to USERS_SEARCHE_PROFILE.
                String toKen = Convert.ToString(request["users"]);
                String serviceId = Convert.ToString(request["serviceId"]);
                // The province filter is read from the key spelled "proviceId".
                String provinceId = Convert.ToString(request["proviceId"]);
                String fromAge = Convert.ToString(request["fromAge"]);
                String toAge = Convert.ToString(request["toAge"]);
                String rowsOnPage = Convert.ToString(request["rowsOnPage"]);
                String seqPage = Convert.ToString(request["seqPage"]);
                String isLike = Convert.ToString(request["isLike"]);
                String type = Convert.ToString(request["type"]);
                String language = Convert.ToString(request["language"]);
                String seek = Convert.ToString(request["seek"]);
                // Filters left out of the body become -1. For example, an empty body gives isLike,
                // seek, provinceId, fromAge and toAge of -1, rowsOnPage 100000000, seqPage 1, type
                // 0 and language 0.
                if (string.IsNullOrEmpty(isLike)) isLike = "-1";
                if (string.IsNullOrEmpty(seek)) seek = "-1";
                if (string.IsNullOrEmpty(provinceId)) provinceId = "-1";
                if (string.IsNullOrEmpty(fromAge)) fromAge = "-1";
                if (string.IsNullOrEmpty(toAge)) toAge = "-1";
                // With the default of 100000000 rows per page, page 1 can hold up to 100000000
                // profiles.
                if (string.IsNullOrEmpty(rowsOnPage)) rowsOnPage = "100000000";
                if (string.IsNullOrEmpty(seqPage)) seqPage = "1";
                // Both an empty type and an explicit "-1" become "0".
                if (string.IsNullOrEmpty(type) || type == "-1") type = "0";
                // In this method, language is used only by the interests lookup made for each
                // profile.
                if (string.IsNullOrEmpty(language)) language = "0";

                //lay request chi tiet
                JObject logRequest = (JObject)request.DeepClone();
                // The token is removed only from the clone, so request still supplies it a few
                // lines below.
                logRequest.Remove("token");
                logger.Info("New request income usersSeachProfile :" + logRequest.ToString());


                String token = Convert.ToString(request["token"]);
                String channel = Convert.ToString(request["channel"]);
                // cmd, env and pass hold the RedisIp, RedisPort and RedisPass settings from the
                // webConfig section.
                String cmd = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                String env = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                String pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                String ip = Request.HttpContext.Connection.RemoteIpAddress.ToString();
                common.redisConnection redis;

                // The result of TryGetValue decides this branch, so a new connection is built only
                // when the "redis" key is absent or expired.
                if (!memoryCache.TryGetValue("redis", out redis))
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                   .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                   .SetPriority(CacheItemPriority.High)
                   .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                   .SetSize(1024);
                    //Init data redis
                    redis = new common.redisConnection(cmd, env, pass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheEntryOptions);

                }

                // A dropped connection gets one reconnect. Failure answers -2 "System Update";
                // success stores the connection again with fresh expiration.
                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.status = "-2";
                        response.message = "System Update";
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

                // The token, client IP and channel must pass this check before any profile query
                // runs. Otherwise the reply is status 35.
                if (!common.CommonFunction.checkToken(ip, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    response.status = "35";
                    response.message = "Check Authen false";
                    return Ok(response);
                }
                
                // The arguments go in this order: users value, serviceId, province, age range,
                // page size, page number, isLike, type, seek.
                DataSet ds = usersDataAccess.USERS_SEARCHE_PROFILE(toKen, serviceId, provinceId, fromAge, toAge, rowsOnPage, seqPage, isLike, type, seek);
                logger.Info("Call database usersSeachProfile success:");
                // A non-empty first table gives status 0. The paging fields are read from row 0
                // only.
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    response.status = "0";
                    response.message = "Success";
                    response.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    response.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    response.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // The array is sized to the row count, so listProfile[i] is built from row i.
                    response.listProfile = new usersObjProfile[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        usersObjProfile itemsop = new usersObjProfile();
                        itemsop.id = ds.Tables[0].Rows[i]["id"].ToString();
                        itemsop.users = ds.Tables[0].Rows[i]["users"].ToString();
                        itemsop.serviceid = ds.Tables[0].Rows[i]["serviceid"].ToString();
                        itemsop.fullName = ds.Tables[0].Rows[i]["fullName"].ToString();
                        itemsop.sex = ds.Tables[0].Rows[i]["sex"].ToString();
                        itemsop.address = ds.Tables[0].Rows[i]["address"].ToString();
                        itemsop.provinceId = ds.Tables[0].Rows[i]["provinceId"].ToString();
                        itemsop.cardNumber = ds.Tables[0].Rows[i]["cardNumber"].ToString();
                        itemsop.email = ds.Tables[0].Rows[i]["email"].ToString();
                        itemsop.company = ds.Tables[0].Rows[i]["company"].ToString();
                        itemsop.description = ds.Tables[0].Rows[i]["description"].ToString();
                        itemsop.picture = ds.Tables[0].Rows[i]["picture"].ToString();
                        itemsop.sexNeed = ds.Tables[0].Rows[i]["sexNeed"].ToString();
                        itemsop.birthday = ds.Tables[0].Rows[i]["birthday"].ToString();
                        itemsop.height = ds.Tables[0].Rows[i]["height"].ToString();
                        itemsop.weight = ds.Tables[0].Rows[i]["weight"].ToString();
                        itemsop.work = ds.Tables[0].Rows[i]["work"].ToString();
                        itemsop.isLike = ds.Tables[0].Rows[i]["isLike"].ToString();
                        // usersId comes from the USER_ID column, while users keeps the users
                        // column, which is the key for both follow-up lookups.
                        itemsop.usersId = ds.Tables[0].Rows[i]["USER_ID"].ToString();
                        itemsop.totalPic= ds.Tables[0].Rows[i]["PIC_TOTAL"].ToString();
                        itemsop.totalLike = ds.Tables[0].Rows[i]["TOTALLIKE"].ToString();
                        itemsop.totalView = ds.Tables[0].Rows[i]["TOTALVIEW"].ToString();
                        itemsop.lookingFor = ds.Tables[0].Rows[i]["LOOKING_FOR"].ToString();
                        //get string list interests
                        DataSet dsG = new DataSet();
                        // One interests query runs per profile, keyed by users and serviceid, in
                        // the requested language. A page of 20 profiles therefore costs 20
                        // interest calls plus 20 gift calls, 41 queries in all.
                        dsG = usersDataAccess.USERS_GET_INTERESTS_BY_USER(language, itemsop.users, itemsop.serviceid);
                        
                        if (dsG != null & dsG.Tables[0].Rows.Count > 0)
                        {
                            // listInterests stays unset for a profile that has no interest rows.
                            itemsop.listInterests = new usersInterests[dsG.Tables[0].Rows.Count];
                            for (int j = 0; j < dsG.Tables[0].Rows.Count; j++)
                            {
                                usersInterests itemsop2 = new usersInterests();
                                itemsop2.id = dsG.Tables[0].Rows[j]["id"].ToString();
                                itemsop2.code = dsG.Tables[0].Rows[j]["code"].ToString();
                                itemsop2.name = dsG.Tables[0].Rows[j]["name"].ToString();
                                
                              itemsop2.picture = dsG.Tables[0].Rows[j]["PICTURE"].ToString();
                                itemsop.listInterests[j] = itemsop2;
                            }
                        }
                        //get string gifts
                        DataSet dsG2 = new DataSet();
                        // The gift-total query per profile uses the same users and serviceid key
                        // but no language.
                        dsG2 = usersDataAccess.USERS_GIFT_GET_BUY_TOTAL_USERS(itemsop.users, itemsop.serviceid);
                        if (dsG2 != null & dsG2.Tables[0].Rows.Count > 0)
                        {
                            // listGift stays unset when no gift rows come back.
                            itemsop.listGift = new usersGift[dsG2.Tables[0].Rows.Count];
                            for (int j = 0; j < dsG2.Tables[0].Rows.Count; j++)
                            {
                                usersGift itemsop2 = new usersGift();
                                itemsop2.id = dsG2.Tables[0].Rows[j]["id"].ToString();
                                itemsop2.code = dsG2.Tables[0].Rows[j]["code"].ToString();
                                itemsop2.name = dsG2.Tables[0].Rows[j]["name"].ToString();
                                // The CHARGE_MONEY column is copied into the chargMoney property.
                                itemsop2.chargMoney = dsG2.Tables[0].Rows[j]["CHARGE_MONEY"].ToString();
                                itemsop2.chargeCode = dsG2.Tables[0].Rows[j]["CHARGE_CODE"].ToString();
                                itemsop2.coin = dsG2.Tables[0].Rows[j]["COIN"].ToString();
                                itemsop2.status = dsG2.Tables[0].Rows[j]["STATUS"].ToString();
                                itemsop.listGift[j] = itemsop2;
                            }
                        }
                        // Each profile is stored only after both lookups finish, so every entry
                        // placed in the array is complete.
                        response.listProfile[i] = itemsop;
                    }

                }
                else
                {
                    // Either a null dataset or an empty first table leads here.
                    response.status = "1";
                    response.message = "No data";
                }
            }
            catch (Exception ex400)
            {
                // An exception, including one from a per-profile lookup, replaces the outcome with
                // -2 "System Update", the same code as a Redis outage. listProfile may already be
                // partly filled when this happens.
                logger.Error("usersSeachProfile exception: " + ex400.ToString());
                response.status = "-2";
                response.message = "System Update";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }

    }
}
