/*
 * Serves seven POST endpoints. Each one turns a JSON body into arguments for one lksDataAccess
 * call and copies the first table of the returned DataSet, column by column, into a response
 * object as strings. Some actions read input through typed request classes deserialized with
 * JsonConvert. Others read loose JObject fields and replace missing or empty values with "-1" or
 * another fixed value. The actions share only the static logger and build their own responses;
 * errors inside each try block are logged and still answered with Ok, so callers read the status
 * and message fields to tell failure from success. getTopUsersBet also makes two usersDataAccess
 * calls for every returned row to fill nested interest and gift lists.
 */
using System;
using System.Data;
using ApiProcess;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
namespace ApiProcess.Controllers
{
    /// <summary>
    /// For the bet action this template resolves to api/luckySix/bet/data. The [action] token puts
    /// each method name into its URL, so renaming a method changes its endpoint.
    /// </summary>
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public class luckySix : ControllerBase
    {
        /// <summary>
        /// One static log4net logger for the class, used by every request. All actions write
        /// request, database-call and response traces to it at Info level, including caught
        /// exceptions.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(luckySix));

        /// <summary>
        /// Places a bet by passing the request's users, serviceid, listNumber, money and times
        /// straight to LKS_BET. Every result field, including status and message, is read from the
        /// first returned row, so the database rather than this method decides whether the bet
        /// succeeded.
        /// </summary>
        [HttpPost]
        public IActionResult bet([FromBody] dynamic sendData)
        {
            // The response starts as a failure, with status "-1" and a generic message. This is
            // what goes out when the data layer returns null, returns no rows, or anything in the
            // try block throws.
            lksObjBetResponse objResponse = new lksObjBetResponse();
            objResponse.status = "-1";
            objResponse.message = "Err unknow";
            try
            {
                //decode request
                lksObjBetResquest reqeust = JsonConvert.DeserializeObject<lksObjBetResquest>(sendData.ToString());
                logger.Info("New request income bet :" + reqeust.ToString());
                DataSet ds = lksDataAccess.LKS_BET(reqeust.users,
                    reqeust.serviceid, reqeust.listNumber, reqeust.money, reqeust.times);
                logger.Info("Call database LKS_BET success:");
                // With zero rows the preset -1 response stands. A DataSet with no tables makes
                // Tables[0] throw, which lands in the catch with the same preset.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is read, and any further rows are ignored. listBetId and
                    // listRandomId are copied as single strings in whatever format the database
                    // returns.
                    objResponse.listBetId = ds.Tables[0].Rows[0]["listBetId"].ToString();
                    objResponse.status = ds.Tables[0].Rows[0]["status"].ToString();
                    objResponse.message = ds.Tables[0].Rows[0]["message"].ToString();
                    objResponse.listRandomId = ds.Tables[0].Rows[0]["listRandomId"].ToString();
                    objResponse.bet_coin = ds.Tables[0].Rows[0]["bet_coin"].ToString();
                    objResponse.cash_coin = ds.Tables[0].Rows[0]["cash_coin"].ToString();
                }
                
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller still gets 200 OK with
                // whatever objResponse held when the error happened.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + objResponse.ToString());
            return Ok(objResponse);
        }

        /// <summary>
        /// Lists bets through LKS_BET_GET_LIST using six optional filters read from a raw JObject.
        /// Each returned row becomes one lksObjBet that also carries the betting user's profile
        /// columns.
        /// </summary>
        [HttpPost]
        public IActionResult getListBet([FromBody] dynamic sendData)
        {
            lksObjGetBetResponse objResponse = new lksObjGetBetResponse();
            objResponse.status = "-1";
            objResponse.message = "Err unknow";
            // The raw body is logged before parsing, so a body that fails to parse still appears
            // in the log.
            logger.Info("New request income getListBet :" + sendData.ToString());
            try
            {
                //decode request
                JObject objTmp = JObject.Parse(sendData.ToString());
                // A key missing from the body yields a null token, which Convert.ToString turns
                // into an empty string; the checks below then replace that empty string with a
                // default.
                string users = Convert.ToString(objTmp["users"]);
                string serviceId = Convert.ToString(objTmp["serviceId"]);
                string status = Convert.ToString(objTmp["status"]);
                string date = Convert.ToString(objTmp["date"]);
                string top = Convert.ToString(objTmp["top"]);
                string isWin = Convert.ToString(objTmp["isWin"]);

                //check param
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                if (string.IsNullOrEmpty(serviceId))
                    serviceId = "-1";
                if (string.IsNullOrEmpty(status))
                    status = "-1";
                if (string.IsNullOrEmpty(date))
                    date = "-1";
                if (string.IsNullOrEmpty(top))
                    top = "-1";
                if (string.IsNullOrEmpty(isWin))
                    isWin = "0";
               

                // Every filter falls back to "-1" except isWin, which falls back to "0". For
                // example, a body of {"users":"u1"} is sent as ("u1","-1","-1","-1","-1","0").
                DataSet ds = lksDataAccess.LKS_BET_GET_LIST(users, serviceId, status, date, top, isWin);
                logger.Info("Call database LKS_BET_GET_LIST success:");
                // The status takes one of three values: "0" when rows came back, "1" when there
                // were none, and the preset "-1" when something threw.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Status "0" is set before the loop. If a later row throws, for example
                    // because a column is missing, the catch leaves status "0" and the rest of the
                    // array slots stay null.
                    objResponse.status = "0";
                    objResponse.message = "Get list Bet of user is success";
                    // The array is sized to the row count, and slot i holds row i, which keeps the
                    // database's order.
                    objResponse.listBet = new lksObjBet[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        lksObjBet tmp = new lksObjBet();
                        // Columns are read by name and passed through ToString. A DBNull value
                        // becomes an empty string, while a missing column throws and stops the
                        // whole list.
                        tmp.id = ds.Tables[0].Rows[i]["id"].ToString();
                        tmp.userId = ds.Tables[0].Rows[i]["USERS_ID"].ToString();
                        tmp.listNumber = ds.Tables[0].Rows[i]["STR"].ToString();
                        tmp.listNumberSort = ds.Tables[0].Rows[i]["STR_SORT"].ToString();
                        tmp.randomResult = ds.Tables[0].Rows[i]["randomResult"].ToString();
                        tmp.dateBet = ds.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        tmp.typeBet = ds.Tables[0].Rows[i]["TYPE"].ToString();
                        tmp.moneyBet = ds.Tables[0].Rows[i]["BET_MONEY"].ToString();
                        tmp.moneyWin = ds.Tables[0].Rows[i]["MONEY_WIN"].ToString();
                        tmp.randomId = ds.Tables[0].Rows[i]["RANDOM_ID"].ToString();
                        tmp.randomStatus = ds.Tables[0].Rows[i]["RANDOM_STATUS"].ToString();
                        tmp.randomStartDate = ds.Tables[0].Rows[i]["RANDOM_START_DATE"].ToString();
                        tmp.randomEndDate = ds.Tables[0].Rows[i]["RANDOM_END_DATE"].ToString();
                        tmp.randomSysDate = ds.Tables[0].Rows[i]["RANDOM_SYS_DATE"].ToString();
                        tmp.users = ds.Tables[0].Rows[i]["users"].ToString();
                        tmp.serviceid = ds.Tables[0].Rows[i]["serviceid"].ToString();
                        tmp.fullName = ds.Tables[0].Rows[i]["fullName"].ToString();
                        tmp.sex = ds.Tables[0].Rows[i]["sex"].ToString();
                        tmp.address = ds.Tables[0].Rows[i]["address"].ToString();
                        tmp.provinceId = ds.Tables[0].Rows[i]["provinceId"].ToString();
                        tmp.cardNumber = ds.Tables[0].Rows[i]["cardNumber"].ToString();
                        tmp.email = ds.Tables[0].Rows[i]["email"].ToString();
                        tmp.company = ds.Tables[0].Rows[i]["company"].ToString();
                        tmp.description = ds.Tables[0].Rows[i]["description"].ToString();
                        tmp.picture = ds.Tables[0].Rows[i]["picture"].ToString();
                        tmp.sexNeed = ds.Tables[0].Rows[i]["sexNeed"].ToString();
                        tmp.birthday = ds.Tables[0].Rows[i]["birthday"].ToString();
                        tmp.height = ds.Tables[0].Rows[i]["height"].ToString();
                        tmp.weight = ds.Tables[0].Rows[i]["weight"].ToString();
                        tmp.work = ds.Tables[0].Rows[i]["work"].ToString();
                        objResponse.listBet[i] = tmp;
                    }
                }
                else
                {
                    // "1" marks a request that was answered but matched no rows, which is
                    // different from "-1" for a failure.
                    objResponse.status = "1";
                    objResponse.message = "No data";
                }

            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + objResponse.ToString());
            return Ok(objResponse);
        }

