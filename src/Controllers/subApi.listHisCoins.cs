/*
 * Returns a user's coin purchase history for a service, type and date range. The body is logged
 * masked and parsed field by field with defaults. It is then checked against Redis and the
 * caller's token and passed to subGetListHisCoins, whose first table is copied into coinsHis
 * entries. Status codes follow the other list actions in this class: 0 rows found, 1 none, -2
 * Redis unreachable, 35 token rejected, -1 exception.
 */
using System;
using log4net;
using ResfullApi.Models;
using CommonObj;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
        
        [HttpPost]
        public IActionResult listHisCoins([FromBody] Object sendData)
        {
            coinsHisList subRes = new coinsHisList();
            subRes.status = "-1";
            subRes.message = "Err unknow";
            logger.Info("New request income listHisCoins :" + common.CommonFunction.maskSecrets(sendData.ToString()));
            try
            {
                JObject inputs = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(inputs["users"]);
                string serviceId = Convert.ToString(inputs["serviceId"]);
                string type = Convert.ToString(inputs["type"]);
                string fromDate = Convert.ToString(inputs["fromDate"]);
                string toDate = Convert.ToString(inputs["toDate"]);
                // Missing users, serviceId and type become "-1", so the database call always
                // receives a value.
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                if (string.IsNullOrEmpty(serviceId))
                    serviceId = "-1";
                if (string.IsNullOrEmpty(type))
                    type = "-1";
                // Both dates default to 01/01/1990, so a request with neither date sends that same
                // string as both the lower and the upper bound.
                if (string.IsNullOrEmpty(fromDate))
                    fromDate = "01/01/1990";
                if(string.IsNullOrEmpty(toDate))
                    toDate = "01/01/1990";
                string language = Convert.ToString(inputs["language"]);
                if (string.IsNullOrEmpty(language))
                    language = "0";
                string token = Convert.ToString(inputs["token"]);
                string channel = Convert.ToString(inputs["channel"]);


                string REDISIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string REDISPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string REDISPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                // The connection's remote address is given to checkToken together with the token
                // and channel from the body.
                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(REDISIp, REDISPort, REDISPass);
                // -2 is returned when Redis cannot be reached, and 35 is returned below when the
                // token check fails.
                if (!redis.connet())
                {
                    logger.Info("Connect to redis false");
                    subRes.status = "-2";
                    subRes.message = "System Update";
                    return Ok(subRes);
                }
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    logger.Info("Authen token false");
                    subRes.status = "35";
                    subRes.message = "Check Authen false";
                    return Ok(subRes);
                }
                // The dates reach the database as the strings received or defaulted; nothing here
                // parses or validates them.
                DataSet dsData = subDataAccess.subGetListHisCoins(users, serviceId, type, fromDate, toDate);
                logger.Info("Call database subGetListHisCoins success:");
                if (dsData != null && dsData.Tables[0].Rows.Count>0)
                {
                    subRes.status = "0";
                    subRes.message = "Success";
                    // The array length equals the row count; each row's USERS, BUY_DATE, MONEY,
                    // COINS and TYPE columns are copied as strings in row order.
                    subRes.listHisCoin = new coinsHis[dsData.Tables[0].Rows.Count];
                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                    {
                        coinsHis temp = new coinsHis();
                        temp.users = dsData.Tables[0].Rows[i]["USERS"].ToString();
                        temp.buyDate = dsData.Tables[0].Rows[i]["BUY_DATE"].ToString();
                        temp.money = dsData.Tables[0].Rows[i]["MONEY"].ToString();
                        temp.coins = dsData.Tables[0].Rows[i]["COINS"].ToString();
                        temp.type = dsData.Tables[0].Rows[i]["TYPE"].ToString();
                        subRes.listHisCoin[i] = temp;
                    }
                }
                else
                {
                    subRes.status = "1";
                    subRes.message = "No data";
                }

            }
            catch (Exception ex)
            {
                // An exception leaves status at -1, or at 0 when it is thrown while rows are being
                // copied, because status is set before the loop.
                logger.Info("Err:"+ex.ToString());
            }
            logger.Info("Responase to web: " + subRes.ToString());
            return Ok(subRes);
        }
    }
}
