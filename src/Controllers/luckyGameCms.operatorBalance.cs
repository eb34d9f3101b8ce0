/*
 * Serves read-only GET queries for operator data. Each action creates a new
 * ApiProcess.Models.game.luckyGame and calls one of its lottery query methods with the
 * query-string values. The list actions wrap a non-empty list through content(1, "OK",
 * list).get(). For an empty list they return a contentResult with success false and code 0000.
 * cWithdrawalHistory returns one current balance instead of a list. Each action catches every
 * exception, logs it through the shared static logger and returns a failure contentResult. That
 * result's code is "empty" followed by CommonFunc.ReplaceCode of a tag written into the action.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using Microsoft.Extensions.Configuration;
using log4net;
using log4net.Config;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Http;
using System.Dynamic;
using Newtonsoft.Json;
using System.Collections.Generic;
using ApiProcess.Models;
using ApiProcess.Models.bet;
using ApiProcess.Models.game;

namespace ApiProcess.Controllers
{
    public partial class luckyGameCms : ControllerBase
    {
        /// <summary>
        /// This static logger is shared by every partial part of luckyGameCms, including
        /// lkpwResultGetHis and lkpwResultUpdate, and is named after the luckyGame type.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(luckyGame));

        /// <summary>
        /// 遊戲名稱清單設定值
        /// </summary>
        /// <param name="opr_sid">業者代號</param>
        [HttpGet]
        [NoCache]
        public contentResult cCategoryBalance([FromQuery]string opr_sid)
        {
            try
            {
                // opr_sid goes straight to lotteryBalanceAll without checks; a null list from the
                // model would throw at Count and end as the internal-error reply.
                List<lotteryCategoryInfo> lotteryCategoryInfoData = new ApiProcess.Models.game.luckyGame().lotteryBalanceAll(opr_sid);
                ActionResult ar = null;
                // An empty list is still sent back, with success false and code 0000, which keeps
                // no data apart from the internal-error reply.
                if(lotteryCategoryInfoData.Count>0){
                    ar = new content(1, "OK", lotteryCategoryInfoData).get();
                }else{
                    ar = new contentResult(false,"0000","Data is null.",lotteryCategoryInfoData); //沒有任何資料
                }
                return ((contentResult)ar);
            }
            catch (Exception ex)
            {
                logger.Error("[cCategoryBalance]" + ex);
                // cCategoryBalance and cBalance pass the same tag to ReplaceCode, so their error
                // codes are identical.
                return new contentResult(false,"empty"+CommonFunc.ReplaceCode("c06"),"Internal error.");
            }
        }

        /// <summary>
        /// 餘額儲值查詢 以日為單位查詢
        /// </summary>
        /// <param name="opr_sid">業者代號</param>
        /// <param name="member_code">會員帳號</param>
        /// <param name="delivery_start">儲值日期區間起始日;格式為:yyyy-MM-dd(必填)</param>
        /// <param name="delivery_end">儲值日期區間結束日;格式為:yyyy-MM-dd(必填)</param>
        /// <param name="set_page">擷取第幾頁之資料(必填)</param>
        /// <param name="page_amount">每頁資料量(必填、最大1000)</param>
        /// <param name="order_mode">排序方式(必填、ASC|DESC)</param>
        [HttpGet]
        [NoCache]
        public contentResult cBalance(string opr_sid,string member_code,string delivery_start,string delivery_end,int set_page,int page_amount,string order_mode){
            try
            {
                // An empty string is passed as the third argument here and in cWithdrawalHistory.
                // set_page and page_amount are already int, so Convert.ToInt32 returns them
                // unchanged.
                List<lotteryBalanceInfo> lotBalanceInfo = new ApiProcess.Models.game.luckyGame().lotteryHistory(opr_sid,member_code, "", delivery_start, delivery_end, Convert.ToInt32(set_page), Convert.ToInt32(page_amount), order_mode);
                ActionResult ar = null;
                if(lotBalanceInfo.Count>0){
                    ar = new content(1, "OK", lotBalanceInfo).get();
                }else{
                    ar = new contentResult(false,"0000","Data is null.",lotBalanceInfo); //沒有任何資料
                }
                return ((contentResult)ar);
            }
            catch (Exception ex)
            {
                logger.Error("[cBalance]" + ex);
                return new contentResult(false,"empty"+CommonFunc.ReplaceCode("c06"),"Internal error.");
            }
        }

        /// <summary>
        /// 餘額查詢
        /// </summary>
        [HttpGet]
        [NoCache]
        public contentResult cWithdrawalHistory([FromQuery]string opr_sid,string member_code,string delivery_start,string delivery_end,int set_page,int page_amount,string order_mode)
        {
            try
            {
                // The query asks for page 1 with a page size of 1 and an empty order mode, so at
                // most the first row's Current_Amount is read.
                List<lotteryBalanceInfo> lotteryInfo = new ApiProcess.Models.game.luckyGame().lotteryHistory(opr_sid, member_code, "", delivery_start, delivery_end, 1, 1, "");
                // With no rows the balance stays 0 and the reply is still a success with code
                // 0001, so a member with no rows and one with a zero balance look the same.
                long current_amount=0;
                if(lotteryInfo!=null && lotteryInfo.Count>0)
                    current_amount = lotteryInfo[0].Current_Amount;//目前餘額顯示
                // The payload is an anonymous object that echoes member_code next to the amount.
                return new contentResult(true,"0001","OK",new{member_code=member_code,current_amount=current_amount});
            }
            catch (Exception ex)
            {
                logger.Error("[cWithdrawalHistory]" + ex);
                return new contentResult(false,"empty"+CommonFunc.ReplaceCode("c10"),"Internal error.");
            }
        }


        /// <summary>
        /// 會員所有遊戲開獎結果
        /// </summary>
        /// <param name="opr_sid">業者代號</param>
        /// <param name="member_code">會員帳號</param>
        /// <param name="delivery_start">儲值日期區間起始日;格式為:yyyy-MM-dd(必填)</param>
        /// <param name="delivery_end">儲值日期區間結束日;格式為:yyyy-MM-dd(必填)</param>
        /// <param name="set_page">擷取第幾頁之資料(必填)</param>
        /// <param name="page_amount">每頁資料量(必填、最大1000)</param>
        /// <param name="order_mode">排序方式(必填、ASC|DESC)</param>
        [HttpGet]
        [NoCache]
        public contentResult cGameResult(string opr_sid,string member_code,string delivery_start,string delivery_end,int set_page,int page_amount,string order_mode){
            try
            {
                // Unlike lotteryHistory, lotteryViewHistory takes no argument between member_code
                // and the date range.
                List<lotteryGameResultInfo> lotGameResultData = new ApiProcess.Models.game.luckyGame().lotteryViewHistory(opr_sid, member_code, delivery_start, delivery_end, Convert.ToInt32(set_page), Convert.ToInt32(page_amount), order_mode);
                ActionResult ar = null;
                if(lotGameResultData.Count>0){
                    ar = new content(1, "OK", lotGameResultData).get();
                }else{
                    ar = new contentResult(false,"0000","Data is null.",lotGameResultData); //沒有任何資料
                }
                return ((contentResult)ar);
            }
            catch (Exception ex)
            {
                logger.Error("[cGameResult]" + ex);
                return new contentResult(false,"empty"+CommonFunc.ReplaceCode("c15"),"Internal error.");
            }
        }

    }
}
