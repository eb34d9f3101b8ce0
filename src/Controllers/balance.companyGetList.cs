/*
 * Returns one page of company records for a POST body that carries filters, paging values and a
 * token. Filters that are empty become "-1", except order, which becomes "asc", and the page size
 * and page number, which get fixed defaults. After the Redis connection is taken from the shared
 * memory cache, or rebuilt, the token is checked against it. Only then does
 * balanceDataAccess.comGetList run. Its first table gives the paging totals from row 0 and one
 * company entry per row. Every outcome is returned with HTTP 200 and carries its result in
 * responseCode.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using log4net;
using System;
using System.Data;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Extensions.Configuration;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using ApiProcess.Models;
using Microsoft.Extensions.Caching.Memory;
using CommonObj;
using ResfullApi.Models.balance;

namespace ApiProcess.Controllers {
    public partial class balance : ControllerBase {
        [HttpPost]
        public IActionResult companyGetList ([FromBody] dynamic sendData) {
            // maskRequestToken prepares the body for logging before it is parsed.
            logger.Info ("New request income companyGetList :" + maskRequestToken(sendData));

            Models.balance.companyList companyList = new Models.balance.companyList ();
            // These stay -1 "Err unknow" only if an early return or the catch block does not
            // replace them.
            companyList.responseCode = "-1";
            companyList.responseMessage = "Err unknow";
            
            try {
                dynamic user = JObject.Parse (sendData.ToString ());
                // The names cross over here: id holds the body's "users" field and idCompany holds
                // its "id" field. comGetList receives idCompany first, then id.
                string id = Convert.ToString (user["users"]);
                string idCompany = Convert.ToString (user["id"]);
                string name = Convert.ToString (user["name"]);
                string code = Convert.ToString (user["code"]);
                string fromDate = Convert.ToString (user["fromDate"]);
                string toDate = Convert.ToString (user["toDate"]);
                string order = Convert.ToString (user["order"]);
                string rowsOnPage = Convert.ToString (user["rowsOnPage"]);
                string seqPage = Convert.ToString (user["seqPage"]);
                string token = Convert.ToString (user["token"]);
                string channel = Convert.ToString (user["channel"]);
                string language = Convert.ToString (user["language"]);

                if (String.IsNullOrEmpty (id)) id = "-1";
                if (String.IsNullOrEmpty (idCompany)) idCompany = "-1";
                if (String.IsNullOrEmpty (name)) name = "-1";
                if (String.IsNullOrEmpty (code)) code = "-1";
                if (String.IsNullOrEmpty (fromDate)) fromDate = "-1";
                if (String.IsNullOrEmpty (toDate)) toDate = "-1";
                // Without these defaults the query gets ascending order, the first page and a
                // 13-digit page size. All values are passed on as strings and are not parsed here.
                if (String.IsNullOrEmpty (order)) order = "asc";
                if (String.IsNullOrEmpty (rowsOnPage)) rowsOnPage = "1000000000000";
                if (String.IsNullOrEmpty (seqPage)) seqPage = "1";
                if (String.IsNullOrEmpty (language)) language = "-1";

          
                string redisIp = ResfullApi.Models.Common.GetValuesAppSetting ("webConfig", "RedisIp");
                string redisPort = ResfullApi.Models.Common.GetValuesAppSetting ("webConfig", "RedisPort");
                string redisPass = ResfullApi.Models.Common.GetValuesAppSetting ("webConfig", "RedisPass");

                string clientIp = HttpContext.Connection.RemoteIpAddress.ToString ();

                common.redisConnection redis;

                // Every balance action shares the "redis" cache entry. A connection created here
                // is cached even if its first connect fails, because the isConnet check below
                // retries.
                memoryCache.TryGetValue ("redis", out redis);
                if (redis == null) {
                    // The sliding window of 2 minutes means the entry expires when no request
                    // reads it for that long. The absolute limit caps its life at 12 months. The
                    // size of 1024 counts against the cache's SizeLimit if one is set.
                    var cacheEntryOptions = new MemoryCacheEntryOptions {
                        AbsoluteExpiration = DateTime.Now.AddMonths (12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes (2),
                        Size = 1024
                    };

                    redis = new common.redisConnection (redisIp, redisPort, redisPass);
                    redis.connet ();
                    memoryCache.Set ("redis", redis, cacheEntryOptions);
                }

                // If the single reconnect fails, the request returns -2 "System Update" with no
                // list.
                if (!redis.isConnet ()) {
                    if (!redis.connet ()) {
                        logger.Info ("Connect to redis false");
                        companyList.responseCode = "-2";
                        companyList.responseMessage = "System Update";
                        logger.Info ("confirmTicket response : " + companyList.ToString ());
                        return Ok (companyList);
                    }

                    var cacheEntryOptions = new MemoryCacheEntryOptions {
                        AbsoluteExpiration = DateTime.Now.AddMonths (12),
                        Priority = CacheItemPriority.High,
                        SlidingExpiration = TimeSpan.FromMinutes (2),
                        Size = 1024
                    };

                    // Setting the same instance again restarts its expiration timers.
                    memoryCache.Set ("redis", redis, cacheEntryOptions);
                }

                CommonObj.model.tokenObj tokenObj = null;
                // On a failed token check the response is code 35, with a message text looked up
                // in Redis for the channel and language.
                if (!common.CommonFunction.checkToken (clientIp, token, channel, redis, logger, ref tokenObj)) {
                    logger.Info ("Authen token false");
                    companyList.responseCode = "35";
                    companyList.responseMessage = common.CommonFunction.getErrCodeObjFromRedis (redis, channel, companyList.responseCode, language);
                    logger.Info ("confirmTicket response : " + companyList.ToString ());
                    return Ok (companyList);
                }

                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.comGetList (idCompany, id, name, code, fromDate, toDate, order, rowsOnPage, seqPage);

                logger.Info ("Call database comGetList success:");

                // Success is set before the rows are inspected. An empty result therefore still
                // returns 0 "Success", with list, rowsOnPage, seqPage and totalPage left unset.
                companyList.responseCode = "0";
                companyList.responseMessage = "Success";

                // The paging totals are read from the first row only, so every row presumably
                // repeats them. If ds has no tables, the exception leads to -2.
                if (ds != null && ds.Tables[0].Rows.Count > 0) {
                    companyList.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString ();
                    companyList.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString ();
                    companyList.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString ();

                    // The array has one slot for each result row, in the order the database
                    // returned them. For 3 rows, list[0] to list[2] are filled.
                    companyList.list = new Models.balance.company[ds.Tables[0].Rows.Count];

                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                            Models.balance.company info = new Models.balance.company();
                            info.id = ds.Tables[0].Rows[i]["id"].ToString();
                            info.code = ds.Tables[0].Rows[i]["code"].ToString();
                            info.name = ds.Tables[0].Rows[i]["name"].ToString();
                            info.phone = ds.Tables[0].Rows[i]["phone"].ToString();
                            info.email = ds.Tables[0].Rows[i]["EMAIL"].ToString();
                            info.address = ds.Tables[0].Rows[i]["ADDRESS"].ToString();
                            info.desciption = ds.Tables[0].Rows[i]["DESCRIPTION"].ToString();
                            info.note = ds.Tables[0].Rows[i]["NOTE"].ToString();
                            info.usersCreated = ds.Tables[0].Rows[i]["USERS_CREATED"].ToString();
                            info.dateCreated = ds.Tables[0].Rows[i]["DATE_CREATED"].ToString();
                            info.usersUpdate = ds.Tables[0].Rows[i]["USERS_UPDATE"].ToString();
                            info.dateUpdate = ds.Tables[0].Rows[i]["DATE_UPDATE"].ToString();

                            companyList.list[i] = info;
                        }
                }  

            } catch (Exception e) {
                // Parse errors, missing columns and database exceptions all end here as -2 "System
                // upgrade".
                logger.Info ("exception: " + e.ToString ());
                companyList.responseCode = "-2";
                companyList.responseMessage = "System upgrade";
            }

            logger.Info ("Responase to web: " + companyList.ToString ());
            return Ok (companyList);
        }
    }
}