        /// <summary>
        /// Returns a page of user profiles from LKS_BET_GET_TOP_USERS, each with nested interest
        /// and gift lists. Unlike bet and getListBet, status and message are not preset here, so a
        /// failure before they are assigned leaves them as the response type sets them.
        /// </summary>
        [HttpPost]
        public IActionResult getTopUsersBet([FromBody] dynamic sendData)
        {
            usersObjProfileList objResponse = new usersObjProfileList();
            logger.Info("New request income getListBet :" + sendData.ToString());
            try
            {
                //decode request
                JObject objTmp = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(objTmp["users"]);
                string serviceId = Convert.ToString(objTmp["serviceId"]);
                string date = Convert.ToString(objTmp["date"]);
                string top = Convert.ToString(objTmp["top"]);

                //check param
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                if (string.IsNullOrEmpty(serviceId))
                    serviceId = "-1";
                if (string.IsNullOrEmpty(date))
                    date = "-1";
                if (string.IsNullOrEmpty(top))
                    top = "-1";


                // All four filters fall back to "-1", so an empty body {} is sent as
                // ("-1","-1","-1","-1").
                DataSet ds = lksDataAccess.LKS_BET_GET_TOP_USERS(users, serviceId, date, top);
                logger.Info("Call database LKS_BET_GET_TOP_USERS success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    objResponse.status = "0";
                    objResponse.message = "Success";
                    // Paging values come from the first row only; the same columns on later rows
                    // are ignored.
                    objResponse.rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    objResponse.seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    objResponse.totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();

                    objResponse.listProfile = new usersObjProfile[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Each profile is built from its row and then extended by two more
                        // database calls. A request therefore costs 1 + 2×N calls, so 20 returned
                        // rows mean 41 calls.
                        usersObjProfile tmp = new usersObjProfile();
                        tmp.id = ds.Tables[0].Rows[i]["id"].ToString();
                        tmp.users = ds.Tables[0].Rows[i]["users"].ToString();
                        tmp.serviceid = ds.Tables[0].Rows[i]["serviceid"].ToString();
                        tmp.fullName = ds.Tables[0].Rows[i]["fullName"].ToString();
                        tmp.sex = ds.Tables[0].Rows[i]["sex"].ToString();
                        tmp.address = ds.Tables[0].Rows[i]["address"].ToString();
                        tmp.provinceId = ds.Tables[0].Rows[i]["provinceId"].ToString();
                        tmp.cardNumber = ds.Tables[0].Rows[i]["cardNumber"].ToString();
                        tmp.email = ds.Tables[0].Rows[i]["email"].ToString();
                        tmp.company = ds.Tables[0].Rows[i]["company"].ToString();
                        tmp.description = ds.Tables[0].Rows[i]["description"].ToString();
                        tmp.picture = ds.Tables[0].Rows[i]["picture"].ToString();
                        tmp.sexNeed = ds.Tables[0].Rows[i]["sexNeed"].ToString();
                        tmp.birthday = ds.Tables[0].Rows[i]["birthday"].ToString();
                        tmp.height = ds.Tables[0].Rows[i]["height"].ToString();
                        tmp.weight = ds.Tables[0].Rows[i]["weight"].ToString();
                        tmp.work = ds.Tables[0].Rows[i]["work"].ToString();
                        tmp.isLike = ds.Tables[0].Rows[i]["isLike"].ToString();
                        tmp.usersId = ds.Tables[0].Rows[i]["USER_ID"].ToString();
                        tmp.totalPic = ds.Tables[0].Rows[i]["PIC_TOTAL"].ToString();
                        tmp.totalLike = ds.Tables[0].Rows[i]["TOTALLIKE"].ToString();
                        tmp.totalView = ds.Tables[0].Rows[i]["TOTALVIEW"].ToString();
                        tmp.lookingFor = ds.Tables[0].Rows[i]["LOOKING_FOR"].ToString();

                        //Get list interests
                        DataSet ds1 = new DataSet();
                        // Interests are looked up with "-1" as the first argument, the row's users
                        // value, and the request's already-defaulted serviceId rather than a
                        // per-row service id.
                        ds1 = usersDataAccess.USERS_GET_INTERESTS_BY_USER("-1", tmp.users, serviceId);
                        // When no interests come back, listInterests is left unassigned instead of
                        // being set to an empty array.
                        if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                        {
                            tmp.listInterests = new usersInterests[ds1.Tables[0].Rows.Count];
                            for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
                            {
                                usersInterests interests = new usersInterests();
                                interests.id = ds1.Tables[0].Rows[j]["id"].ToString();
                                interests.code = ds1.Tables[0].Rows[j]["code"].ToString();
                                interests.name = ds1.Tables[0].Rows[j]["name"].ToString();
                                interests.picture = ds1.Tables[0].Rows[j]["PICTURE"].ToString();
                                tmp.listInterests[j] = interests;
                            }
                        }

                        //Get list gifts
                        DataSet ds2 = new DataSet();
                        // Gifts use the same row users value and request serviceId. As with
                        // interests, no rows leaves listGift unassigned, and an exception in
                        // either lookup stops processing of the remaining rows.
                        ds2 = usersDataAccess.USERS_GIFT_GET_BUY_TOTAL_USERS(tmp.users, serviceId);
                        if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                        {
                            tmp.listGift = new usersGift[ds2.Tables[0].Rows.Count];
                            for (int k = 0; k < ds2.Tables[0].Rows.Count; k++)
                            {
                                usersGift gift = new usersGift();
                                gift.id = ds2.Tables[0].Rows[k]["id"].ToString();
                                gift.code = ds2.Tables[0].Rows[k]["code"].ToString();
                                gift.name = ds2.Tables[0].Rows[k]["name"].ToString();
                                gift.chargMoney = ds2.Tables[0].Rows[k]["CHARGE_MONEY"].ToString();
                                gift.chargeCode = ds2.Tables[0].Rows[k]["CHARGE_CODE"].ToString();
                                gift.coin = ds2.Tables[0].Rows[k]["COIN"].ToString();
                                gift.status = ds2.Tables[0].Rows[k]["STATUS"].ToString();
                                tmp.listGift[k] = gift;
                            }
                        }
                        // A profile is stored only after both lookups finish, so a throw mid-row
                        // leaves that slot and all later slots null.
                        objResponse.listProfile[i] = tmp;
                    }
                }
                else
                {
                    objResponse.status = "1";
                    objResponse.message = "No data";
                }

            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + objResponse.ToString());
            return Ok(objResponse);
        }

