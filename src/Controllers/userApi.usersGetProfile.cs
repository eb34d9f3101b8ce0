/*
 * Builds one profile as seen by a requesting user. The body's users, usersQuery and serviceId go
 * to USERS_GET_PROFILE, and the first returned row fills the response, including its like, picture
 * and view totals. Two follow-up queries keyed by that row's users value add the profile's
 * interests and its gift purchase totals. A fresh Redis connection is opened per request to
 * validate the token. Status is "0" on success, "35" on token rejection and "-2" when Redis is
 * unreachable; it is "-1" / "Err unknow" both when no row is found and on any exception.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersGetProfile([FromBody]dynamic sendData)
        {
            // Preset to "-1" / "Err unknow" so that an empty profile result or an exception leaves
            // these values in the response.
            ResfullApi.Models.usersObjProfile result = new ResfullApi.Models.usersObjProfile();
            result.status = "-1";
            result.message = "Err unknow";
            try
            {
                dynamic objData = JObject.Parse(sendData.ToString());
                // users becomes USER_ID and usersQuery becomes PARTNER_ID; in the query call
                // below, serviceId sits between them.
                string USER_ID = Convert.ToString(objData["users"]);
                string PARTNER_ID = Convert.ToString(objData["usersQuery"]);
                string serviceId = Convert.ToString(objData["serviceId"]);
                string language = Convert.ToString(objData["language"]);
                // Defaults to "0" and is used only for the interests lookup.
                if (string.IsNullOrEmpty(language)) language = "0";

                // The clone is cast to JObject because objData is dynamic; removing the token from
                // the copy keeps it out of the log while objData still supplies it below.
                JObject logData = (JObject)objData.DeepClone();
                logData.Remove("token");
                logger.Info("New request income usersGetProfile :" + logData);

                //Check token
                string token = Convert.ToString(objData["token"]);
                //Check channel
                string channel = Convert.ToString(objData["channel"]);

                string ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                // Not taken from the memory cache; each call opens its own connection, and a
                // failed connect returns "-2" before the token check.
                redisConnection redis = new redisConnection(ip, port, pass);
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    result.status = "-2";
                    result.message = "System Update";
                    return Ok(result);
                    
                }//End test connect to Redis    
               
                // A rejected token ends the request with status "35" before any database call.
                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    result.status = "35";
                    result.message = "Check Authen false";
                    return Ok(result);
                }
                
                System.Data.DataSet ds = new System.Data.DataSet();
                // The empty DataSet created on the line above is replaced by this result.
                ds = ResfullApi.Models.usersDataAccess.USERS_GET_PROFILE(USER_ID, serviceId, PARTNER_ID);
                logger.Info("Call database usersGetProfile success:");
                // Only row 0 is read, even if the query returns several rows; with no rows, status
                // stays "-1".
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    result.status = "0";
                    result.message = "Success";
                    result.id = ds.Tables[0].Rows[0]["id"].ToString();//ID bảng Users, 
                    result.usersId = ds.Tables[0].Rows[0]["user_id"].ToString();
                    // This users value from the row, not the request's users, keys the interest
                    // and gift lookups below.
                    result.users = ds.Tables[0].Rows[0]["users"].ToString();
                    result.serviceid = ds.Tables[0].Rows[0]["serviceid"].ToString();
                    result.fullName = ds.Tables[0].Rows[0]["fullName"].ToString();
                    result.sex = ds.Tables[0].Rows[0]["sex"].ToString();
                    result.address = ds.Tables[0].Rows[0]["address"].ToString();
                    result.provinceId = ds.Tables[0].Rows[0]["provinceId"].ToString();
                    result.cardNumber = ds.Tables[0].Rows[0]["cardNumber"].ToString();
                    result.email = ds.Tables[0].Rows[0]["email"].ToString();
                    result.company = ds.Tables[0].Rows[0]["company"].ToString();
                    result.description = ds.Tables[0].Rows[0]["description"].ToString();
                    result.picture = ds.Tables[0].Rows[0]["picture"].ToString();
                    result.sexNeed = ds.Tables[0].Rows[0]["sexNeed"].ToString();
                    result.birthday = ds.Tables[0].Rows[0]["birthday"].ToString();
                    result.height = ds.Tables[0].Rows[0]["height"].ToString();
                    result.weight = ds.Tables[0].Rows[0]["weight"].ToString();
                    result.work = ds.Tables[0].Rows[0]["work"].ToString();
                    result.isLike = ds.Tables[0].Rows[0]["isLike"].ToString();
                    result.totalLike = ds.Tables[0].Rows[0]["totalLike"].ToString();
                    // This action reads the totals from totalPicture and TOTALVIEW, which are
                    // different column names from the list action's PIC_TOTAL.
                    result.totalPic = ds.Tables[0].Rows[0]["totalPicture"].ToString();
                    result.totalView = ds.Tables[0].Rows[0]["TOTALVIEW"].ToString();
                    result.lookingFor = ds.Tables[0].Rows[0]["LOOKING_FOR"].ToString();

                    System.Data.DataSet ds1 = new System.Data.DataSet();
                    // Uses the request's language and serviceId; listInterests stays unset when
                    // the user has no interest rows.
                    ds1 = ResfullApi.Models.usersDataAccess.USERS_GET_INTERESTS_BY_USER(language, result.users, serviceId);
                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        result.listInterests = new ResfullApi.Models.usersInterests[ds1.Tables[0].Rows.Count];
                        for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                        {
                            ResfullApi.Models.usersInterests ds1Value = new ResfullApi.Models.usersInterests();
                            ds1Value.id = ds1.Tables[0].Rows[i]["id"].ToString();
                            ds1Value.code = ds1.Tables[0].Rows[i]["code"].ToString();
                            ds1Value.name = ds1.Tables[0].Rows[i]["name"].ToString();
                            ds1Value.picture = ds1.Tables[0].Rows[i]["PICTURE"].ToString();

                            result.listInterests[i] = ds1Value;
                        }
                    }


                    System.Data.DataSet ds2 = new System.Data.DataSet();
                    // Gift purchase totals for the same user and service; listGift stays unset
                    // when there are no rows.
                    ds2 = ResfullApi.Models.usersDataAccess.USERS_GIFT_GET_BUY_TOTAL_USERS(result.users, serviceId);
                    if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                    {
                        result.listGift = new ResfullApi.Models.usersGift[ds2.Tables[0].Rows.Count];
                        for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                        {
                            ResfullApi.Models.usersGift ds2Value = new ResfullApi.Models.usersGift();
                            ds2Value.id = ds2.Tables[0].Rows[i]["id"].ToString();
                            ds2Value.code = ds2.Tables[0].Rows[i]["code"].ToString();
                            ds2Value.name = ds2.Tables[0].Rows[i]["name"].ToString();
                            ds2Value.chargMoney = ds2.Tables[0].Rows[i]["CHARGE_MONEY"].ToString();
                            ds2Value.chargeCode = ds2.Tables[0].Rows[i]["CHARGE_CODE"].ToString();
                            ds2Value.coin = ds2.Tables[0].Rows[i]["COIN"].ToString();
                            // The gift's own STATUS column goes into ds2Value.status, which is
                            // separate from the response status.
                            ds2Value.status = ds2.Tables[0].Rows[i]["STATUS"].ToString();

                            result.listGift[i] = ds2Value;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a missing column, resets status and message to "-1" /
                // "Err unknow" and is logged with its stack at Error level.
                logger.Error("usersGetProfile error", ex);
                result.status = "-1";
                result.message = "Err unknow";
            }
            logger.Info("Responase to web: " + result.ToString());
            return Ok(result);
        }
    }
}
