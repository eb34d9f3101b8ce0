/*
 * Turns the rows returned by database procedures into lists of dynamic objects. Each public static
 * method passes its string arguments unchanged to a matching balanceDataAccess method, takes the
 * DataSet that comes back, and copies chosen columns of every row of the first table into a new
 * ExpandoObject, renaming many columns on the way. The objects are collected in row order into a
 * List<Object>. That list is returned empty rather than null when the DataSet is null, has no
 * tables, or its first table has no rows. The methods share no state and need no call order;
 * column values are read through the getString extension from ExtendMethodsData.
 */
using ExtendMethodsData;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ResfullApi.Models.bet
{
    /// <summary>
    /// A static mapping layer between balanceDataAccess and whatever consumes the lists. It checks
    /// no arguments, so empty or malformed strings reach the database procedures exactly as given.
    /// </summary>
    public class balanceData
    {
      
        /// <summary>
        /// The constructor is empty and every member is static, so callers use the type name and an
        /// instance would carry no data.
        /// </summary>
        public balanceData()
        { }

        /// <summary>
        /// Lists term records through balanceDataAccess.getListTerm, passing all eleven filter and
        /// paging arguments in the same order. Each row becomes an object with camel-case keys
        /// (gameId, freqSchedule, apiResult1 and so on) taken from upper-case columns, plus
        /// total_row when the result set has that column. Example: a result of 3 rows that includes
        /// total_row gives 3 objects with 19 members each; without that column each object has 18.
        /// </summary>
        public static List<Object> customerRedeemPointGetListTerm(string v_users, string v_gameId, string v_serviceId, string v_channel, string v_language, string v_fromDate, string v_toDate, string v_status, string v_rowsOnPage, string v_seqPage, string v_id)
        {

            // The list is created before the query, so every path that skips the loop still
            // returns an empty list and never null.
            List<Object> lstRet = new List<Object>();

            // No try/catch surrounds the access call, so any exception it raises reaches the
            // caller of this method unchanged.
            DataSet ds = balanceDataAccess.getListTerm(v_users, v_gameId, v_serviceId, v_channel, v_language, v_fromDate, v_toDate, v_status, v_rowsOnPage, v_seqPage, v_id);
            // Both conditions guard the Tables[0] index below. Without them, a null DataSet or one
            // with no tables would throw instead of producing an empty list.
            if (ds != null && ds.Tables.Count > 0)
            {
                // With zero rows the loop would not run anyway; this check only makes the empty
                // case explicit.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Rows are visited in result-set order, so the list keeps whatever ordering
                    // the procedure applied, paging included.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // A fresh ExpandoObject is made per row. Members are created by
                        // assignment, so the object's keys are exactly the names on the left-hand
                        // side below, not the column names.
                        dynamic ret = new ExpandoObject();
                        // code and message are read from each data row rather than from a separate
                        // status table, so every row repeats the procedure's outcome next to its
                        // data.
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.gameId = ds.Tables[0].Rows[i].getString("GAME_ID");
                        ret.gameName = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.serviceId = ds.Tables[0].Rows[i].getString("SERVICE_ID");
                        ret.serviceName = ds.Tables[0].Rows[i].getString("SERVICE_NAME");
                        ret.freq = ds.Tables[0].Rows[i].getString("FREQ");
                        ret.freqSchedule = ds.Tables[0].Rows[i].getString("FREQ_SCHEDULE");
                        ret.events = ds.Tables[0].Rows[i].getString("EVENTS");
                        ret.startDate = ds.Tables[0].Rows[i].getString("START_DATE");
                        ret.endDate = ds.Tables[0].Rows[i].getString("END_DATE");
                        ret.apiDate = ds.Tables[0].Rows[i].getString("API_DATE");
                        ret.apiResult1 = ds.Tables[0].Rows[i].getString("API_RESULT1");
                        ret.apiResult2 = ds.Tables[0].Rows[i].getString("API_RESULT2");
                        ret.isIntegrate = ds.Tables[0].Rows[i].getString("IS_INTEGRATE");
                        ret.status = ds.Tables[0].Rows[i].getString("STATUS");
                        ret.channel = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.language = ds.Tables[0].Rows[i].getString("LANGUAGE");

                        // total_row is added only when the column exists. As a result, the objects
                        // from one call either all have it or all lack it, and consumers cannot
                        // assume the key is present.
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        // ret is stored as object. ExpandoObject implements IDictionary<string,
                        // object>, so callers read members through dynamic or through that
                        // dictionary view.
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }
       

        /// <summary>
        /// Looks up lock records by subscriber id and msisdn through
        /// balanceDataAccess.cmsSearMsisdn. Columns map to camel-case keys: CRT_DATE to
        /// createdDate, UPD_DATE to updatedDate, UPD_BY to updatedBy, IS_LOCK to isLock and SUB_ID
        /// to subId. msisdn and note keep their own names.
        /// </summary>
        public static List<Object> cmsSearchMsisdn(string v_subId, string v_msisdn)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsSearMsisdn(v_subId, v_msisdn);
            // The same null and empty guard as the other mappers. Because code and message exist
            // only on rows, an empty list carries no status at all, and callers must treat it as
            // "nothing returned" rather than as an error report.
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.msisdn = ds.Tables[0].Rows[i].getString("msisdn");
                        ret.createdDate = ds.Tables[0].Rows[i].getString("CRT_DATE");
                        ret.updatedDate = ds.Tables[0].Rows[i].getString("UPD_DATE");
                        ret.isLock = ds.Tables[0].Rows[i].getString("IS_LOCK");
                        ret.updatedBy = ds.Tables[0].Rows[i].getString("UPD_BY");
                        ret.note = ds.Tables[0].Rows[i].getString("NOTE");
                        ret.subId = ds.Tables[0].Rows[i].getString("SUB_ID");
                        // This is the optional paging total, guarded the same way as in the other
                        // list mappers.
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Sets or clears a lock for a subscriber through balanceDataAccess.cmsLockByMsisdn,
        /// passing users, isLock and note through unchanged. Only code and message are read from
        /// the reply, so the result is a list of status objects, and an empty list means the
        /// procedure returned no row.
        /// </summary>
        public static List<Object> cmsLockByMsisdn(string v_subId, string v_msisdn, string users,string isLock,string note)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsLockByMsisdn(v_subId, v_msisdn,users, isLock,note);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Each reply row yields a two-member object, and any other columns the
                        // procedure returns are dropped.
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }
        
        /// <summary>
        /// Fetches ticket rows for a game, an msisdn and the tungay/denngay values through
        /// balanceDataAccess.cmsGetInfoTicket, with v_rowsOnPage and v_seqPage forwarded for
        /// paging. Output keys are upper-case names that often differ from the columns: BET_COUNT
        /// becomes SO_VE, CNT_SUB becomes SO_SUB, MONEY becomes SO_TIEN_BET, and CRT_DATE and
        /// UPD_DATE become CREATED_DATE and UPDATED_DATE.
        /// </summary>
        public static List<Object> cmsGetInfoTicket(string gameId,string msisdn, string tungay, string denngay, string v_rowsOnPage, string v_seqPage)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsGetInfoTicket(gameId,msisdn, tungay, denngay, v_rowsOnPage, v_seqPage);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        // Keys here mix a column's own name (MSISDN, GAME_NAME, PR_SUB) with
                        // renamed ones, so consumers must use the key names written in this
                        // method, not the database names.
                        ret.MSISDN = ds.Tables[0].Rows[i].getString("MSISDN");
                        ret.SO_VE = ds.Tables[0].Rows[i].getString("BET_COUNT");
                        ret.CREATED_DATE= ds.Tables[0].Rows[i].getString("CRT_DATE");
                        ret.UPDATED_DATE = ds.Tables[0].Rows[i].getString("UPD_DATE");
                        ret.GAME_NAME = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.SO_SUB = ds.Tables[0].Rows[i].getString("CNT_SUB");
                        ret.SO_TIEN_BET = ds.Tables[0].Rows[i].getString("MONEY");
                        ret.PR_SUB = ds.Tables[0].Rows[i].getString("PR_SUB");

                        // The total is copied only when the procedure returned the column, so a
                        // page result without it still maps.
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Returns winning-ticket rows for a game, msisdn and subId within tungay/denngay through
        /// balanceDataAccess.cmsGetTicketWin, paged by v_rowsOnPage and v_seqPage. Each row gets 25
        /// fixed members plus an optional total_row. Most of those members sit under keys that
        /// differ from the columns, for example MATCH_ID as kyQuay, BET_DATE as ngayDatCuoc and
        /// WIN_MONEY_REAL as soTienTraThuong.
        /// </summary>
        public static List<Object> cmsGetTicketWin(string gameId, string msisdn, string subId, string tungay, string denngay, string v_rowsOnPage, string v_seqPage)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsGetTicketWin(gameId, msisdn, subId, tungay, denngay, v_rowsOnPage, v_seqPage);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        // The column is MSISDN in upper case here, while the key is lower-case
                        // msisdn, matching the key name used by cmsSearchMsisdn.
                        ret.msisdn = ds.Tables[0].Rows[i].getString("MSISDN");
                        ret.createdDate = ds.Tables[0].Rows[i].getString("CRT_DATE");
                        ret.tenGame = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.kyQuay = ds.Tables[0].Rows[i].getString("MATCH_ID");
                        ret.ngayDatCuoc = ds.Tables[0].Rows[i].getString("BET_DATE");
                        ret.ngayVoXo = ds.Tables[0].Rows[i].getString("ISSUE_DATE");
                        ret.soVe = ds.Tables[0].Rows[i].getString("BET_COUNT");
                        ret.tienBet = ds.Tables[0].Rows[i].getString("MONEY");
                        ret.cacLoaiVe = ds.Tables[0].Rows[i].getString("TICKET_TYPE");
                        ret.soVeTrung = ds.Tables[0].Rows[i].getString("WIN_COUNT");
                        ret.cacLoaiCatPhat = ds.Tables[0].Rows[i].getString("WIN_PRIZE_INFO");
                        ret.soTienTrung = ds.Tables[0].Rows[i].getString("WIN_MONEY");
                        ret.soPR = ds.Tables[0].Rows[i].getString("PR_RECEIVE");
                        ret.soTienPr = ds.Tables[0].Rows[i].getString("PR_MONEY");
                        ret.soTienDuKien = ds.Tables[0].Rows[i].getString("MONEY_ESTI");
                        ret.soTienTraThuong = ds.Tables[0].Rows[i].getString("WIN_MONEY_REAL");
                        ret.traThuong = ds.Tables[0].Rows[i].getString("PRIZE");
                        ret.ghiChu = ds.Tables[0].Rows[i].getString("NOTE");
                        ret.status = ds.Tables[0].Rows[i].getString("STATUS");
                        ret.randomId = ds.Tables[0].Rows[i].getString("RANDOM_ID");
                        ret.channel = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.upStatus = ds.Tables[0].Rows[i].getString("UP_STATUS");
                        ret.subId = ds.Tables[0].Rows[i].getString("SUB_ID");

                        // The paging total is optional, as in the other paged mappers.
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Calls balanceDataAccess.cmsGetTraficTotal with gameId and the tungay/denngay pair and no
        /// paging arguments. Each row carries the TRUM column under the key msisdn and MATCH_ID
        /// under createdDate, so consumers must read those keys to get those two columns.
        /// </summary>
        public static List<Object> cmsGetTraficTotal(string gameId, string tungay, string denngay)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsGetTraficTotal(gameId, tungay, denngay);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        // The key names here do not follow the column names. Changing either side
                        // breaks consumers that read msisdn and createdDate from this result.
                        ret.msisdn = ds.Tables[0].Rows[i].getString("TRUM");
                        ret.createdDate = ds.Tables[0].Rows[i].getString("MATCH_ID");

                        // total_row is still checked for, even though this call sends no paging
                        // arguments. The key appears only if the procedure returns it.
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Fetches ranked rows through balanceDataAccess.cmsGetTop. type and row go to the
        /// procedure's v_type and v_total_row parameters, and v_rowsOnPage/v_seqPage page the
        /// result. The members match cmsGetTicketWin, except that MATCH_ID keeps its own name
        /// instead of becoming kyQuay and the KY and CUOC columns are added. Code shared between
        /// the two result shapes must allow for those differences.
        /// </summary>
        public static List<Object> cmsGetTop(string gameId, string tungay, string denngay, string type, string row, string v_rowsOnPage, string v_seqPage)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsGetTop(gameId, tungay, denngay, type, row, v_rowsOnPage, v_seqPage);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.msisdn = ds.Tables[0].Rows[i].getString("MSISDN");
                        ret.createdDate = ds.Tables[0].Rows[i].getString("CRT_DATE");
                        ret.tenGame = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.MATCH_ID = ds.Tables[0].Rows[i].getString("MATCH_ID");
                        ret.ngayDatCuoc = ds.Tables[0].Rows[i].getString("BET_DATE");
                        ret.ngayVoXo = ds.Tables[0].Rows[i].getString("ISSUE_DATE");
                        // KY and CUOC are copied under their own column names and appear only in
                        // this method's output.
                        ret.KY = ds.Tables[0].Rows[i].getString("KY");
                        ret.CUOC = ds.Tables[0].Rows[i].getString("CUOC");
                        ret.soVe = ds.Tables[0].Rows[i].getString("BET_COUNT");
                        ret.tienBet = ds.Tables[0].Rows[i].getString("MONEY");
                        ret.cacLoaiVe = ds.Tables[0].Rows[i].getString("TICKET_TYPE");
                        ret.soVeTrung = ds.Tables[0].Rows[i].getString("WIN_COUNT");
                        ret.cacLoaiCatPhat = ds.Tables[0].Rows[i].getString("WIN_PRIZE_INFO");
                        ret.soTienTrung = ds.Tables[0].Rows[i].getString("WIN_MONEY");
                        ret.soPR = ds.Tables[0].Rows[i].getString("PR_RECEIVE");
                        ret.soTienPr = ds.Tables[0].Rows[i].getString("PR_MONEY");
                        ret.soTienDuKien = ds.Tables[0].Rows[i].getString("MONEY_ESTI");
                        ret.soTienTraThuong = ds.Tables[0].Rows[i].getString("WIN_MONEY_REAL");
                        ret.traThuong = ds.Tables[0].Rows[i].getString("PRIZE");
                        ret.ghiChu = ds.Tables[0].Rows[i].getString("NOTE");
                        ret.status = ds.Tables[0].Rows[i].getString("STATUS");
                        ret.randomId = ds.Tables[0].Rows[i].getString("RANDOM_ID");
                        ret.channel = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.upStatus = ds.Tables[0].Rows[i].getString("UP_STATUS");
                        ret.subId = ds.Tables[0].Rows[i].getString("SUB_ID");

                        // The optional paging total, as elsewhere.
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Sends a result, a status and a note for one v_randomId, on behalf of v_users, through
        /// balanceDataAccess.lkpw_result_update, and returns the procedure's code/message rows.
        /// Nothing here removes duplicates or checks arguments, so every call reaches the
        /// procedure.
        /// </summary>
        public static List<Object> lkpw_result_update(string v_randomId, string v_users, string v_result, string v_status, string v_note)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.lkpw_result_update(v_randomId, v_users, v_result, v_status, v_note);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Reads history rows for a v_randomId through balanceDataAccess.lkpw_result_get_his. The
        /// column names in this result are already camel-case (createdDate, updatedDate, username)
        /// and are copied unchanged. The key v_status keeps its prefix. No total_row is read, so
        /// this list is not paged here.
        /// </summary>
        public static List<Object> lkpw_result_get_his(string v_randomId, string v_users)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.lkpw_result_get_his(v_randomId, v_users);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        // The key is v_status, not status, because it takes the column name as it
                        // stands.
                        ret.v_status = ds.Tables[0].Rows[i].getString("v_status");
                        ret.createdDate= ds.Tables[0].Rows[i].getString("createdDate");
                        ret.updatedDate = ds.Tables[0].Rows[i].getString("updatedDate");
                        ret.note = ds.Tables[0].Rows[i].getString("note");
                        ret.username = ds.Tables[0].Rows[i].getString("username");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Reports per-subscriber bet and prize totals for a game and date range; the access method
        /// it calls runs the procedure report_get_total_by_day. totalRow and seqRow fill the same
        /// procedure slots that other methods fill with v_rowsOnPage and v_seqPage.
        /// </summary>
        public static List<Object> report_get_total_trafic( string v_gameId, string v_fromDate, string v_toDate, string totalRow, string seqRow)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.report_get_total_trafic(v_gameId, v_fromDate, v_toDate,totalRow,seqRow);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        // Keys in this method keep the database column names unchanged, unlike the
                        // renaming mappers above.
                        ret.GAME_ID = ds.Tables[0].Rows[i].getString("GAME_ID");
                        ret.GAME_NAME = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.MSISDN = ds.Tables[0].Rows[i].getString("MSISDN");
                        ret.SUB_ID = ds.Tables[0].Rows[i].getString("SUB_ID");
                        ret.BET_COUNT = ds.Tables[0].Rows[i].getString("BET_COUNT");
                        ret.MONEY = ds.Tables[0].Rows[i].getString("MONEY");
                        ret.PRIZE = ds.Tables[0].Rows[i].getString("PRIZE");
                        ret.WIN_MONEY_REAL = ds.Tables[0].Rows[i].getString("WIN_MONEY_REAL");


                        // Copied only when present, so an unpaged reply still maps.
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Passes v_users, v_gameId, v_name and the date range to balanceDataAccess.export_created
        /// and returns only code and message per reply row. The result holds no id of what was
        /// created unless the procedure places it in message.
        /// </summary>
        public static List<Object> export_created(string v_users, string v_gameId, string v_name, string v_fromDate, string v_toDate)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.export_created(v_users, v_gameId, v_name, v_fromDate, v_toDate);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Sends an action of kind v_type, with a note, for export v_export_id through
        /// balanceDataAccess.export_action, and returns the code/message rows.
        /// </summary>
        public static List<Object> export_action(string v_users, string v_export_id, string v_type, string v_note)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.export_action(v_users, v_export_id, v_type, v_note);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }
        /// <summary>
        /// Pages winner rows for a game and date range through
        /// balanceDataAccess.export_winner_get_data. v_payOnline is forwarded as is, and isPayType
        /// goes to the procedure's v_payType. Keys keep the upper-case column names, the same set
        /// export_winner_get_data_byId produces, so one consumer can handle both results.
        /// </summary>
        public static List<Object> export_winner_get_data(string v_users, string v_gameId, string v_fromDate, string v_toDate, string v_payOnline, string v_rowsOnPage, string v_seqPage,string isPayType)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.export_winner_get_data(v_users, v_gameId, v_fromDate, v_toDate, v_payOnline, v_rowsOnPage, v_seqPage, isPayType);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        // RANDOM_ID and BET_ID are carried through so that rows in this list can
                        // be matched to the ids used by the other calls.
                        ret.RANDOM_ID = ds.Tables[0].Rows[i].getString("RANDOM_ID");
                        ret.BET_ID = ds.Tables[0].Rows[i].getString("BET_ID");
                        ret.MSISDN = ds.Tables[0].Rows[i].getString("MSISDN");  
                        ret.SUB_ID = ds.Tables[0].Rows[i].getString("SUB_ID");  
                        ret.MATCH_ID = ds.Tables[0].Rows[i].getString("MATCH_ID");  
                        ret.ISSUE_DATE = ds.Tables[0].Rows[i].getString("ISSUE_DATE");  
                        ret.BET_DATE = ds.Tables[0].Rows[i].getString("BET_DATE");  
                        ret.MONEY = ds.Tables[0].Rows[i].getString("MONEY");  
                        ret.BETS = ds.Tables[0].Rows[i].getString("BETS");  
                        ret.TICKET = ds.Tables[0].Rows[i].getString("TICKET");  
                        ret.WIN_COUNT = ds.Tables[0].Rows[i].getString("WIN_COUNT");  
                        ret.WIN_PRIZE_INFO = ds.Tables[0].Rows[i].getString("WIN_PRIZE_INFO");  
                        ret.WIN_MONEY = ds.Tables[0].Rows[i].getString("WIN_MONEY");  
                        ret.PR_RECEIVE = ds.Tables[0].Rows[i].getString("PR_RECEIVE");
                        ret.PR_MONEY = ds.Tables[0].Rows[i].getString("PR_MONEY");  
                        ret.MONEY_ESTI = ds.Tables[0].Rows[i].getString("MONEY_ESTI");  
                        ret.WIN_MONEY_REAL = ds.Tables[0].Rows[i].getString("WIN_MONEY_REAL");  
                        ret.PRIZE = ds.Tables[0].Rows[i].getString("PRIZE");  
                        ret.NOTE = ds.Tables[0].Rows[i].getString("NOTE");  
                        ret.STATUS = ds.Tables[0].Rows[i].getString("STATUS");  
                        ret.DEVICE = ds.Tables[0].Rows[i].getString("DEVICE");  
                        ret.WIN_MONEY = ds.Tables[0].Rows[i].getString("WIN_MONEY");  
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");  
                        ret.CRT_DATE = ds.Tables[0].Rows[i].getString("CRT_DATE");
                        ret.SEND_TICKET = ds.Tables[0].Rows[i].getString("SEND_TICKET");
                        ret.SEND_PRIZE_PR = ds.Tables[0].Rows[i].getString("SEND_PRIZE_PR");
                        ret.PAY_METHOD = ds.Tables[0].Rows[i].getString("PAY_METHOD");
                        ret.UP_STATUS = ds.Tables[0].Rows[i].getString("UP_STATUS");
                        ret.PAY_STATUS = ds.Tables[0].Rows[i].getString("PAY_STATUS");
                        
                        // total_row is read without the column check used elsewhere, so this
                        // procedure's cursor is expected to include it on every row.
                        ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Pages the winner rows linked to an export id, with v_type forwarded, through
        /// balanceDataAccess.export_winner_get_data_byId. The per-row mapping is identical to
        /// export_winner_get_data, so both lists have the same keys.
        /// </summary>
        public static List<Object> export_winner_get_data_byId(string v_export_id, string v_users, string v_type, string v_rowsOnPage, string v_seqPage)
        {

            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.export_winner_get_data_byId(v_export_id, v_users, v_type, v_rowsOnPage, v_seqPage);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.RANDOM_ID = ds.Tables[0].Rows[i].getString("RANDOM_ID");
                        ret.BET_ID = ds.Tables[0].Rows[i].getString("BET_ID");
                        ret.MSISDN = ds.Tables[0].Rows[i].getString("MSISDN");
                        ret.SUB_ID = ds.Tables[0].Rows[i].getString("SUB_ID");
                        ret.MATCH_ID = ds.Tables[0].Rows[i].getString("MATCH_ID");
                        ret.ISSUE_DATE = ds.Tables[0].Rows[i].getString("ISSUE_DATE");
                        ret.BET_DATE = ds.Tables[0].Rows[i].getString("BET_DATE");
                        ret.MONEY = ds.Tables[0].Rows[i].getString("MONEY");
                        ret.BETS = ds.Tables[0].Rows[i].getString("BETS");
                        ret.TICKET = ds.Tables[0].Rows[i].getString("TICKET");
                        ret.WIN_COUNT = ds.Tables[0].Rows[i].getString("WIN_COUNT");
                        ret.WIN_PRIZE_INFO = ds.Tables[0].Rows[i].getString("WIN_PRIZE_INFO");
                        ret.WIN_MONEY = ds.Tables[0].Rows[i].getString("WIN_MONEY");
                        ret.PR_RECEIVE = ds.Tables[0].Rows[i].getString("PR_RECEIVE");
                        ret.PR_MONEY = ds.Tables[0].Rows[i].getString("PR_MONEY");
                        ret.MONEY_ESTI = ds.Tables[0].Rows[i].getString("MONEY_ESTI");
                        ret.WIN_MONEY_REAL = ds.Tables[0].Rows[i].getString("WIN_MONEY_REAL");
                        ret.PRIZE = ds.Tables[0].Rows[i].getString("PRIZE");
                        ret.NOTE = ds.Tables[0].Rows[i].getString("NOTE");
                        ret.STATUS = ds.Tables[0].Rows[i].getString("STATUS");
                        ret.DEVICE = ds.Tables[0].Rows[i].getString("DEVICE");
                        ret.WIN_MONEY = ds.Tables[0].Rows[i].getString("WIN_MONEY");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.CRT_DATE = ds.Tables[0].Rows[i].getString("CRT_DATE");
                        ret.SEND_TICKET = ds.Tables[0].Rows[i].getString("SEND_TICKET");
                        ret.SEND_PRIZE_PR = ds.Tables[0].Rows[i].getString("SEND_PRIZE_PR");
                        ret.PAY_METHOD = ds.Tables[0].Rows[i].getString("PAY_METHOD");
                        ret.UP_STATUS = ds.Tables[0].Rows[i].getString("UP_STATUS");
                        ret.PAY_STATUS = ds.Tables[0].Rows[i].getString("PAY_STATUS");
                        
                        // As in export_winner_get_data, total_row is read unconditionally, so the
                        // cursor is expected to carry it.
                        ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Reads history rows of one export through balanceDataAccess.export_get_his. Several keys
        /// are renamed: EXPORT_ID becomes MA_HTHONG, NAME becomes NAME_HTHONG, NOTE becomes
        /// GHI_CHU, and TOTAL, TOTAL_MSISDN and TOTAL_MONEY become SO_GIAO_DICH, SO_MSISDN and
        /// SO_TIEN. Unlike export_get_list, TO_DATE is not copied and no total_row is read.
        /// </summary>
        public static List<Object> export_get_his(string v_export_id, string v_users)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.export_get_his(v_export_id, v_users );
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.MA_HTHONG = ds.Tables[0].Rows[i].getString("EXPORT_ID");
                        ret.CREATED_DATE = ds.Tables[0].Rows[i].getString("CREATED_DATE");
                        ret.CREATED_BY = ds.Tables[0].Rows[i].getString("CREATED_BY");
                        ret.UPDATED_DATE = ds.Tables[0].Rows[i].getString("UPDATED_DATE");
                        ret.GAME = ds.Tables[0].Rows[i].getString("GAME");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.NAME_HTHONG = ds.Tables[0].Rows[i].getString("NAME");
                        ret.FROM_DATE = ds.Tables[0].Rows[i].getString("FROM_DATE");
                        ret.GHI_CHU = ds.Tables[0].Rows[i].getString("NOTE");
                        ret.SO_GIAO_DICH = ds.Tables[0].Rows[i].getString("TOTAL");
                        ret.SO_MSISDN = ds.Tables[0].Rows[i].getString("TOTAL_MSISDN");
                        ret.SO_TIEN = ds.Tables[0].Rows[i].getString("TOTAL_MONEY");
                        ret.STATUS = ds.Tables[0].Rows[i].getString("STATUS");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }
        /// <summary>
        /// Lists exports matching a game, date range, status and exportId through
        /// balanceDataAccess.export_get_list, paged by v_rowsOnPage and v_seqPage. It shares the
        /// MA_HTHONG, SO_GIAO_DICH, SO_MSISDN, SO_TIEN and GHI_CHU renames with export_get_his. It
        /// differs by keeping NAME as NAME and adding TO_DATE.
        /// </summary>
        public static List<Object> export_get_list(string v_users, string v_gameId, string v_fromDate, string v_toDate, string v_rowsOnPage, string v_seqPage, string v_status,string exportId)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.export_get_list(v_users, v_gameId, v_fromDate, v_toDate, v_rowsOnPage, v_seqPage, v_status ,exportId);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.MA_HTHONG = ds.Tables[0].Rows[i].getString("EXPORT_ID");
                        ret.CREATED_DATE= ds.Tables[0].Rows[i].getString("CREATED_DATE");
                        ret.CREATED_BY = ds.Tables[0].Rows[i].getString("CREATED_BY");
                        ret.UPDATED_DATE = ds.Tables[0].Rows[i].getString("UPDATED_DATE");
                        ret.NAME = ds.Tables[0].Rows[i].getString("NAME");
                        ret.FROM_DATE = ds.Tables[0].Rows[i].getString("FROM_DATE");
                        ret.TO_DATE = ds.Tables[0].Rows[i].getString("TO_DATE");
                        ret.GAME = ds.Tables[0].Rows[i].getString("GAME");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.SO_GIAO_DICH = ds.Tables[0].Rows[i].getString("TOTAL");
                        ret.SO_MSISDN = ds.Tables[0].Rows[i].getString("TOTAL_MSISDN");
                        ret.SO_TIEN = ds.Tables[0].Rows[i].getString("TOTAL_MONEY");
                        ret.GHI_CHU = ds.Tables[0].Rows[i].getString("NOTE");
                        ret.STATUS = ds.Tables[0].Rows[i].getString("STATUS");
                        // This total_row read is unguarded, so the procedure is expected to return
                        // the column with every row.
                        ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Pages blacklist entries filtered by msisdn and a date range through
        /// balanceDataAccess.blackList_get_list, which runs the blacklist_get_data procedure. Keys
        /// keep the column names, and total_row is added only when present.
        /// </summary>
        public static List<Object> blackList_get_list(string v_users, string v_msisdn, string v_fromDate, string v_toDate, string v_rowsOnPage, string v_seqPage)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.blackList_get_list(v_users, v_msisdn, v_fromDate, v_toDate, v_rowsOnPage, v_seqPage);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.MSISDN = ds.Tables[0].Rows[i].getString("MSISDN");
                        ret.CREATED_DATE = ds.Tables[0].Rows[i].getString("CREATED_DATE");
                        ret.CREATED_BY = ds.Tables[0].Rows[i].getString("CREATED_BY");
                        ret.UPDATED_DATE = ds.Tables[0].Rows[i].getString("UPDATED_DATE");
                        ret.IS_LOCK = ds.Tables[0].Rows[i].getString("IS_LOCK");
                        ret.UPDATED_BY = ds.Tables[0].Rows[i].getString("UPDATED_BY");
                        ret.NOTE = ds.Tables[0].Rows[i].getString("NOTE");
                        if (ds.Tables[0].Columns.Contains("total_row"))
                        {
                            ret.total_row = ds.Tables[0].Rows[i].getString("total_row");
                        }
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }
        /// <summary>
        /// Reads parameter rows for a channel, group code and code through
        /// balanceDataAccess.param_get_list. Each object carries PARAM_ID, VALUES, NOTE and six
        /// DATASOURCE0 to DATASOURCE5 columns. By name, these line up with param_update's id,
        /// values, note and ds0 to ds5 arguments.
        /// </summary>
        public static List<Object> param_get_list(string channel, string codeGroup, string code)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.param_get_list(channel, codeGroup, code);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.PARAM_ID = ds.Tables[0].Rows[i].getString("PARAM_ID");
                        ret.PARAM_CODE = ds.Tables[0].Rows[i].getString("PARAM_CODE");
                        ret.PARAM_GROUP_CODE = ds.Tables[0].Rows[i].getString("PARAM_GROUP_CODE");
                        ret.PARAM_GROUP_NAME = ds.Tables[0].Rows[i].getString("PARAM_GROUP_NAME");
                        ret.NAME = ds.Tables[0].Rows[i].getString("NAME");
                        ret.VALUES = ds.Tables[0].Rows[i].getString("VALUES");
                        ret.NOTE = ds.Tables[0].Rows[i].getString("NOTE");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.DATASOURCE0 = ds.Tables[0].Rows[i].getString("DATASOURCE0");
                        ret.DATASOURCE1 = ds.Tables[0].Rows[i].getString("DATASOURCE1");
                        ret.DATASOURCE2 = ds.Tables[0].Rows[i].getString("DATASOURCE2");
                        ret.DATASOURCE3 = ds.Tables[0].Rows[i].getString("DATASOURCE3");
                        ret.DATASOURCE4 = ds.Tables[0].Rows[i].getString("DATASOURCE4");
                        ret.DATASOURCE5 = ds.Tables[0].Rows[i].getString("DATASOURCE5");

                        // No total_row is read, so this list is not paged.
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Sends the values, the note and six data-source strings for the given id through
        /// balanceDataAccess.param_update, and returns the code/message rows. All nine strings go
        /// to the procedure in the order given here.
        /// </summary>
        public static List<Object> param_update(string id, string values, string note , 
                                                string ds0, string ds1, string ds2, string ds3, string ds4, string ds5)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.param_update(id, values, note, ds0, ds1, ds2, ds3, ds4, ds5);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Forwards channel, serviceId, gameId and a date range to
        /// balanceDataAccess.cmsDoanhThuTongHop and returns one object per row with CHANNEL,
        /// GAME_ID and DT. gamefromDate is sent as the procedure's v_fromDate. No paging arguments
        /// exist for this report.
        /// </summary>
        public static List<Object> cmsDoanhThuTongHop(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsDoanhThuTongHop(channel, serviceId, gameId, gamefromDate, toDate);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.GAME_ID = ds.Tables[0].Rows[i].getString("GAME_ID");
                        // No arithmetic happens here, so any totals must come ready-made from the
                        // procedure.
                        ret.DT = ds.Tables[0].Rows[i].getString("DT");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Uses the same five filters as cmsDoanhThuTongHop but calls a different procedure. Each
        /// row adds GAME_NAME, MATCH_ID, ISSUE_RESULT and the SO_VE_CUOC and SO_VE_CUOC_DAY values
        /// to DT. It is unpaged, like the other four reports at the end of this class.
        /// </summary>
        public static List<Object> cmsDoanhThuChiTiet(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsDoanhThuChiTiet(channel, serviceId, gameId, gamefromDate, toDate);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.GAME_ID = ds.Tables[0].Rows[i].getString("GAME_ID");
                        ret.GAME_NAME = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.MATCH_ID = ds.Tables[0].Rows[i].getString("MATCH_ID");
                        ret.ISSUE_RESULT = ds.Tables[0].Rows[i].getString("ISSUE_RESULT");
                        ret.DT = ds.Tables[0].Rows[i].getString("DT");
                        ret.SO_VE_CUOC = ds.Tables[0].Rows[i].getString("SO_VE_CUOC");
                        ret.SO_VE_CUOC_DAY = ds.Tables[0].Rows[i].getString("SO_VE_CUOC_DAY");

                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Uses the same five filters through balanceDataAccess.cmsTraThuongTongHop, and each row
        /// carries GAME_ID, CHANNEL and TIEN_TRA_THUONG.
        /// </summary>
        public static List<Object> cmsTraThuongTongHop(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsTraThuongTongHop(channel, serviceId, gameId, gamefromDate, toDate);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.GAME_ID = ds.Tables[0].Rows[i].getString("GAME_ID");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.TIEN_TRA_THUONG = ds.Tables[0].Rows[i].getString("TIEN_TRA_THUONG");
                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Uses the same five filters through balanceDataAccess.cmsTraThuongChiTiet. Each row adds
        /// GAME_NAME, MATCH_ID and ISSUE_RESULT to TIEN_TRA_THUONG, giving the same key set as
        /// cmsDoanhThuChiTiet with TIEN_TRA_THUONG in place of the DT and SO_VE_CUOC fields.
        /// </summary>
        public static List<Object> cmsTraThuongChiTiet(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsTraThuongChiTiet(channel, serviceId, gameId, gamefromDate, toDate);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.GAME_ID = ds.Tables[0].Rows[i].getString("GAME_ID");
                        ret.GAME_NAME = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.MATCH_ID = ds.Tables[0].Rows[i].getString("MATCH_ID");
                        ret.ISSUE_RESULT = ds.Tables[0].Rows[i].getString("ISSUE_RESULT");
                        ret.TIEN_TRA_THUONG = ds.Tables[0].Rows[i].getString("TIEN_TRA_THUONG");

                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Uses the same five filters through balanceDataAccess.cmsTongHopTheoKyQuay. Per MATCH_ID
        /// row it carries DT, as in the cmsDoanhThu methods, and TIEN_TRA_THUONG, as in the
        /// cmsTraThuong methods, together with SO_VE_CUOC.
        /// </summary>
        public static List<Object> cmsTongHopTheoKyQuay(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            List<Object> lstRet = new List<Object>();
            DataSet ds = balanceDataAccess.cmsTongHopTheoKyQuay(channel, serviceId, gameId, gamefromDate, toDate);
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dynamic ret = new ExpandoObject();
                        ret.code = ds.Tables[0].Rows[i].getString("code");
                        ret.message = ds.Tables[0].Rows[i].getString("message");
                        ret.GAME_ID = ds.Tables[0].Rows[i].getString("GAME_ID");
                        ret.GAME_NAME = ds.Tables[0].Rows[i].getString("GAME_NAME");
                        ret.CHANNEL = ds.Tables[0].Rows[i].getString("CHANNEL");
                        ret.MATCH_ID = ds.Tables[0].Rows[i].getString("MATCH_ID");
                        ret.ISSUE_RESULT = ds.Tables[0].Rows[i].getString("ISSUE_RESULT");
                        ret.DT = ds.Tables[0].Rows[i].getString("DT");
                        ret.TIEN_TRA_THUONG = ds.Tables[0].Rows[i].getString("TIEN_TRA_THUONG");
                        ret.SO_VE_CUOC = ds.Tables[0].Rows[i].getString("SO_VE_CUOC");

                        lstRet.Add(ret);
                    }
                }
            }
            return lstRet;
        }
    }
}