        /// <summary>
        /// Returns per-date win and loss counts from LKS_BET_GET_TOTAL for one user and service.
        /// </summary>
        [HttpPost]
        public IActionResult getTotalBet([FromBody] dynamic sendData)
        {
            lksObjGetBetTotalResponse objResponse = new lksObjGetBetTotalResponse();
            objResponse.status = "-1";
            objResponse.message = "Err unknow";
            // "30" is the totalDay used when the request omits it or sends it empty. For example,
            // {"users":"u1","serviceid":"s1"} calls LKS_BET_GET_TOTAL("u1","s1","30"), while
            // adding "totalDay":"7" passes "7".
            string totalDay = "30";
            try
            {
                //decode request
                lksObjGetBetTotalRequest reqeust = JsonConvert.DeserializeObject<lksObjGetBetTotalRequest>(sendData.ToString());
                // Only totalDay gets a default here. users and serviceid are passed on without the
                // "-1" fallback that the JObject-based actions apply.
                if (!string.IsNullOrEmpty(reqeust.totalDay))
                    totalDay = reqeust.totalDay;
                logger.Info("New request income getTotalBet :" + reqeust.ToString());
                DataSet ds = lksDataAccess.LKS_BET_GET_TOTAL(reqeust.users,
                    reqeust.serviceid, totalDay);
                logger.Info("Call database LKS_BET_GET_TOTAL success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    objResponse.status = "0";
                    objResponse.message = "Get list Bet of user is success";
                    objResponse.listTotalBet = new lksObjGetBetTotal[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        lksObjGetBetTotal lstItem = new lksObjGetBetTotal();
                        // Each row becomes one entry: vdate fills date, and is_win and is_lost
                        // fill betWin and betLost, all copied as strings.
                        lstItem.date = ds.Tables[0].Rows[i]["vdate"].ToString();
                        lstItem.betWin = ds.Tables[0].Rows[i]["is_win"].ToString();
                        lstItem.betLost = ds.Tables[0].Rows[i]["is_lost"].ToString();
                        objResponse.listTotalBet[i] = lstItem;
                    }
                }
                else
                {
                    objResponse.status = "1";
                    objResponse.message = "No data";
                }

            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + objResponse.ToString());
            return Ok(objResponse);
        }

