/*
 * Lists sub-services for the "type" value in the JSON body. It opens a new Redis connection for
 * this request, validates the token with it, and maps each row of SUB_API_GET_SUBSEVICE to an
 * object with id, code, name, country code and short code. Unlike the cached-connection actions,
 * nothing is stored in the memory cache, so every call connects afresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Types;
using ResfullApi.Models;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
        [HttpPost]
        public IActionResult usersGetListService([FromBody] Object sendData)
        {
            // The response starts as "-1" / "Err unknow", and the catch block does not change it,
            // so those values reach the client when an early exception occurs.
            var r = new subServiceList();
            r.status = "-1";
            r.message = "Err unknow";
            try
            {
               
                
                dynamic data = JObject.Parse(sendData.ToString());
                // The variable user holds the request's "type" field and is the only value passed
                // to the query.
                String user = Convert.ToString(data.type);
                string language = Convert.ToString(data.language);
                if (string.IsNullOrEmpty(language)) language = "0";
                // The body is parsed a second time so the token can be removed from this copy for
                // logging while data still holds it.
                JObject logData = JObject.Parse(sendData.ToString());
                logData.Remove("token");
                logger.Info("New request income subGetListsubServiceCode :" + logData.ToString());
                string token = Convert.ToString(data.token);
                string channel = Convert.ToString(data.channel);
                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPassword = Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                // Created per request and never cached; if connect fails, the call ends with "-2"
                // before any token check.
                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPassword);
                if (redis.connet() != true)
                {
                    logger.Info("Connect to redis false");
                    r.status = "-2";
                    r.message = "System Update";
                    return Ok(r);
                }
                else
                {

                    // A false token check ends the request with status "35".
                    bool blackip = CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger);
                    if (blackip != true)
                    {
                        logger.Info("Authen token false");
                        r.status = "35";
                        r.message = "Check Authen false";
                        return Ok(r);
                    }
                }


                DataSet ds = subDataAccess.SUB_API_GET_SUBSEVICE(user);
                logger.Info("Call database SUB_API_GET_SUBSEVICE success:");
                // A null DataSet or an empty first table gives "1"; DBNull columns map to empty
                // strings.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    r.status = "0";
                    r.message = "Success";
                    r.listSubService = new subServiceObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        var objsubservice = new subServiceObj();
                        objsubservice.id = ds.Tables[0].Rows[i]["id"].ToString();
                        objsubservice.code = ds.Tables[0].Rows[i]["code"].ToString();
                        objsubservice.name = ds.Tables[0].Rows[i]["name"].ToString();
                        objsubservice.country = ds.Tables[0].Rows[i]["COUNTRY_CODE"].ToString();
                        objsubservice.shortCode = ds.Tables[0].Rows[i]["SHORT_CODE"].ToString();
                        r.listSubService[i] = objsubservice;
                    }


                }
                else
                {
                    r.status = "1";
                    r.message = "No data";
                }





            }
            catch (Exception ex)
            {
                // Logged at Info level; r keeps the status already set, which is "-1" unless the
                // failure happened while mapping rows after "0" was assigned.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + r.ToString());
            return Ok(r);
        }




    }
}
