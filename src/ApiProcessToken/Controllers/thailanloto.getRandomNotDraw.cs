/*
 * Lists terms returned by the database procedure THAILAN_GET_RANDOM_NOT_DRAW for a given type. It
 * first ensures a connected Redis client through the shared "redis" entry in memoryCache, then
 * validates the caller's token, answering "35" on failure. Each result row is copied column by
 * column into a termNotDraw, and the array is returned in the response.
 */
using ApiProcessToken.Models;
using System;
using CommonObj;
using CommonObj.common;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models.bet;
using System.Dynamic;
using Microsoft.Extensions.Caching.Memory;
using CommonObj.model;
using ResfullApi.Models;
using CommonObj.lotoModel;
using System.Data;

namespace ApiProcessToken.Controllers
{
    public partial class thailanloto : ControllerBase
    {
        [HttpPost]
        public IActionResult getRandomNotDraw([FromBody] object sendData)
        {
            listTermNotDraw res = new listTermNotDraw();
            res.responseCode = "-1";
            res.responseMessage = "Err unknow";
            logger.Info("Request from UI getCurentTerm: " + common.CommonFunction.maskSecrets(sendData.ToString()));
            string requestId = string.Empty;
            string token = string.Empty;
            string type = string.Empty;
            string channel = string.Empty;
            string username = string.Empty;
            string msisdn = string.Empty;
            string typeCert = string.Empty;
            string logBet = string.Empty;
            try
            {
                dynamic jsonInput = JObject.Parse(sendData.ToString());
                requestId = Convert.ToString(jsonInput["requestId"]);
                token = Convert.ToString(jsonInput["token"]);
                channel = Convert.ToString(jsonInput["channel"]);
                msisdn = Convert.ToString(jsonInput["msisdn"]);
                string language = Convert.ToString(jsonInput["language"]);
                type = Convert.ToString(jsonInput["type"]);
                // Without a type, "-1" is sent to the procedure.
                if(string.IsNullOrEmpty(type))
                    type="-1";

                string redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");


                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                redisConnection redis;
                // A cache miss leaves redis null, which triggers creating and caching a new client
                // below.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    var cacheOptions = new MemoryCacheEntryOptions()
                            .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                            .SetPriority(CacheItemPriority.High)
                            .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                            .SetSize(1024);
                    redis = new redisConnection(redisIp, redisPort, redisPass);
                    redis.connet();
                    memoryCache.Set("redis", redis, cacheOptions);
                }
                // One reconnect attempt; failure ends with "-2"/"System Update", success re-stores
                // the client.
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
                        var cacheOptions = new MemoryCacheEntryOptions()
                        .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                        .SetPriority(CacheItemPriority.High)
                        .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                        .SetSize(1024);
                        memoryCache.Set("redis", redis, cacheOptions);
                    }
                }
                tokenObj tokenObj = null;
                // Only the token is checked here. Failure returns "35" with a message looked up
                // for channel and language.
                if (!common.CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    res.responseCode = "35";
                    res.responseMessage = common.CommonFunction.getErrCodeObjFromRedis(redis, channel, res.responseCode, language);
                    logger.Info("confirmTicket response : " + res.ToString());
                    return Ok(res);
                }   
                // responseCode "0" is set regardless of how many rows come back. With no rows,
                // list stays unset and the response is still "0"/"Success".
                DataSet ds = lotoDataAccess.THAILAN_GET_RANDOM_NOT_DRAW(type);
                res.responseCode = "0";
                res.responseMessage = "Success";
                //Call database THAILAN_GET_RANDOM_NOT_DRAW
                logger.Info("Call database THAILAN_GET_RANDOM_NOT_DRAW success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // The array length equals the row count, and row i fills slot i.
                    res.list = new termNotDraw[ds.Tables[0].Rows.Count];
                    for(int i=0;i<ds.Tables[0].Rows.Count;i++)
                    {
                        termNotDraw lh = new termNotDraw();
                        // Each field takes the column's ToString(), so a database NULL (DBNull)
                        // becomes an empty string.
                        lh.id = ds.Tables[0].Rows[i]["id"].ToString();
                        lh.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        lh.createDate = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        lh.startDate = ds.Tables[0].Rows[i]["DATE_START"].ToString();
                        lh.endDate = ds.Tables[0].Rows[i]["DATE_END"].ToString();
                        lh.randomDate = ds.Tables[0].Rows[i]["DATE_RANDOM"].ToString();
                        lh.g1  = ds.Tables[0].Rows[i]["G1"].ToString();
                        lh.g2  = ds.Tables[0].Rows[i]["G2"].ToString();
                        lh.g3  = ds.Tables[0].Rows[i]["G3"].ToString();
                        lh.g4  = ds.Tables[0].Rows[i]["G4"].ToString();
                        lh.g5  = ds.Tables[0].Rows[i]["G5"].ToString();
                        lh.g6  = ds.Tables[0].Rows[i]["G6"].ToString();
                        lh.g7  = ds.Tables[0].Rows[i]["G7"].ToString();
                        lh.g1Draw = ds.Tables[0].Rows[i]["G1_IS_DRAW"].ToString();
                        lh.g2Draw = ds.Tables[0].Rows[i]["G2_IS_DRAW"].ToString();
                        lh.g3Draw = ds.Tables[0].Rows[i]["G3_IS_DRAW"].ToString();
                        lh.g4Draw = ds.Tables[0].Rows[i]["G4_IS_DRAW"].ToString();
                        lh.g5Draw = ds.Tables[0].Rows[i]["G5_IS_DRAW"].ToString();
                        lh.g6Draw = ds.Tables[0].Rows[i]["G6_IS_DRAW"].ToString();
                        lh.g7Draw = ds.Tables[0].Rows[i]["G7_IS_DRAW"].ToString();
                        res.list[i] = lh;
                    }
                }
                return Ok(res);
            }
            catch(Exception ex)
            {
                // The exception is logged and res is returned in whatever state it had reached.
                logger.Info("getCurentTerm exception: " + ex.ToString());
                logger.Info("confirmTicket response : " + res.ToString());
                return Ok(res);
            }
        }
    }
}