        /// <summary>
        /// Lists records from LKS_RANDOM_GET_BY_DATE filtered by the request's randomId, status and
        /// date, passed on without defaults.
        /// </summary>
        [HttpPost]
        public IActionResult getListRandom([FromBody] dynamic sendData)
        {
            // No status or message is preset. If deserialization or the database call throws, the
            // response keeps whatever values the response type starts with.
            lksObjRandomGetResponse objResponse = new lksObjRandomGetResponse();
            try
            {
                //decode request
                lksObjRandomGetRequest reqeust = JsonConvert.DeserializeObject<lksObjRandomGetRequest>(sendData.ToString());
                logger.Info("New request income getListRandom :" + reqeust.ToString());
                DataSet ds = lksDataAccess.LKS_RANDOM_GET_BY_DATE(reqeust.randomId,
                    reqeust.status, reqeust.date);
                logger.Info("Call database LKS_RANDOM_GET_BY_DATE success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    objResponse.status = "0";
                    objResponse.message = "Get list Bet of user is success";
                    objResponse.listRandom = new lksObjRandom[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        lksObjRandom lstItem = new lksObjRandom();
                        lstItem.id = ds.Tables[0].Rows[i]["id"].ToString();
                        lstItem.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                        // STR is copied into randomStr as is, with no parsing or checking here.
                        lstItem.randomStr = ds.Tables[0].Rows[i]["STR"].ToString();
                        lstItem.dateStart = ds.Tables[0].Rows[i]["DATE_START"].ToString();
                        lstItem.dateEnd = ds.Tables[0].Rows[i]["DATE_END"].ToString();
                        lstItem.sysdate = ds.Tables[0].Rows[i]["DATE_SYS"].ToString();
                        objResponse.listRandom[i] = lstItem;
                    }
                }
                else
                {
                    objResponse.status = "1";
                    objResponse.message = "No data";
                }

            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + objResponse.ToString());
            return Ok(objResponse);
        }

