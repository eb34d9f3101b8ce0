/*
 * Lists the coin change options available to a user for a service and type. The body is logged
 * through maskSecrets and parsed into users, serviceId, type, language, token and channel. It then
 * passes the Redis connection and token check, as in changeCoins. subGetListChangeCoins supplies
 * the rows, and each row becomes a subCoins entry holding id, codeCoins and name. Status 0 means
 * rows were found, 1 none, -2 a Redis failure, 35 a rejected token, and -1 an exception.
 */
using log4net;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using ResfullApi.Models;
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using CommonObj;
using CommonObj.common;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {

        [HttpPost]
        public IActionResult listChangeCoins([FromBody] dynamic sendData)
        {

            subCoinsList o = new subCoinsList();
            o.status = "-1";
            o.message = "Err unknow";


            // The log label is the same text changeCoins writes, so log lines from both actions
            // begin alike; maskSecrets is applied to the raw body before it is logged.
            logger.Info("New request income changeCoins :" + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {

                JObject b = JObject.Parse(sendData.ToString());

                String users = Convert.ToString(b["users"]);
                String serviceId = Convert.ToString(b["serviceId"]);
                String type = Convert.ToString(b["type"]);



                // Missing users, serviceId and type default to "-1", and language defaults to "0",
                // before the token check runs.
                if (string.IsNullOrEmpty(users)) users = "-1";
                if (string.IsNullOrEmpty(serviceId)) serviceId = "-1";
                if (string.IsNullOrEmpty(type)) type = "-1";

                String language = Convert.ToString(b["language"]);
                if (string.IsNullOrEmpty(language)) language = "0";

                String token = Convert.ToString(b["token"]);
                String channel = Convert.ToString(b["channel"]);

                String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
                // Redis must connect before checkToken runs, because the check is given this
                // connection; otherwise the caller gets -2 "System Update".
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    o.status = "-2";
                    o.message = "System Update";
                    return Ok(o);
                }

                if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    o.status = "35";
                    o.message = "Check Authen false";
                    return Ok(o);
                }


                // The braces after this call form a plain scope with no condition, so the code
                // inside runs every time the call returns.
                DataSet ds = subDataAccess.subGetListChangeCoins(users, serviceId, type);
                {

                    logger.Info("Call database subGetListChangeCoins success:");


                    // The array is sized to the first table's row count and filled in row order; a
                    // null or empty result gives status 1 with listChangeCoin unset.
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {

                        o.status = "0";
                        o.message = "Success";
                        o.listChangeCoin = new subCoins[ds.Tables[0].Rows.Count];


                        for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
                        {

                            subCoins o3 = new subCoins();

                            // Values are read by column name and converted with ToString, so a
                            // DBNull column yields an empty string.
                            o3.id = ds.Tables[0].Rows[i]["id"].ToString();
                            o3.codeCoins = ds.Tables[0].Rows[i]["codeCoins"].ToString();
                            o3.name = ds.Tables[0].Rows[i]["name"].ToString();


                            o.listChangeCoin[i] = o3;


                        }

                    }
                    else
                    {
                        o.status = "1";
                        o.message = "No data";
                    }
                }

            }
            catch (Exception er)
            {
                // Exceptions are only logged; an exception during the copy loop returns status 0
                // with a partly filled array, and an earlier one returns status -1.
                logger.Info("Err:" + er.ToString());

            }



            logger.Info("Responase to web: " + o.ToString());
            return Ok(o);
        }

    }
}
