/*
 * Wraps stored procedures of the Oracle package LOTO_CMS_PKG. Each query or update method builds
 * an ordered OracleParameter array: string inputs typed NVarchar2, then a RefCursor output named
 * P_RESULT. It fills the inputs by index and passes the package-qualified name and the array to
 * DataAccess.getDataFromProcedure, returning whatever DataSet that call produces. The two bulk
 * methods open a pooled connection themselves and use ODP.NET array binding to run a caller-named
 * procedure once per row inside one ReadCommitted transaction. Nothing is kept between calls;
 * every method is static and builds fresh parameters each time.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace ResfullApi.Models.bet
{
    /// <summary>
    /// Has no fields. Every value, including page sizes, page numbers, dates and flags, reaches the
    /// database as text. The caller must format these in the way the called procedure parses them,
    /// since no conversion or validation happens here.
    /// </summary>
    public class balanceDataAccess
    {
        /// <summary>
        /// Sends eleven filter and paging strings to LOTO_CMS_PKG.get_list_term. It returns the
        /// DataSet from getDataFromProcedure. No try/catch exists here, so any error from that call
        /// goes straight to the caller.
        /// </summary>
        public static DataSet getListTerm(string v_users, string v_gameId, string v_serviceId, string v_channel, string v_language, string v_fromDate, string v_toDate, string v_status, string v_rowsOnPage, string v_seqPage, string v_id)
        {
            String p_sql = "";
            // The package prefix is part of the name; the string is a procedure name, not SQL
            // text, and is handed on unchanged.
            p_sql = "LOTO_CMS_PKG.get_list_term";
            // The array order and the par[i] assignments below must stay in step. Values are
            // placed by index, so inserting or moving an entry without shifting the indexes would
            // put every later value into the wrong argument. P_RESULT stays last.
            OracleParameter[] par = new OracleParameter[]
            {
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                new OracleParameter("v_channel", OracleDbType.NVarchar2),
                new OracleParameter("v_language", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                new OracleParameter("v_status", OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("v_id", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            // Index 11 (P_RESULT) is left without a value because it is output only; the ten
            // assignments after this one cover indexes 1 to 10 in the same order as the array.
            par[0].Value = v_users;
            par[1].Value = v_gameId;
            par[2].Value = v_serviceId;
            par[3].Value = v_channel;
            par[4].Value = v_language;
            par[5].Value = v_fromDate;
            par[6].Value = v_toDate;
            par[7].Value = v_status;
            par[8].Value = v_rowsOnPage;
            par[9].Value = v_seqPage;
            par[10].Value = v_id;
            // Every wrapper in this class passes an empty string as the second argument and hands
            // back the resulting DataSet without inspecting it.
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Passes the v_randomId key, the acting user, a new result, a status and a note to
        /// LOTO_CMS_PKG.lkpw_result_update. Even this update returns a DataSet, because the
        /// procedure also declares the P_RESULT cursor output.
        /// </summary>
        public static DataSet lkpw_result_update(string v_randomId, string v_users, string v_result, string v_status, string v_note)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.lkpw_result_update";
            // Five inputs then the cursor; indexes 0 to 4 below match this order exactly.
            OracleParameter[] par = new OracleParameter[]
            {
                 new OracleParameter("v_randomId", OracleDbType.NVarchar2),
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_result", OracleDbType.NVarchar2),
                new OracleParameter("v_status", OracleDbType.NVarchar2),
                new OracleParameter("v_note", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_randomId;
            par[1].Value = v_users;
            par[2].Value = v_result;
            par[3].Value = v_status;
            par[4].Value = v_note;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Passes only the v_randomId key and the user to LOTO_CMS_PKG.lkpw_result_get_his and
        /// returns its DataSet. Argument order is randomId first, user second.
        /// </summary>
        public static DataSet lkpw_result_get_his(string v_randomId, string v_users)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.lkpw_result_get_his";
            OracleParameter[] par = new OracleParameter[]
            {
                 new OracleParameter("v_randomId", OracleDbType.NVarchar2),
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_randomId;
            par[1].Value = v_users;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// The procedure invoked is LOTO_CMS_PKG.report_get_total_by_day. The caller's totalRow and
        /// seqRow are bound to the procedure arguments named v_rowsOnPage and v_seqPage. So
        /// totalRow arrives where the other paged methods send their page size.
        /// </summary>
        public static DataSet report_get_total_trafic( string v_gameId, string v_fromDate, string v_toDate, string totalRow ,string seqRow)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.report_get_total_by_day";
            OracleParameter[] par = new OracleParameter[]
            {
                 new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_gameId;
            par[1].Value = v_fromDate;
            par[2].Value = v_toDate;
            // totalRow goes to index 3 (v_rowsOnPage) and seqRow to index 4 (v_seqPage). Swapping
            // these two arguments at a call site would swap page size and page number.
            par[3].Value = totalRow;
            par[4].Value = seqRow;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.report_lock_stats_get with a subscriber id and an msisdn, in that
        /// order. Despite the method's name, no other procedure is involved.
        /// </summary>
        public static DataSet cmsSearMsisdn(string v_subId,string v_msisdn)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.report_lock_stats_get";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_subId", OracleDbType.NVarchar2),
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_subId;
            par[1].Value = v_msisdn;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Passes subId, msisdn, acting user, an isLock flag as text and a note to
        /// LOTO_CMS_PKG.report_lock_by_msisdn. How the flag's text is read is decided by the
        /// procedure, not here.
        /// </summary>
        public static DataSet cmsLockByMsisdn(string v_subId, string v_msisdn,string users, string isLock, string note)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.report_lock_by_msisdn";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_subId", OracleDbType.NVarchar2),
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_isLock", OracleDbType.NVarchar2),
                new OracleParameter("v_note", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            // The method parameters users, isLock and note are bound to v_users, v_isLock and
            // v_note at indexes 2 to 4.
            par[0].Value = v_subId;
            par[1].Value = v_msisdn;
            par[2].Value = users;
            par[3].Value = isLock;
            par[4].Value = note;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Paged query on LOTO_CMS_PKG.report_ticket_get_info. The two date-range strings tungay
        /// and denngay are bound as v_tungay and v_denngay between the msisdn and the paging pair.
        /// </summary>
        public static DataSet cmsGetInfoTicket(string gameId,string msisdn, string tungay, string denngay,string v_rowsOnPage, string v_seqPage)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.report_ticket_get_info";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                new OracleParameter("v_tungay", OracleDbType.NVarchar2),
                new OracleParameter("v_denngay", OracleDbType.NVarchar2),

                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            // Six inputs fill indexes 0 to 5 in declaration order; index 6 is the cursor.
            par[0].Value = gameId;
            par[1].Value = msisdn;
            par[2].Value = tungay;
            par[3].Value = denngay;
            par[4].Value = v_rowsOnPage;
            par[5].Value = v_seqPage;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Same shape as cmsGetInfoTicket plus subId. subId sits at index 2, between msisdn and
        /// tungay, so the two methods' argument lists are not interchangeable past the second
        /// position.
        /// </summary>
        public static DataSet cmsGetTicketWin(string gameId, string msisdn, string subId, string tungay, string denngay, string v_rowsOnPage, string v_seqPage)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.report_ticket_get_win";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                new OracleParameter("v_subId", OracleDbType.NVarchar2),
                new OracleParameter("v_tungay", OracleDbType.NVarchar2),
                new OracleParameter("v_denngay", OracleDbType.NVarchar2),

                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            // Seven inputs at indexes 0 to 6; P_RESULT at index 7 is the only unset entry.
            par[0].Value = gameId;
            par[1].Value = msisdn;
            par[2].Value = subId;
            par[3].Value = tungay;
            par[4].Value = denngay;
            par[5].Value = v_rowsOnPage;
            par[6].Value = v_seqPage;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }
        /// <summary>
        /// Unpaged query: only a game id and the tungay/denngay pair go to
        /// LOTO_CMS_PKG.report_get_trafic_total.
        /// </summary>
        public static DataSet cmsGetTraficTotal(string gameId, string tungay, string denngay)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.report_get_trafic_total";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_tungay", OracleDbType.NVarchar2),
                new OracleParameter("v_denngay", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = gameId;
            par[1].Value = tungay;
            par[2].Value = denngay;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.report_get_top. The argument row is bound to v_total_row, a separate
        /// value from the page size v_rowsOnPage and page number v_seqPage that follow it. type is
        /// bound to v_type.
        /// </summary>
        public static DataSet cmsGetTop(string gameId, string tungay, string denngay, string type, string row, string v_rowsOnPage, string v_seqPage)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.report_get_top";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_tungay", OracleDbType.NVarchar2),
                new OracleParameter("v_denngay", OracleDbType.NVarchar2),
                new OracleParameter("v_type", OracleDbType.NVarchar2),
                new OracleParameter("v_total_row", OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = gameId;
            par[1].Value = tungay;
            par[2].Value = denngay;
            par[3].Value = type;
            // row goes to index 4 (v_total_row) and v_rowsOnPage to index 5. With row "10", page
            // size "5" and page "2", the procedure receives those three strings in that order.
            par[4].Value = row;
            par[5].Value = v_rowsOnPage;
            par[6].Value = v_seqPage;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }



        /// <summary>
        /// Sends user, game id, a name and a date range to LOTO_CMS_PKG.export_created and returns
        /// the DataSet the procedure answers with through P_RESULT.
        /// </summary>
        public static DataSet export_created(string v_users, string v_gameId, string v_name, string v_fromDate, string v_toDate)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.export_created";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_name", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),

                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_users;
            par[1].Value = v_gameId;
            par[2].Value = v_name;
            par[3].Value = v_fromDate;
            par[4].Value = v_toDate;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Passes user, export id, a type string and a note to LOTO_CMS_PKG.export_action. The
        /// meaning of v_type values is defined by the procedure.
        /// </summary>
        public static DataSet export_action(string v_users, string v_export_id, string v_type, string v_note)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.export_action";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_export_id", OracleDbType.NVarchar2),
                new OracleParameter("v_type", OracleDbType.NVarchar2),
                new OracleParameter("v_note", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_users;
            par[1].Value = v_export_id;
            par[2].Value = v_type;
            par[3].Value = v_note;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Paged query on LOTO_CMS_PKG.export_winner_get_data. isPayType is the last input and is
        /// bound to the argument named v_payType, after the paging pair rather than next to
        /// v_payOnline.
        /// </summary>
        public static DataSet export_winner_get_data(string v_users,
                                                    string v_gameId,
                                                    string v_fromDate,
                                                    string v_toDate,
                                                    string v_payOnline,
                                                    string v_rowsOnPage,
                                                    string v_seqPage,
                                                    string isPayType)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.export_winner_get_data";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                new OracleParameter("v_payOnline", OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("v_payType", OracleDbType.NVarchar2),

                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_users;
            par[1].Value = v_gameId;
            par[2].Value = v_fromDate;
            par[3].Value = v_toDate;
            par[4].Value = v_payOnline;
            par[5].Value = v_rowsOnPage;
            par[6].Value = v_seqPage;
            // isPayType fills index 7; the cursor at index 8 remains unset.
            par[7].Value = isPayType;

            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }
        /// <summary>
        /// Reads data for one export id from LOTO_CMS_PKG.export_winner_get_data_byId with a type
        /// and paging. The user comes first here.
        /// </summary>
        public static DataSet export_winner_get_data_byId(string v_users,string v_export_id, string v_type, string v_rowsOnPage, string v_seqPage)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.export_winner_get_data_byId";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_export_id", OracleDbType.NVarchar2),
                new OracleParameter("v_type", OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_users;
            par[1].Value = v_export_id;
            par[2].Value = v_type;
            par[3].Value = v_rowsOnPage;
            par[4].Value = v_seqPage;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.export_get_his with the export id first and the user second. This is
        /// the reverse of export_winner_get_data_byId, so callers must follow each method's own
        /// order.
        /// </summary>
        public static DataSet export_get_his(string v_export_id, string v_users)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.export_get_his";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_export_id", OracleDbType.NVarchar2),
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_export_id;
            par[1].Value = v_users;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }


        /// <summary>
        /// Paged list from LOTO_CMS_PKG.export_get_list. Status and exportId come after the paging
        /// pair, at indexes 6 and 7, bound as v_status and v_exportId.
        /// </summary>
        public static DataSet export_get_list(string v_users, string v_gameId, string v_fromDate, string v_toDate, string v_rowsOnPage, string v_seqPage, string v_status,string exportId)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.export_get_list";
            OracleParameter[] par = new OracleParameter[]
            {
                  new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("v_status", OracleDbType.NVarchar2),
                new OracleParameter("v_exportId", OracleDbType.NVarchar2),

                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_users;
            par[1].Value = v_gameId;
            par[2].Value = v_fromDate;
            par[3].Value = v_toDate;
            par[4].Value = v_rowsOnPage;
            par[5].Value = v_seqPage;
            par[6].Value = v_status;
            // exportId fills index 7 (v_exportId); the cursor is index 8.
            par[7].Value = exportId;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }
     
        /// <summary>
        /// Calls LOTO_CMS_PKG.blacklist_get_data; the method name and procedure name differ. Inputs
        /// are user, msisdn, a date range and paging, in that order.
        /// </summary>
        public static DataSet blackList_get_list(string v_users, string v_msisdn, string v_fromDate, string v_toDate, string v_rowsOnPage, string v_seqPage)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.blacklist_get_data";
            OracleParameter[] par = new OracleParameter[]
            {
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = v_users;
            par[1].Value = v_msisdn;
            par[2].Value = v_fromDate;
            par[3].Value = v_toDate;
            par[4].Value = v_rowsOnPage;
            par[5].Value = v_seqPage;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.param_get_list. codeGroup and code are bound to the arguments spelled
        /// v_pram_group_code and v_pram_code; those spellings are the names sent to the database.
        /// </summary>
        public static DataSet param_get_list(string channel, string codeGroup, string code)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.param_get_list";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_channel", OracleDbType.NVarchar2),
                new OracleParameter("v_pram_group_code", OracleDbType.NVarchar2),
                new OracleParameter("v_pram_code", OracleDbType.NVarchar2),
                
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = channel;
            par[1].Value = codeGroup;
            par[2].Value = code;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }


        /// <summary>
        /// Sends an id, a values string, a note and six further strings ds0 to ds5 to
        /// LOTO_CMS_PKG.param_update. All nine are passed through by position with no checks.
        /// </summary>
        public static DataSet param_update(string id, string values, string note,
                                            string ds0, string ds1, string ds2, string ds3, string ds4, string ds5)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.param_update";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_id", OracleDbType.NVarchar2),
                new OracleParameter("v_values", OracleDbType.NVarchar2),
                new OracleParameter("v_note", OracleDbType.NVarchar2),
                new OracleParameter("v_ds0", OracleDbType.NVarchar2),
                new OracleParameter("v_ds1", OracleDbType.NVarchar2),
                new OracleParameter("v_ds2", OracleDbType.NVarchar2),
                new OracleParameter("v_ds3", OracleDbType.NVarchar2),
                new OracleParameter("v_ds4", OracleDbType.NVarchar2),
                new OracleParameter("v_ds5", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)                
            };
            // Indexes 0 to 8 follow the array order; ds0 to ds5 land on v_ds0 to v_ds5 at indexes
            // 3 to 8.
            par[0].Value = id;
            par[1].Value = values;
            par[2].Value = note;
            par[3].Value = ds0;
            par[4].Value = ds1;
            par[5].Value = ds2;
            par[6].Value = ds3;
            par[7].Value = ds4;
            par[8].Value = ds5;
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.baocao_doanhthu_tonghop with channel, serviceId, gameId and a date
        /// range. The argument gamefromDate is bound to v_fromDate. This method and the next four
        /// share an identical parameter list and differ only in the procedure name.
        /// </summary>
        public static DataSet cmsDoanhThuTongHop(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.baocao_doanhthu_tonghop";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_channel", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = channel;
            par[1].Value = serviceId;
            par[2].Value = gameId;
            par[3].Value = gamefromDate;
            par[4].Value = toDate;
           
            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Same inputs as cmsDoanhThuTongHop, sent to LOTO_CMS_PKG.baocao_doanhthu_chitiet.
        /// </summary>
        public static DataSet cmsDoanhThuChiTiet(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.baocao_doanhthu_chitiet";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_channel", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = channel;
            par[1].Value = serviceId;
            par[2].Value = gameId;
            par[3].Value = gamefromDate;
            par[4].Value = toDate;

            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Same five inputs, sent to LOTO_CMS_PKG.baocao_trathuong_tonghop; gamefromDate again
        /// becomes v_fromDate.
        /// </summary>
        public static DataSet cmsTraThuongTongHop(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.baocao_trathuong_tonghop";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_channel", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),

                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = channel;
            par[1].Value = serviceId;
            par[2].Value = gameId;
            par[3].Value = gamefromDate;
            par[4].Value = toDate;

            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Same five inputs, sent to LOTO_CMS_PKG.baocao_trathuong_chitiet.
        /// </summary>
        public static DataSet cmsTraThuongChiTiet(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.baocao_trathuong_chitiet";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_channel", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),

                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = channel;
            par[1].Value = serviceId;
            par[2].Value = gameId;
            par[3].Value = gamefromDate;
            par[4].Value = toDate;

            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }

        /// <summary>
        /// Same five inputs, sent to LOTO_CMS_PKG.baocao_tonghop_kyquay.
        /// </summary>
        public static DataSet cmsTongHopTheoKyQuay(string channel, string serviceId, string gameId, string gamefromDate, string toDate)
        {
            String p_sql = "";
            p_sql = "LOTO_CMS_PKG.baocao_tonghop_kyquay";
            OracleParameter[] par = new OracleParameter[]
            {
                new OracleParameter("v_channel", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                new OracleParameter("v_gameId", OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                new OracleParameter("v_toDate", OracleDbType.NVarchar2),

                new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output)
            };
            par[0].Value = channel;
            par[1].Value = serviceId;
            par[2].Value = gameId;
            par[3].Value = gamefromDate;
            par[4].Value = toDate;

            return DataAccess.getDataFromProcedure(p_sql, "", par);
        }
        /// <summary>
        /// Runs the stored procedure named by sSQL once per row of a column-major table in a single
        /// round trip. dataColumn must hold at least seven lists; each list is one argument's
        /// values and holds as many entries as the first. Index k of every list together forms call
        /// number k.
        /// </summary>
        public static void InsertBulkExport(string sSQL, List<List<string>> dataColumn)
        {
            // Declared outside the try so the finally block can reach it.
            OracleConnection pCon = null;
            try
            {
                // The connection comes from DataAccess and is opened here, not by
                // getDataFromProcedure. This method owns it until the finally block.
                pCon = DataAccess.getPoolingConnection();
                pCon.Open();

                // Every per-row call runs inside this one transaction. Nothing is committed until
                // ExecuteNonQuery has returned for the whole batch.
                OracleTransaction trans = (OracleTransaction)pCon.BeginTransaction(IsolationLevel.ReadCommitted);
                using (OracleCommand cmd = pCon.CreateCommand())
                {
                    cmd.CommandText = sSQL;
                    // sSQL is a procedure name because of this CommandType. With ODP.NET's default
                    // positional binding, the Add order below must match the procedure's argument
                    // order; the parameter names are not used to match.
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Row count comes from the first column only. Example: if dataColumn[0] holds
                    // two export ids, the count is 2. The procedure then runs twice, the second
                    // time with element 1 of each of the seven arrays.
                    cmd.ArrayBindCount = dataColumn[0].Count;
                    cmd.Transaction = trans;

                    // Each column becomes an array value. Size is set from DataAccess.maxLength of
                    // that array, which gives the driver a width for the elements of this
                    // parameter.
                    string[] value = dataColumn[0].ToArray();
                    OracleParameter parameter = new OracleParameter("v_export_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter.Value = value;
                    parameter.Size = DataAccess.maxLength(value);
                    cmd.Parameters.Add(parameter);

                    // Second column, bound as v_winner_id; position 1 in the procedure call.
                    string[] value1 = dataColumn[1].ToArray();
                    OracleParameter parameter1 = new OracleParameter("v_winner_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter1.Value = value1;
                    parameter1.Size = DataAccess.maxLength(value1);
                    cmd.Parameters.Add(parameter1);

                    // Third column, bound as v_msisdn.
                    string[] value2 = dataColumn[2].ToArray();
                    OracleParameter parameter2 = new OracleParameter("v_msisdn", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter2.Value = value2;
                    parameter2.Size = DataAccess.maxLength(value2);
                    cmd.Parameters.Add(parameter2);
                   
                    // Fourth column is sent as text to v_money; any numeric conversion is the
                    // procedure's concern.
                    string[] value3 = dataColumn[3].ToArray();
                    OracleParameter parameter3 = new OracleParameter("v_money", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter3.Value = value3;
                    parameter3.Size = DataAccess.maxLength(value3);
                    cmd.Parameters.Add(parameter3);
                    
                    // Fifth column, bound as v_random_id.
                    string[] value4 = dataColumn[4].ToArray();
                    OracleParameter parameter4 = new OracleParameter("v_random_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter4.Value = value4;
                    parameter4.Size = DataAccess.maxLength(value4);
                    cmd.Parameters.Add(parameter4);
                    
                    // Sixth column, bound as v_bet_id.
                    string[] value5 = dataColumn[5].ToArray();
                    OracleParameter parameter5 = new OracleParameter("v_bet_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter5.Value = value5;
                    parameter5.Size = DataAccess.maxLength(value5);
                    cmd.Parameters.Add(parameter5);
                    
                    // Seventh and last column, bound as v_winner_code. Lists in dataColumn beyond
                    // index 6 are ignored.
                    string[] value6 = dataColumn[6].ToArray();
                    OracleParameter parameter6 = new OracleParameter("v_winner_code", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter6.Value = value6;
                    parameter6.Size = DataAccess.maxLength(value6);
                    cmd.Parameters.Add(parameter6);
                    
                    // One execution covers all ArrayBindCount rows. An error on any row raises an
                    // exception here before Commit is reached.
                    cmd.ExecuteNonQuery();
                    // Reached only when ExecuteNonQuery returns normally, so all rows are
                    // committed together.
                    trans.Commit();
                }
            }
            catch (OracleException e)
            {
                // Only OracleException is caught. It is written to the console and rethrown with
                // its original stack; other exception types pass through without logging.
                Console.WriteLine(e.ToString());
                throw;
            }
            finally
            {
                // Runs on success and failure alike. For a pooled connection, Close hands it back
                // to the pool.
                pCon.Close();
            }
        }
        /// <summary>
        /// Same array-binding pattern as InsertBulkExport, with four columns: v_users, v_msisdn,
        /// v_isLock and v_note. dataColumn needs at least four lists, all as long as the first, and
        /// the procedure named by sSQL runs once per index.
        /// </summary>
        public static void InsertBulkBlack(string sSQL, List<List<string>> dataColumn)
        {
            OracleConnection pCon = null;
            try
            {
                pCon = DataAccess.getPoolingConnection();
                pCon.Open();

                OracleTransaction trans = (OracleTransaction)pCon.BeginTransaction(IsolationLevel.ReadCommitted);
                using (OracleCommand cmd = pCon.CreateCommand())
                {
                    cmd.CommandText = sSQL;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The first column sets the row count. For three msisdns in dataColumn[1],
                    // dataColumn[0] must also hold three user entries.
                    cmd.ArrayBindCount = dataColumn[0].Count;
                    cmd.Transaction = trans;

                    string[] value = dataColumn[0].ToArray();
                    OracleParameter parameter = new OracleParameter("v_users", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter.Value = value;
                    parameter.Size = DataAccess.maxLength(value);
                    cmd.Parameters.Add(parameter);

                    string[] value1 = dataColumn[1].ToArray();
                    OracleParameter parameter1 = new OracleParameter("v_msisdn", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter1.Value = value1;
                    parameter1.Size = DataAccess.maxLength(value1);
                    cmd.Parameters.Add(parameter1);

                    // The lock flag column is sent as text, one element per row, just as
                    // cmsLockByMsisdn sends its single isLock.
                    string[] value2 = dataColumn[2].ToArray();
                    OracleParameter parameter2 = new OracleParameter("v_isLock", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter2.Value = value2;
                    parameter2.Size = DataAccess.maxLength(value2);
                    cmd.Parameters.Add(parameter2);

                    string[] value3 = dataColumn[3].ToArray();
                    OracleParameter parameter3 = new OracleParameter("v_note", OracleDbType.NVarchar2, ParameterDirection.Input);
                    parameter3.Value = value3;
                    parameter3.Size = DataAccess.maxLength(value3);
                    cmd.Parameters.Add(parameter3);

                    // All rows run in one call, and the commit on the next line makes them visible
                    // together.
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                }
             }
            catch (OracleException e)
            {
                // Logs only OracleException and rethrows it unchanged for the caller to handle.
                Console.WriteLine(e.ToString());
                throw;
            }
            finally
            {
                // Closes the connection opened above whether the batch succeeded or failed.
                pCon.Close();
            }
        }
    }
}
