/*
 * Builds a score leaderboard. After a Redis connection and token check, it asks PLAYGAME_TOP for
 * rows between fromdate and todate, limited by top and serviceId. Each row becomes a playTop entry
 * with msisdn, total score and total time. Status "0" means rows were found and "1" means none.
 * "-2" and "35" cover Redis and token failures, and "-1" remains after an exception. Both nested
 * catches log and fall through to the same final return.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using ResfullApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj;
using CommonObj.common;
using System.Data;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
        public IActionResult playTop([FromBody]Object sendData)
        {
            // The "-1" default survives only when an exception is thrown, because every other path
            // sets a status.
            playTopList up = new playTopList();
            up.status = "-1";
            up.message = "Err unknow";
            try
            {
                // The typed parse is used for the debug log only. If the body does not fit
                // subObjTopup, the outer catch handles it.
                subObjTopup sub = JsonConvert.DeserializeObject<subObjTopup>(sendData.ToString());
                logger.Debug("New request income playTop:" + sub.ToString());

                // The inner try covers field reading, Redis, the token check and the database. Its
                // catch logs and falls through just as the outer one does.
                try
                {
                    dynamic j = JObject.Parse(sendData.ToString());
                    // fromdate and todate are passed to the database as the raw strings sent. A
                    // missing key becomes an empty string.
                    String fromDate = Convert.ToString(j["fromdate"]);                    
                    String toDate = Convert.ToString(j["todate"]);
                    String serviceId = Convert.ToString(j["serviceId"]);
                    String top = Convert.ToString(j["top"]);
                    String token = Convert.ToString(j["token"]);
                    String channel = Convert.ToString(j["channel"]);
                    String language = Convert.ToString(j["language"]);

                    // A missing serviceId becomes "-1", and a missing top becomes "100". For
                    // example, a body with only dates asks for top "100" with serviceId "-1".
                    if (String.IsNullOrEmpty(serviceId)) serviceId = "-1";
                    if (String.IsNullOrEmpty(top)) top = "100";

                    String redisIp = Common.GetValuesAppSetting("webConfig", "RedisIp");
                    String redisPort = Common.GetValuesAppSetting("webConfig", "RedisPort");
                    String redisPass = Common.GetValuesAppSetting("webConfig", "RedisPass");
                    String clientIp = HttpContext.Connection.RemoteIpAddress.ToString();
                    redisConnection redis = new redisConnection(redisIp, redisPort, redisPass);
                    // The Redis connection must succeed before the token can be validated. Failure
                    // returns "-2".
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        up.status = "-2";
                        up.message = "System Update";
                        return Ok(up);
                    }
                    else
                    {
                        // A token rejected for this client IP and channel returns "35".
                        if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                        {
                            logger.Info("Authen token false");
                            up.status = "35";
                            up.message = "Check Authen false";
                            return Ok(up);
                        }
                        else
                        {                            
                            DataSet d = subDataAccess.PLAYGAME_TOP(fromDate, toDate, top, serviceId);
                            // The array is sized to the row count, so listTop has exactly one
                            // entry per returned row, in database order.
                            if (d != null && d.Tables[0].Rows.Count > 0)
                            {
                                up.status = "0";
                                up.message = "Success";
                                up.listTop = new playTop[d.Tables[0].Rows.Count];
                                for(int i=0;i<d.Tables[0].Rows.Count;i++)
                                {
                                    playTop pt = new playTop();
                                    pt.msisdn = d.Tables[0].Rows[i]["msisdn"].ToString();
                                    // The total_score and total_time columns are copied as text,
                                    // without numeric parsing.
                                    pt.totalScore = d.Tables[0].Rows[i]["total_score"].ToString();
                                    pt.totalTime = d.Tables[0].Rows[i]["total_time"].ToString();
                                    up.listTop[i] = pt;
                                }
                            }
                            else
                            {
                                // A null or empty result gives status "1". This lets callers tell
                                // "no data" apart from the "-1" error default.
                                up.status = "1";
                                up.message = "No data";
                            }
                        }
                    }
                }
                catch(Exception geterr)
                {
                    logger.Info("Err:" + geterr.ToString());
                }
            }catch(Exception err)
            {
                logger.Info("Err:" + err.ToString());
            }
            logger.Info("Responase to web: " + up.ToString());
            return Ok(up);
        }
    }
}
