/*
 * Creates a balance service record from the JSON body and returns the database's own status and
 * message. It reads fourteen data fields and replaces a few of them with "-1" when empty. It then
 * gets or re-establishes the Redis connection object shared in the memory cache and checks the
 * token before calling the data layer. The first row of the returned DataSet decides the response.
 * An empty result gives "-1", and Redis failure or an exception gives "-2".
 */
using System;
using Oracle.ManagedDataAccess.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        public IActionResult svInsert([FromBody] object sendData)
        {
            logger.Info("New request income balanceInsert :" + maskRequestToken(sendData));
            CommonObj.model.Response response;
            response = new CommonObj.model.Response();
            response.responseCode = "-1";
            response.responseMessage = "Err unknow";
            try
            {
                // The parsed body is held as dynamic, so each field is read by member name on the
                // JObject at runtime.
                dynamic inputobj = JObject.Parse(sendData.ToString());
                string code = Convert.ToString((inputobj).code);
                string name = Convert.ToString((inputobj).name);
                string description = Convert.ToString(inputobj.description);
                string shortCode = Convert.ToString(inputobj.shortCode);
                string command = Convert.ToString(inputobj.command);
                string contentEn = Convert.ToString(inputobj.contentEn);
                string contentFr = Convert.ToString(inputobj.contentFr);
                string contentLc = Convert.ToString(inputobj.contentLc);
                string note = Convert.ToString(inputobj.note);
                string companyId = Convert.ToString(inputobj.companyId);
                string users = Convert.ToString(inputobj.users);
                string msgRegisterSuccess = Convert.ToString(inputobj.msgRegisterSuccess);
                string msgRegisterFlase = Convert.ToString(inputobj.msgRegisterFlase);
                string msgConfirm = Convert.ToString(inputobj.msgConfirm);
        
                // Only these five fields, plus language, get the "-1" default. Name, description,
                // shortCode, command, contents, note and msgConfirm go to the data layer exactly
                // as read.
                if (string.IsNullOrEmpty(msgRegisterSuccess)) msgRegisterSuccess = "-1";
                if (string.IsNullOrEmpty(msgRegisterFlase)) msgRegisterFlase = "-1";
                if (string.IsNullOrEmpty(code)) code = "-1";
                if (string.IsNullOrEmpty(companyId)) companyId = "-1";
                if (string.IsNullOrEmpty(users)) users = "-1";
                string token = Convert.ToString(inputobj.token);
                string channel = Convert.ToString(inputobj.channel);
                string language = Convert.ToString(inputobj.language);
                if (string.IsNullOrEmpty(language)) language = "-1";
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");
                string clientIP = this.HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis;
                // One options object is built up front and reused for both cache writes below:
                // 2-minute sliding expiry, a 12-month absolute cap, High priority and size 1024.
                var options = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
                .SetPriority(CacheItemPriority.High)
                .SetSlidingExpiration(TimeSpan.FromMinutes(2))
                .SetSize(1024);

                // When nothing is stored under "redis", redis is null, which sends control into
                // the creation branch.
                memoryCache.TryGetValue("redis", out redis);
                if (redis == null)
                {
                    redis = new CommonObj.common.redisConnection(redisIp, redisPort, redisPass);
                    // The return value of this first connect is not checked here. The isConnet
                    // test that follows retries once and gives up with "-2".
                    redis.connet();
                    memoryCache.Set("redis", redis, options);
                }

                if (!redis.isConnet())
                {
                    if (!redis.connet())
                    {
                        logger.Info("Connect to redis false");
                        response.responseCode = "-2";
                        response.responseMessage = "System Update";
                        logger.Info("confirmTicket response : " + response.ToString());
                        return Ok(response);
                    }
                    else memoryCache.Set("redis", redis, options);
                }

                /***************** Authen token ********************/
                CommonObj.model.tokenObj tokenObj = null;
                // A rejected token returns "35" with a message looked up in Redis by channel and
                // language, and the insert never runs.
                if (!CommonObj.common.CommonFunction.checkToken(clientIP, token, channel, redis, logger, ref tokenObj))
                {
                    logger.Info("Authen token false");
                    response.responseCode = "35";
                    response.responseMessage = CommonObj.common.CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);

                    logger.Info("confirmTicket response : " + response.ToString());
                    return Ok(response);
                }
                DataSet dstmp;
                // The fourteen arguments are positional strings, so their order must match the
                // data-access signature.
                dstmp = ResfullApi.Models.balance.balanceDataAccess.svInsert(code,name,description,shortCode,command,contentEn,contentFr,contentLc,note,companyId,users,msgRegisterSuccess,msgRegisterFlase,msgConfirm);                 
                logger.Info("Call database svInsert success:");
                // The first row's "status" and "msg" columns are copied into the response
                // unchanged, so the database decides which codes mean success.
                if (dstmp != null && dstmp.Tables[0].Rows.Count > 0)
                {
                    logger.Info("Call database success svInsert not null");
                    response.responseCode = dstmp.Tables[0].Rows[0]["status"].ToString();
                    response.responseMessage = dstmp.Tables[0].Rows[0]["msg"].ToString();
                }
                else
                {
                    // A null DataSet or an empty first table is reported as "-1" "Err unknow".
                    logger.Info("Call database success svInsert is null");
                    response.responseCode = "-1";
                    response.responseMessage = "Err unknow";
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged in full and reported as "-2" "System upgrade".
                logger.Info("exception: " + ex.ToString());
                response.responseCode = "-2";
                response.responseMessage = "System upgrade";
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);

        }
    }
}