        /// <summary>
        /// Fetches one record by randomId through LKS_RANDOM_GET and copies its first row into the
        /// response.
        /// </summary>
        [HttpPost]
        public IActionResult getRandomById([FromBody] dynamic sendData)
        {
            lksObjRandomResponse objResponse = new lksObjRandomResponse();
            try
            {
                //decode request
                lksObjRandomRequest reqeust = JsonConvert.DeserializeObject<lksObjRandomRequest>(sendData.ToString());
                logger.Info("New request income getRandomById :" + reqeust.ToString());
                DataSet ds = lksDataAccess.LKS_RANDOM_GET(reqeust.randomId);
                logger.Info("Call database LKS_RANDOM_GET success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    objResponse.id = ds.Tables[0].Rows[0]["id"].ToString();
                    // Here status comes from the row's STATUS column, so it holds the record's own
                    // status and not the 0/1/-1 request outcome used by the list actions. When
                    // there are no rows, every field is left unset.
                    objResponse.status = ds.Tables[0].Rows[0]["STATUS"].ToString();
                    objResponse.randomStr = ds.Tables[0].Rows[0]["STR"].ToString();
                    objResponse.dateStart = ds.Tables[0].Rows[0]["DATE_START"].ToString();
                    objResponse.dateEnd = ds.Tables[0].Rows[0]["DATE_END"].ToString();
                    objResponse.sysdate = ds.Tables[0].Rows[0]["DATE_SYS"].ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + objResponse.ToString());
            return Ok(objResponse);
        }

        /// <summary>
        /// Returns per-date totals from LKS_REPORT_TOTAL for a user and service over a
        /// fromDate–toDate range read from a raw JObject.
        /// </summary>
        [HttpPost]
        public IActionResult reportTotalBuyDate([FromBody] dynamic sendData)
        {
            lksReportTotalList objResponse = new lksReportTotalList();
            objResponse.status = "-1";
            objResponse.message = "Err unknow";
            logger.Info("New request income report_total :" + sendData.ToString());
            try
            {
                //decode request
                JObject objTmp = JObject.Parse(sendData.ToString());
                string users = Convert.ToString(objTmp["users"]);
                string serviceId = Convert.ToString(objTmp["serviceId"]);
                string fromDate = Convert.ToString(objTmp["fromDate"]);
                string toDate = Convert.ToString(objTmp["toDate"]);

                //check param
                if (string.IsNullOrEmpty(users))
                    users = "-1";
                if (string.IsNullOrEmpty(serviceId))
                    serviceId = "-1";
                // A missing fromDate or toDate becomes the same fixed date string. A body with
                // neither value therefore sends a range whose two bounds are equal, and what that
                // selects is up to the procedure.
                if (string.IsNullOrEmpty(fromDate))
                    fromDate = "01/01/1990";
                if (string.IsNullOrEmpty(toDate))
                    toDate = "01/01/1990";

                DataSet ds = lksDataAccess.LKS_REPORT_TOTAL(users
                    , serviceId, fromDate, toDate);
                logger.Info("Call database LKS_REPORT_TOTAL success:");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    objResponse.status = "0";
                    objResponse.message = "Success";

                    // Each row becomes one lksReportTotalObj. The ngay column fills date, and the
                    // nine total_ columns are copied as strings with no arithmetic done here.
                    objResponse.listOfDate = new lksReportTotalObj[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        lksReportTotalObj tmp = new lksReportTotalObj();
                        tmp.date = ds.Tables[0].Rows[i]["ngay"].ToString();
                        tmp.totalBet = ds.Tables[0].Rows[i]["total_bet"].ToString();
                        tmp.totalBetWin = ds.Tables[0].Rows[i]["total_bet_win"].ToString();
                        tmp.totalBetNotWin = ds.Tables[0].Rows[i]["total_bet_not_win"].ToString();
                        tmp.totalCoins = ds.Tables[0].Rows[i]["total_coins"].ToString();
                        tmp.totalCoinsWin = ds.Tables[0].Rows[i]["total_coins_win"].ToString();
                        tmp.totalMoneyBuy = ds.Tables[0].Rows[i]["total_money_buy"].ToString();
                        tmp.totalCoinsBuy = ds.Tables[0].Rows[i]["total_coins_buy"].ToString();
                        tmp.totalMoneyChange = ds.Tables[0].Rows[i]["total_money_change"].ToString();
                        tmp.totalCoinsChange = ds.Tables[0].Rows[i]["total_coins_change"].ToString();
                        objResponse.listOfDate[i] = tmp;
                    }
                }
                else
                {
                    // A range with no matching rows returns status "1", while a throw anywhere
                    // above keeps the preset "-1".
                    objResponse.status = "1";
                    objResponse.message = "No data";
                }

            }
            catch (Exception ex)
            {
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + objResponse.ToString());
            return Ok(objResponse);
        }



    }
}
