/*
 * Reads operator data from Oracle stored procedures in LOTO_CMS_PKG and maps each cursor row into
 * a typed info object. Every luckyGame method builds its parameter array and hands it to
 * DataAccess.getDataFromProcedure. It then walks table 0 of the returned DataSet, which holds the
 * rows of the P_RESULT cursor. Paging, date and order arguments are passed through as text without
 * checks here. CommonFunc.ReplaceCode strips the letter prefix from a code name to get the digits
 * the API reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using ResfullApi.Models;

namespace ApiProcess.Models.game
{
    public class lotteryCategoryInfo
    {
        [JsonProperty("Game_Id")]
        public string Game_Id { get; set; }
        [JsonProperty("Game_Name")]
        public string Game_Name { get; set; }
        [JsonProperty("Status")]
        public string Status { get; set; }
    }

    public class lotteryBalanceInfo
    {
        [JsonProperty("Member_Code")]
        public string Member_Code { get; set; }
        [JsonProperty("Delivery_Date")]
        public string Delivery_Date { get; set; }
        [JsonProperty("Amount")]
        public long Amount { get; set; }
        [JsonProperty("Current_Amount")]
        public long Current_Amount { get; set; }
    }

    public class lotteryGameResultInfo
    {
        [JsonProperty("Member_Code")]
        public string Member_Code { get; set; }
        [JsonProperty("Game_Name")]
        public string Game_Name { get; set; }
        [JsonProperty("Term_Id")]
        public string Term_Id { get; set; }
        [JsonProperty("Ticket")]
        public string Ticket { get; set; }
        [JsonProperty("Bet_Amount")]
        public long Bet_Amount { get; set; }
        [JsonProperty("Win_Amount")]
        public long Win_Amount { get; set; }
        [JsonProperty("Draw_Date")]
        public string Draw_Date { get; set; }
    }

    public static class CommonFunc
    {
        // "c06" -> "06": the operator API's error codes are the digits of the code name.
        public static string ReplaceCode(string code)
        {
            // TrimStart removes every leading c or C, so "cC07" also gives "07"; a null code
            // throws NullReferenceException.
            return code.TrimStart('c', 'C');
        }
    }

    // The operator balance API's data: games of an operator, a member's balance history and game results.
    public class luckyGame
    {
        public List<lotteryCategoryInfo> lotteryBalanceAll(string opr_sid)
        {
            // OracleCommand binds parameters by position unless BindByName is set, so this order
            // must match the procedure's parameter list, with the output cursor last.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_opr_sid", OracleDbType.NVarchar2) { Value = opr_sid },
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            DataSet ds = DataAccess.getDataFromProcedure("LOTO_CMS_PKG.OPR_GAME_GET", "", oraParam);
            List<lotteryCategoryInfo> list = new List<lotteryCategoryInfo>();
            // If the procedure call failed, getDataFromProcedure returns null and reading
            // ds.Tables here throws NullReferenceException. An empty cursor gives an empty list.
            foreach (DataRow r in ds.Tables[0].Rows)
                list.Add(new lotteryCategoryInfo { Game_Id = r["GAME_ID"].ToString(), Game_Name = r["GAME_NAME"].ToString(), Status = r["STATUS"].ToString() });
            return list;
        }

        public List<lotteryBalanceInfo> lotteryHistory(string opr_sid, string member_code, string type, string start, string end, int setPage, int pageAmount, string order)
        {
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_opr_sid", OracleDbType.NVarchar2) { Value = opr_sid },
                new OracleParameter("v_member_code", OracleDbType.NVarchar2) { Value = member_code },
                new OracleParameter("v_type", OracleDbType.NVarchar2) { Value = type },
                new OracleParameter("v_start", OracleDbType.NVarchar2) { Value = start },
                new OracleParameter("v_end", OracleDbType.NVarchar2) { Value = end },
                new OracleParameter("v_set_page", OracleDbType.NVarchar2) { Value = setPage.ToString() },
                new OracleParameter("v_page_amount", OracleDbType.NVarchar2) { Value = pageAmount.ToString() },
                new OracleParameter("v_order", OracleDbType.NVarchar2) { Value = order },
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            DataSet ds = DataAccess.getDataFromProcedure("LOTO_CMS_PKG.OPR_BALANCE_GET", "", oraParam);
            List<lotteryBalanceInfo> list = new List<lotteryBalanceInfo>();
            foreach (DataRow r in ds.Tables[0].Rows)
                list.Add(new lotteryBalanceInfo { Member_Code = r["MEMBER_CODE"].ToString(), Delivery_Date = r["DELIVERY_DATE"].ToString(), Amount = Convert.ToInt64(r["AMOUNT"]), Current_Amount = Convert.ToInt64(r["CURRENT_AMOUNT"]) });
            return list;
        }

        public List<lotteryGameResultInfo> lotteryViewHistory(string opr_sid, string member_code, string start, string end, int setPage, int pageAmount, string order)
        {
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_opr_sid", OracleDbType.NVarchar2) { Value = opr_sid },
                new OracleParameter("v_member_code", OracleDbType.NVarchar2) { Value = member_code },
                new OracleParameter("v_start", OracleDbType.NVarchar2) { Value = start },
                new OracleParameter("v_end", OracleDbType.NVarchar2) { Value = end },
                new OracleParameter("v_set_page", OracleDbType.NVarchar2) { Value = setPage.ToString() },
                new OracleParameter("v_page_amount", OracleDbType.NVarchar2) { Value = pageAmount.ToString() },
                new OracleParameter("v_order", OracleDbType.NVarchar2) { Value = order },
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Follows the same pattern as lotteryHistory, without the type filter, and reads from
            // OPR_GAME_RESULT_GET.
            DataSet ds = DataAccess.getDataFromProcedure("LOTO_CMS_PKG.OPR_GAME_RESULT_GET", "", oraParam);
            List<lotteryGameResultInfo> list = new List<lotteryGameResultInfo>();
            foreach (DataRow r in ds.Tables[0].Rows)
                list.Add(new lotteryGameResultInfo { Member_Code = r["MEMBER_CODE"].ToString(), Game_Name = r["GAME_NAME"].ToString(), Term_Id = r["TERM_ID"].ToString(), Ticket = r["TICKET"].ToString(), Bet_Amount = Convert.ToInt64(r["BET_AMOUNT"]), Win_Amount = Convert.ToInt64(r["WIN_AMOUNT"]), Draw_Date = r["DRAW_DATE"].ToString() });
            return list;
        }
    }
}
