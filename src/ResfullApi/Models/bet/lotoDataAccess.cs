/*
 * Wraps calls to Oracle stored procedures in the LOTO_PKG, LOTO_CMS_PKG, LOTO_REPORT_PKG and
 * CONVERT_COINS_MONEY_PKG packages behind static methods. All but one method follow the same path:
 * name a package procedure, build an OracleParameter array of NVarchar2 inputs ending in an output
 * RefCursor called P_RESULT, copy the string arguments in by index, and pass the name and array to
 * DataAccess.getDataFromProcedure, returning its DataSet. THAILAN_EVOUCHER_DETAIL_IN instead opens
 * its own pooled connection and sends many rows in one array-bound call inside a ReadCommitted
 * transaction. The class has no fields, so on the C# side each call stands alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models.bet
{
    /// <summary>
    /// Every member is static, so callers use the class name and need no instance; each method maps
    /// its C# arguments one-to-one onto a single stored procedure's parameters.
    /// </summary>
    public class lotoDataAccess
    {
        /// <summary>
        /// The constructor does nothing, because no member reads instance state.
        /// </summary>
        public lotoDataAccess()
        {
        }

        /// <summary>
        /// Inserts many rows in one database round trip by array binding: each of the six lists in
        /// dataColumn is one column and element i of every list forms row i. sSQL must be a stored
        /// procedure name, because the command type is StoredProcedure. The column order in
        /// dataColumn is fixed: 0 evoucher id, 1 serial, 2 evoucher, 3 money, 4 expire date, 5
        /// create date. If dataColumn has fewer than six lists, the List indexer throws
        /// ArgumentOutOfRangeException before anything runs. Lists past the sixth are ignored.
        /// </summary>
        public static void THAILAN_EVOUCHER_DETAIL_IN(

    string sSQL, List<List<string>> dataColumn)
        {


            // Starts as null and is declared outside the try so that the finally block can reach
            // the same variable.
            OracleConnection DataConn = null;

            try
            {
                // The connection comes from DataAccess.getPoolingConnection and is opened here,
                // because BeginTransaction on the next line needs an open connection.
                DataConn = DataAccess.getPoolingConnection();
                DataConn.Open();
                // ReadCommitted isolation. Nothing written by the procedure is committed until
                // OracleTrans.Commit below, so all rows of the batch succeed or fail as one unit.
                OracleTransaction OracleTrans = DataConn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                // The using block disposes the command whether ExecuteNonQuery succeeds or throws.
                using (OracleCommand cmd = DataConn.CreateCommand())
                {
                    // With CommandType.StoredProcedure, the provider treats CommandText as a
                    // procedure name, such as a package-qualified one, rather than as SQL text.
                    cmd.CommandText = sSQL;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The row count is taken from the first list only. For example, three evoucher
                    // ids give ArrayBindCount 3, so the procedure runs three times in one call,
                    // and every other list needs at least three entries to supply rows 0 to 2.
                    cmd.ArrayBindCount = dataColumn[0].Count;
                    // Without this, the command would not run inside the transaction that is
                    // committed below.
                    cmd.Transaction = OracleTrans;
                    // Each list is copied to an array, because an array-bound OracleParameter
                    // takes one array per parameter as its Value.
                    string[] evoucher_id = dataColumn[0].ToArray();
                    // BindByName is left at its default of false, so ODP.NET binds these
                    // parameters by position; the six Add calls must stay in the order of the
                    // procedure's parameter list, whatever names they carry.
                    OracleParameter p1 = new OracleParameter("v_evoucher_id",
                                                             OracleDbType.NVarchar2, ParameterDirection.Input);
                    p1.Value = evoucher_id;
                    // For array binding, Size is the per-element size for the whole array. It is
                    // set from DataAccess.maxLength over the same array, so each column's width
                    // follows its own values.
                    p1.Size = DataAccess.maxLength(evoucher_id);
                    cmd.Parameters.Add(p1);
                    // Column 1 feeds v_serial and is sized in the same way from its own values,
                    // not from column 0.
                    string[] serial = dataColumn[1].ToArray();
                    OracleParameter p2 = new OracleParameter("v_serial",
                                                             OracleDbType.NVarchar2, ParameterDirection.Input);
                    p2.Value = serial;
                    p2.Size = DataAccess.maxLength(serial);
                    cmd.Parameters.Add(p2);

                    string[] evoucher = dataColumn[2].ToArray();
                    OracleParameter p3 = new OracleParameter("v_evoucher",
                                                             OracleDbType.NVarchar2, ParameterDirection.Input);
                    p3.Value = evoucher;
                    p3.Size = DataAccess.maxLength(evoucher);
                    cmd.Parameters.Add(p3);
                    // Money travels as NVarchar2 text like every other column, so any numeric
                    // conversion happens inside the procedure.
                    string[] money = dataColumn[3].ToArray();
                    OracleParameter p4 = new OracleParameter("v_money",
                                                             OracleDbType.NVarchar2, ParameterDirection.Input);
                    p4.Value = money;
                    p4.Size = DataAccess.maxLength(money);
                    cmd.Parameters.Add(p4);

                    // Both date columns are sent as plain strings, so their format must be one the
                    // procedure can read; nothing here parses or checks them.
                    string[] expire_date = dataColumn[4].ToArray();
                    OracleParameter p5 = new OracleParameter("v_expire_date",
                                                             OracleDbType.NVarchar2, ParameterDirection.Input);
                    p5.Value = expire_date;
                    p5.Size = DataAccess.maxLength(expire_date);
                    cmd.Parameters.Add(p5);
                    string[] create_date = dataColumn[5].ToArray();
                    OracleParameter p6 = new OracleParameter("v_create_date",
                                                             OracleDbType.NVarchar2, ParameterDirection.Input);
                    p6.Value = create_date;
                    p6.Size = DataAccess.maxLength(create_date);
                    cmd.Parameters.Add(p6);

                    // One execution sends every row of the arrays; a failure on any row raises an
                    // OracleException here, so Commit is never reached.
                    cmd.ExecuteNonQuery();
                    // Commit is reached only after the whole array call has returned without an
                    // exception.
                    OracleTrans.Commit();
                }

            }
            catch (OracleException OE)
            {
                // Writes the full Oracle error text, including the stack, to the console before
                // the exception goes on to the caller.
                Console.WriteLine(OE.ToString());
                // A bare throw rethrows with the original stack trace. Only OracleException is
                // logged; any other exception, such as an index error from a short dataColumn,
                // passes through without console output.
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the connection taken from
                // DataAccess.getPoolingConnection is closed on every path that reaches it.
                DataConn.Close();
            }

        }

        /// <summary>
        /// Passes name, code, users, totalrow and totalmoney, all as NVarchar2 text, to
        /// LOTO_PKG.THAILAN_EVOUCHER_IN and returns what DataAccess.getDataFromProcedure produces
        /// from the call.
        /// </summary>
        public static DataSet THAILAN_EVOUCHER_IN(string name, string code, string users, string totalrow, string totalmoney)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_EVOUCHER_IN";


            // P_RESULT is an output RefCursor, the Oracle way for a procedure to hand back a
            // result set. It sits last, after the five inputs, and receives no value.
            OracleParameter[] oPARAMS = { new OracleParameter("v_name", OracleDbType.NVarchar2) 
                            , new OracleParameter("v_code", OracleDbType.NVarchar2) 
                            , new OracleParameter("v_users", OracleDbType.NVarchar2) 
                            , new OracleParameter("v_total_row", OracleDbType.NVarchar2) 
                            ,new OracleParameter("v_total_money", OracleDbType.NVarchar2) 
                            , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            // Values are assigned by array index, so index 0 must stay v_name, 1 v_code and so on;
            // reordering the array above without renumbering these lines would send each value to
            // the wrong parameter.
            oPARAMS[0].Value = name;
            oPARAMS[1].Value = code;
            oPARAMS[2].Value = users;
            oPARAMS[3].Value = totalrow;
            oPARAMS[4].Value = totalmoney;
            // The empty string is passed in the same second-argument position by every wrapper in
            // the class.
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }


        /// <summary>
        /// Calls LOTO_PKG.THAILAN_GET_RANDOM_NOT_DRAW with the single text filter v_type and
        /// returns the resulting DataSet.
        /// </summary>
        public static DataSet THAILAN_GET_RANDOM_NOT_DRAW(string v_type)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_GET_RANDOM_NOT_DRAW";


            // One input plus the P_RESULT cursor, so index 0 is the only value that needs setting.
            OracleParameter[] oPARAMS = { new OracleParameter("v_type", OracleDbType.NVarchar2)
                        , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_type;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }


        /// <summary>
        /// Sends v_random and v_seq to LOTO_PKG.THAILAN_UP_RANDOM_NOT_DRAW and returns the DataSet
        /// built from its P_RESULT cursor.
        /// </summary>
        public static DataSet THAILAN_UP_RANDOM_NOT_DRAW(string v_random, string v_seq)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_UP_RANDOM_NOT_DRAW";


            // Both inputs are text, so a numeric sequence must be passed as its string form, for
            // example "12".
            OracleParameter[] oPARAMS = { new OracleParameter("v_random", OracleDbType.NVarchar2) 
                            , new OracleParameter("v_seq", OracleDbType.NVarchar2) 
                        , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_random;
            oPARAMS[1].Value = v_seq;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }


        /// <summary>
        /// Calls LOTO_PKG.THAILAN_UP_PRIZE with two text values and returns the DataSet. Its second
        /// parameter is named v_type, not v_seq.
        /// </summary>
        public static DataSet THAILAN_UP_PRIZE(string v_random, string v_seq)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_UP_PRIZE";


            // The procedure-side names here are v_random and v_type, which differ from the C#
            // argument names of this method.
            OracleParameter[] oPARAMS = { new OracleParameter("v_random", OracleDbType.NVarchar2) 
                            , new OracleParameter("v_type", OracleDbType.NVarchar2) 
                        , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_random;
            // The caller's v_seq argument is what lands in the parameter named v_type.
            oPARAMS[1].Value = v_seq;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Passes a ticket value and a random id to LOTO_PKG.THAILAN_CHECK_TICKET_BUY and returns
        /// the DataSet from its cursor.
        /// </summary>
        public static DataSet ThaiLan_checkTicketBuy(string tiket, string randomId)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_CHECK_TICKET_BUY";


            OracleParameter[] oPARAMS ={ new OracleParameter("v_ticket", OracleDbType.NVarchar2) 
                        , new OracleParameter("v_random", OracleDbType.NVarchar2) 
                        , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            // tiket goes to v_ticket and randomId to v_random, in that order.
            oPARAMS[0].Value = tiket;
            oPARAMS[1].Value = randomId;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.THAILAN_TOTAL_REVENUE with v_tungay, v_denngay, v_channel and v_pack
        /// as text and returns the DataSet.
        /// </summary>
        public static DataSet THAILAN_CMS_TOTAL_REVENUE(string v_tungay, string v_denngay, string v_channel, string v_pack)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.THAILAN_TOTAL_REVENUE";
            // Four text inputs followed by P_RESULT; indexes 0 to 3 match the assignments below,
            // one for one.
            OracleParameter[] oPARAMS ={ 
            new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
            ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
            ,new OracleParameter("v_pack", OracleDbType.NVarchar2) 
            , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_tungay;
            oPARAMS[1].Value = v_denngay;
            oPARAMS[2].Value = v_channel;
            oPARAMS[3].Value = v_pack;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.THAILAN_DETAIL_PRIZE with v_tungay, v_denngay, v_msisdn, v_channel
        /// and the prize value as text, returning the DataSet.
        /// </summary>
        public static DataSet THAILAN_CMS_DETAIL_PRIZE(string v_tungay, string v_denngay, string v_msisdn, string v_channel, string prize)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.THAILAN_DETAIL_PRIZE";

            // The C# argument prize is bound at index 4 to the parameter named v_prize.
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_prize", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_tungay;
            oPARAMS[1].Value = v_denngay;
            oPARAMS[2].Value = v_msisdn;
            oPARAMS[3].Value = v_channel;
            oPARAMS[4].Value = prize;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.THAILAN_TOTAL_PRIZE with v_tungay, v_denngay and v_channel; it has
        /// the same shape as the revenue total but without a pack argument.
        /// </summary>
        public static DataSet THAILAN_CMS_TOTAL_PRIZE(string v_tungay, string v_denngay, string v_channel)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.THAILAN_TOTAL_PRIZE";
            OracleParameter[] oPARAMS ={ 
            new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
            ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
            , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_tungay;
            oPARAMS[1].Value = v_denngay;
            oPARAMS[2].Value = v_channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.THAILAN_DETAIL_TICKET with v_tungay, v_denngay, v_msisdn and
        /// v_channel and returns the DataSet.
        /// </summary>
        public static DataSet THAILAN_CMS_DETAIL_TICKET(string v_tungay, string v_denngay, string v_msisdn, string v_channel)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.THAILAN_DETAIL_TICKET";

            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_tungay;
            oPARAMS[1].Value = v_denngay;
            oPARAMS[2].Value = v_msisdn;
            oPARAMS[3].Value = v_channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.THAILAN_DETAIL_EVOUCHER with v_tungay, v_denngay, v_msisdn,
        /// v_evoucher and v_status as text.
        /// </summary>
        public static DataSet THAILAN_CMS_DETAIL_EVOUCHER(string v_tungay, string v_denngay, string v_msisdn, string v_evoucher, string v_status)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.THAILAN_DETAIL_EVOUCHER";

            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_evoucher", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_status", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_tungay;
            oPARAMS[1].Value = v_denngay;
            oPARAMS[2].Value = v_msisdn;
            oPARAMS[3].Value = v_evoucher;
            oPARAMS[4].Value = v_status;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }


        /// <summary>
        /// Calls LOTO_CMS_PKG.THAILAN_TOTAL_EVOUCHER with v_tungay, v_denngay and v_status and
        /// returns its DataSet.
        /// </summary>
        public static DataSet THAILAN_CMS_TOTAL_EVOUCHER(string v_tungay, string v_denngay, string v_status)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.THAILAN_TOTAL_EVOUCHER";

            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_status", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_tungay;
            oPARAMS[1].Value = v_denngay;
            oPARAMS[2].Value = v_status;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }
        /// <summary>
        /// Calls LOTO_PKG.DB_CHECK with one text argument and returns the DataSet from the call.
        /// </summary>
        public static DataSet checkDB(string type)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.DB_CHECK";

            // The procedure parameter is named v_typw, and the type argument is bound to it at
            // index 0.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_typw", OracleDbType.NVarchar2) 
                        , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = type;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }
        /// <summary>
        /// Passes randomId, result and users to LOTO_REPORT_PKG.getRerultUpdateManual and returns
        /// the DataSet from its cursor.
        /// </summary>
        public static DataSet resultUpdateManual(string randomId, string result, string users)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getRerultUpdateManual";

            // Three text inputs in the order v_randomId, v_result, v_users, then P_RESULT.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_randomId", OracleDbType.NVarchar2) 
                    ,new OracleParameter("v_result", OracleDbType.NVarchar2) 
                    ,new OracleParameter("v_users", OracleDbType.NVarchar2) 
                        , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = randomId;
            oPARAMS[1].Value = result;
            oPARAMS[2].Value = users;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }
        /// <summary>
        /// Calls LOTO_CMS_PKG.NF_SEARCH_DETAIL_BET with eight text filters and returns the DataSet.
        /// It shares its whole argument list with reSearDeatailBetUniqueMsisdn, which differs only
        /// in the procedure called.
        /// </summary>
        public static DataSet reSearDeatailBet(string v_msisdn, string v_tungay, string v_denngay, string v_gameId, string v_lottery, string v_isevening, string v_channel, string isWin)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.NF_SEARCH_DETAIL_BET";
            // Eight inputs then P_RESULT at index 8. The assignments below fill indexes 0 to 7 in
            // the same order as this array.
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_gameId", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_lottery", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_isevening", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_isWin", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_msisdn;
            oPARAMS[1].Value = v_tungay;
            oPARAMS[2].Value = v_denngay;
            oPARAMS[3].Value = v_gameId;
            oPARAMS[4].Value = v_lottery;
            oPARAMS[5].Value = v_isevening;
            oPARAMS[6].Value = v_channel;
            // The C# argument isWin fills index 7, the parameter named v_isWin.
            oPARAMS[7].Value = isWin;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.LKPS_SEARCH_DETAIL_BET with v_msisdn, v_tungay, v_denngay, v_channel
        /// and isWin; it has no game, lottery or evening filters, unlike the NF search.
        /// </summary>
        public static DataSet reSearDeatailBetLkps(string v_msisdn, string v_tungay, string v_denngay, string v_channel, string isWin)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.LKPS_SEARCH_DETAIL_BET";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_isWin", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_msisdn;
            oPARAMS[1].Value = v_tungay;
            oPARAMS[2].Value = v_denngay;
            oPARAMS[3].Value = v_channel;
            oPARAMS[4].Value = isWin;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Sends the same eight arguments as reSearDeatailBet, in the same order, to a different
        /// procedure.
        /// </summary>
        public static DataSet reSearDeatailBetUniqueMsisdn(string v_msisdn, string v_tungay, string v_denngay, string v_gameId, string v_lottery, string v_isevening, string v_channel, string isWin)
        {
            string sSQL = "";
            // Only this procedure name, LOTO_CMS_PKG.NF_SEARCH_DETAIL_BET_UNI_MSIDN, separates
            // this method from reSearDeatailBet.
            sSQL = "LOTO_CMS_PKG.NF_SEARCH_DETAIL_BET_UNI_MSIDN";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_gameId", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_lottery", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_isevening", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_isWin", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_msisdn;
            oPARAMS[1].Value = v_tungay;
            oPARAMS[2].Value = v_denngay;
            oPARAMS[3].Value = v_gameId;
            oPARAMS[4].Value = v_lottery;
            oPARAMS[5].Value = v_isevening;
            oPARAMS[6].Value = v_channel;
            oPARAMS[7].Value = isWin;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.NF_SEARCH_DETAIL_MT with v_msisdn, v_tungay and v_denngay and returns
        /// the DataSet.
        /// </summary>
        public static DataSet reSearDeatailMt(string v_msisdn, string v_tungay, string v_denngay)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.NF_SEARCH_DETAIL_MT";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_msisdn;
            oPARAMS[1].Value = v_tungay;
            oPARAMS[2].Value = v_denngay;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.NF_TOTAL_BY_PRIZE_BOLET with six text filters: v_msisdn, v_tungay,
        /// v_denngay, v_lottery, v_isevening and v_channel.
        /// </summary>
        public static DataSet reTotalByDayPrizeBolet(string v_msisdn, string v_tungay, string v_denngay, string v_lottery, string v_isevening, string v_channel)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.NF_TOTAL_BY_PRIZE_BOLET";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_lottery", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_isevening", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_msisdn;
            oPARAMS[1].Value = v_tungay;
            oPARAMS[2].Value = v_denngay;
            oPARAMS[3].Value = v_lottery;
            oPARAMS[4].Value = v_isevening;
            oPARAMS[5].Value = v_channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.NF_TOTAL_BY_DAY with the NF search filters minus isWin: seven text
        /// inputs, then P_RESULT.
        /// </summary>
        public static DataSet reTotalByDay(string v_msisdn, string v_tungay, string v_denngay, string v_gameId, string v_lottery, string v_isevening, string v_channel)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.NF_TOTAL_BY_DAY";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_gameId", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_lottery", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_isevening", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_msisdn;
            oPARAMS[1].Value = v_tungay;
            oPARAMS[2].Value = v_denngay;
            oPARAMS[3].Value = v_gameId;
            oPARAMS[4].Value = v_lottery;
            oPARAMS[5].Value = v_isevening;
            oPARAMS[6].Value = v_channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.LKPS_TOTAL_BY_DAY with v_msisdn, v_tungay, v_denngay and v_channel
        /// and returns the DataSet.
        /// </summary>
        public static DataSet reTotalByDayLkps(string v_msisdn, string v_tungay, string v_denngay, string v_channel)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.LKPS_TOTAL_BY_DAY";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_msisdn;
            oPARAMS[1].Value = v_tungay;
            oPARAMS[2].Value = v_denngay;
            oPARAMS[3].Value = v_channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_CMS_PKG.NF_TOTAL_BY_DAY_CONVET_MONEY with v_tungay, v_denngay and v_channel
        /// and no msisdn filter.
        /// </summary>
        public static DataSet reTotalByDayConvertMoney(string v_tungay, string v_denngay, string v_channel)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.NF_TOTAL_BY_DAY_CONVET_MONEY";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_tungay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_denngay", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_channel", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_tungay;
            oPARAMS[1].Value = v_denngay;
            oPARAMS[2].Value = v_channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Passes v_id and v_users to LOTO_REPORT_PKG.PAM_GET and returns the DataSet from its
        /// cursor.
        /// </summary>
        public static DataSet paramGetList(string v_id, string v_users)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.PAM_GET";
            OracleParameter[] oPARAMS ={ 
                new OracleParameter("v_id", OracleDbType.NVarchar2) 
                ,new OracleParameter("v_users", OracleDbType.NVarchar2) 
                , new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_id;
            oPARAMS[1].Value = v_users;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Sends fourteen text values to LOTO_REPORT_PKG.PAM_INSERT and returns the DataSet.
        /// paramUpdate takes the same fields with V_ID in front and V_TYPE at the end.
        /// </summary>
        public static DataSet paramInsert(string V_CODE, string V_SVALUES, string V_NOTE, string V_STATUS,
         string V_CODE_GROUP, string V_DISPLAY0, string V_DISPLAY1, string V_DISPLAY2,
         string V_DISPLAY3, string V_DISPLAY4, string V_DISPLAY5, string V_GAME_ID,
          string V_CHANNEL, string V_USERS)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.PAM_INSERT";
            // Fourteen inputs then P_RESULT at index 14. Each value must keep its index below, for
            // example V_DISPLAY0 at 5 and V_GAME_ID at 11.
            OracleParameter[] oPARAMS ={  
            new OracleParameter("V_CODE", OracleDbType.NVarchar2)
            ,new OracleParameter("V_SVALUES", OracleDbType.NVarchar2)
            ,new OracleParameter("V_NOTE", OracleDbType.NVarchar2)
            ,new OracleParameter("V_STATUS", OracleDbType.NVarchar2)
            ,new OracleParameter("V_CODE_GROUP", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY0", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY1", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY2", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY3", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY4", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY5", OracleDbType.NVarchar2)
            ,new OracleParameter("V_GAME_ID", OracleDbType.NVarchar2)
            ,new OracleParameter("V_CHANNEL", OracleDbType.NVarchar2)
            ,new OracleParameter("V_USERS", OracleDbType.NVarchar2)
                     ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            // The indexes run 0 to 13 in declaration order. Adding a field in the middle of the
            // array means shifting every later assignment by one.
            oPARAMS[0].Value = V_CODE;
            oPARAMS[1].Value = V_SVALUES;
            oPARAMS[2].Value = V_NOTE;
            oPARAMS[3].Value = V_STATUS;
            oPARAMS[4].Value = V_CODE_GROUP;
            oPARAMS[5].Value = V_DISPLAY0;
            oPARAMS[6].Value = V_DISPLAY1;
            oPARAMS[7].Value = V_DISPLAY2;
            oPARAMS[8].Value = V_DISPLAY3;
            oPARAMS[9].Value = V_DISPLAY4;
            oPARAMS[10].Value = V_DISPLAY5;
            oPARAMS[11].Value = V_GAME_ID;
            oPARAMS[12].Value = V_CHANNEL;
            oPARAMS[13].Value = V_USERS;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Sends sixteen text values to LOTO_REPORT_PKG.PAM_UPDATE: the PAM_INSERT fields framed by
        /// V_ID first and V_TYPE last.
        /// </summary>
        public static DataSet paramUpdate(string V_ID, string V_CODE, string V_SVALUES, string V_NOTE, string V_STATUS,
           string V_CODE_GROUP, string V_DISPLAY0, string V_DISPLAY1, string V_DISPLAY2,
           string V_DISPLAY3, string V_DISPLAY4, string V_DISPLAY5, string V_GAME_ID,
           string V_CHANNEL, string V_USERS, string V_TYPE)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.PAM_UPDATE";
            // Because V_ID sits at index 0, every field shared with paramInsert is one index
            // higher here; for example, V_CODE is 1 here and 0 there.
            OracleParameter[] oPARAMS ={   new OracleParameter("V_ID", OracleDbType.NVarchar2)
            , new OracleParameter("V_CODE", OracleDbType.NVarchar2)
            ,new OracleParameter("V_SVALUES", OracleDbType.NVarchar2)
            ,new OracleParameter("V_NOTE", OracleDbType.NVarchar2)
            ,new OracleParameter("V_STATUS", OracleDbType.NVarchar2)
            ,new OracleParameter("V_CODE_GROUP", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY0", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY1", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY2", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY3", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY4", OracleDbType.NVarchar2)
            ,new OracleParameter("V_DISPLAY5", OracleDbType.NVarchar2)
            ,new OracleParameter("V_GAME_ID", OracleDbType.NVarchar2)
            ,new OracleParameter("V_CHANNEL", OracleDbType.NVarchar2)
            ,new OracleParameter("V_USERS", OracleDbType.NVarchar2)
                    ,new OracleParameter("V_TYPE", OracleDbType.NVarchar2)
            
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            // Index 15 (V_TYPE) is the last input, and P_RESULT follows at 16.
            oPARAMS[0].Value = V_ID;
            oPARAMS[1].Value = V_CODE;
            oPARAMS[2].Value = V_SVALUES;
            oPARAMS[3].Value = V_NOTE;
            oPARAMS[4].Value = V_STATUS;
            oPARAMS[5].Value = V_CODE_GROUP;
            oPARAMS[6].Value = V_DISPLAY0;
            oPARAMS[7].Value = V_DISPLAY1;
            oPARAMS[8].Value = V_DISPLAY2;
            oPARAMS[9].Value = V_DISPLAY3;
            oPARAMS[10].Value = V_DISPLAY4;
            oPARAMS[11].Value = V_DISPLAY5;
            oPARAMS[12].Value = V_GAME_ID;
            oPARAMS[13].Value = V_CHANNEL;
            oPARAMS[14].Value = V_USERS;
            oPARAMS[15].Value = V_TYPE;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls CONVERT_COINS_MONEY_PKG.getConvertMoneyList with eleven text values, including the
        /// paging values v_rowsOnPage and v_seqPage as strings, and returns the DataSet.
        /// </summary>
        public static DataSet getListConvertByUser(string v_serviceId,  string v_users,  string v_type,  string v_order,  string v_rowsOnPage,
           string v_seqPage,  string v_id,  string v_language, string v_fromdate, string v_todate, string channel_payment)
        {
            string sSQL = "";
            sSQL = "CONVERT_COINS_MONEY_PKG.getConvertMoneyList";
            // The parameter at index 10 is named v_transferType, and it is filled from the C#
            // argument channel_payment.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_users", OracleDbType.NVarchar2)
            ,new OracleParameter("v_type", OracleDbType.NVarchar2)
            ,new OracleParameter("v_order", OracleDbType.NVarchar2)
            ,new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_seqPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_id", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("v_fromdate", OracleDbType.NVarchar2)
            ,new OracleParameter("v_todate", OracleDbType.NVarchar2)
            ,new OracleParameter("v_transferType", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_serviceId;
            oPARAMS[1].Value = v_users;
            oPARAMS[2].Value = v_type;
            oPARAMS[3].Value = v_order;
            oPARAMS[4].Value = v_rowsOnPage;
            oPARAMS[5].Value = v_seqPage;
            oPARAMS[6].Value = v_id;
            oPARAMS[7].Value = v_language;
            oPARAMS[8].Value = v_fromdate;
            oPARAMS[9].Value = v_todate;
            // channel_payment is sent as v_transferType.
            oPARAMS[10].Value = channel_payment;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Sends a request to CONVERT_COINS_MONEY_PKG.requestChange with seven text values, money
        /// among them as a string, and returns the DataSet from P_RESULT.
        /// </summary>
        public static DataSet convertMoney(string user,  string msisdn_topup,  string channel, string channelPayment,
         string money,  string language,  string serviceId)
        {
            string sSQL = "";
            sSQL = "CONVERT_COINS_MONEY_PKG.requestChange";
            // The parameter order is v_user, v_msisdn_topup, v_channel, v_channelPayment, v_money,
            // v_language, v_serviceId; the assignments below follow it exactly.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_user", OracleDbType.NVarchar2)
            ,new OracleParameter("v_msisdn_topup", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channelPayment", OracleDbType.NVarchar2)
            ,new OracleParameter("v_money", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = user;
            oPARAMS[1].Value = msisdn_topup;
            oPARAMS[2].Value = channel;
            oPARAMS[3].Value = channelPayment;
            oPARAMS[4].Value = money;
            oPARAMS[5].Value = language;
            oPARAMS[6].Value = serviceId;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_PKG.OTP_CONFIRM with the subscriber number, service id, channel, OTP and
        /// language and returns the DataSet.
        /// </summary>
        public static DataSet otpConfirm(string msisdn,  string serviceId,  string channel,  string otp,  string language)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.OTP_CONFIRM";
            // The first procedure parameter is named v_user, and the msisdn argument is bound to
            // it.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_user", OracleDbType.NVarchar2)
            ,new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
            ,new OracleParameter("v_otp", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = msisdn;
            oPARAMS[1].Value = serviceId;
            oPARAMS[2].Value = channel;
            oPARAMS[3].Value = otp;
            oPARAMS[4].Value = language;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_PKG.OTP_SEND with the same arguments as otpConfirm, minus the OTP value.
        /// </summary>
        public static DataSet otpSend(string msisdn,  string serviceId,  string channel,  string language)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.OTP_SEND";
            OracleParameter[] oPARAMS ={new OracleParameter("v_user", OracleDbType.NVarchar2)
            ,new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            // msisdn fills v_user here as well, the same as in otpConfirm.
            oPARAMS[0].Value = msisdn;
            oPARAMS[1].Value = serviceId;
            oPARAMS[2].Value = channel;
            oPARAMS[3].Value = language;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Sends sixteen text values to LOTO_PKG.INSERT_BET and returns the DataSet. Several C#
        /// argument names differ from the procedure parameter names they feed, so the mapping is by
        /// index only.
        /// </summary>
        public static DataSet lotoInsertBet(string v_user,  string v_serviceId,  string v_ticket,  string v_money,
         string v_requestBuyTicket,  string v_responseBuyTicket,  string v_requestConfirm,  string v_responseConfirm,
         string paymentCode,  string paymentMesage,  string v_startTimeSend,  string v_endTimeSend,  string v_duration,
         string v_gameId,  string v_channel,  string v_language)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.INSERT_BET";
            // Index 4 to 7 pair up as follows: v_requestBuyTicket to v_requestIdUi,
            // v_responseBuyTicket to v_requestIdApi, v_requestConfirm to v_requestIdPayment, and
            // v_responseConfirm to v_tranId.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_user", OracleDbType.NVarchar2)
            ,new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
          ,new OracleParameter("v_ticket", OracleDbType.NVarchar2)
            ,new OracleParameter("v_money", OracleDbType.NVarchar2)
            ,new OracleParameter("v_requestIdUi", OracleDbType.NVarchar2)
            ,new OracleParameter("v_requestIdApi", OracleDbType.NVarchar2)
            ,new OracleParameter("v_requestIdPayment", OracleDbType.NVarchar2)
            ,new OracleParameter("v_tranId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_paymentCode", OracleDbType.NVarchar2)
            ,new OracleParameter("v_paymentMessage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_startTimeSend", OracleDbType.NVarchar2)
            ,new OracleParameter("v_endTimeSend", OracleDbType.NVarchar2)
            ,new OracleParameter("v_duration", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
                 ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = v_user;
            oPARAMS[1].Value = v_serviceId;
            oPARAMS[2].Value = v_ticket;
            oPARAMS[3].Value = v_money;
            // These four assignments follow the pairing above; swapping arguments at the call site
            // would store each value under a different procedure parameter.
            oPARAMS[4].Value = v_requestBuyTicket;
            oPARAMS[5].Value = v_responseBuyTicket;
            oPARAMS[6].Value = v_requestConfirm;
            oPARAMS[7].Value = v_responseConfirm;
            oPARAMS[8].Value = paymentCode;
            oPARAMS[9].Value = paymentMesage;
            oPARAMS[10].Value = v_startTimeSend;
            oPARAMS[11].Value = v_endTimeSend;
            oPARAMS[12].Value = v_duration;
            oPARAMS[13].Value = v_gameId;
            oPARAMS[14].Value = v_channel;
            oPARAMS[15].Value = v_language;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Passes a code and a subscriber number to LOTO_CMS_PKG.pro_get_promotionByCode and
        /// returns the DataSet.
        /// </summary>
        public static DataSet getPromotionByCode(string code,  string msisdn)
        {
            string sSQL = "";
            sSQL = "LOTO_CMS_PKG.pro_get_promotionByCode";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_code", OracleDbType.NVarchar2)
            ,new OracleParameter("v_msisdn", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = code;
            oPARAMS[1].Value = msisdn;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getTicketByUser with nine text values, including paging by
        /// v_rowsOnPage and v_seqPage, and returns the DataSet.
        /// </summary>
        public static DataSet getTicketByUser(string serviceId, string gameId, string users, string type,
            string order, string rowsOnPage, string seqPage, string id, string language)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getTicketByUser";
            // Nine inputs then P_RESULT at index 9; the C# arguments fill indexes 0 to 8 in
            // declaration order.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_users", OracleDbType.NVarchar2)
            ,new OracleParameter("v_type", OracleDbType.NVarchar2)
            ,new OracleParameter("v_order", OracleDbType.NVarchar2)
            ,new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_seqPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_id", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = users;
            oPARAMS[3].Value = type;
            oPARAMS[4].Value = order;
            oPARAMS[5].Value = rowsOnPage;
            oPARAMS[6].Value = seqPage;
            oPARAMS[7].Value = id;
            oPARAMS[8].Value = language;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getTicketWinByUsers with ten text values, including a v_fromdate
        /// to v_todate range, and returns the DataSet.
        /// </summary>
        public static DataSet getTicketWinByUser(string serviceId, string gameId, string users, string v_prize_code,
            string order, string rowsOnPage, string seqPage, string language, string v_fromdate, string v_todate)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getTicketWinByUsers";
            // The third parameter is named v_msisdn, and it is filled from the C# argument users.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_msisdn", OracleDbType.NVarchar2)
            ,new OracleParameter("v_prize_code", OracleDbType.NVarchar2)
            ,new OracleParameter("v_order", OracleDbType.NVarchar2)
            ,new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_seqPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("v_fromdate", OracleDbType.NVarchar2)
            ,new OracleParameter("v_todate", OracleDbType.NVarchar2)

            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            // users goes to v_msisdn.
            oPARAMS[2].Value = users;
            oPARAMS[3].Value = v_prize_code;
            oPARAMS[4].Value = order;
            oPARAMS[5].Value = rowsOnPage;
            oPARAMS[6].Value = seqPage;
            oPARAMS[7].Value = language;
            oPARAMS[8].Value = v_fromdate;
            oPARAMS[9].Value = v_todate;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getRerultOfTerm with ten text values; fromDate and toDate are sent
        /// last, as v_fromdate and v_todate.
        /// </summary>
        public static DataSet getRerultOfTerm(string serviceId, string gameId, string type,
        string order, string rowsOnPage, string seqPage, string id, string language, string fromDate, string toDate)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getRerultOfTerm";
            // Ten inputs then P_RESULT; the date range takes indexes 8 and 9.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
                    ,new OracleParameter("v_type", OracleDbType.NVarchar2)
            ,new OracleParameter("v_order", OracleDbType.NVarchar2)
            ,new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_seqPage", OracleDbType.NVarchar2)
            ,new OracleParameter("v_id", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
              ,new OracleParameter("v_fromdate", OracleDbType.NVarchar2)
                 ,new OracleParameter("v_todate", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = type;
            oPARAMS[3].Value = order;
            oPARAMS[4].Value = rowsOnPage;
            oPARAMS[5].Value = seqPage;
            oPARAMS[6].Value = id;
            oPARAMS[7].Value = language;
            oPARAMS[8].Value = fromDate;
            oPARAMS[9].Value = toDate;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_PKG.THAILAN_GET_MONEYWIN with one value and returns the DataSet.
        /// </summary>
        public static DataSet getPrizeOfCurrentTerm(string gameId)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_GET_MONEYWIN";
            OracleParameter[] oPARAMS = { new OracleParameter("v_type", OracleDbType.NVarchar2),
            new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output) };
            // gameId is bound to the procedure parameter named v_type.
            oPARAMS[0].Value = gameId;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_PKG.THAILAN_GET_LIST_PRIZE and, like getPrizeOfCurrentTerm, sends gameId as
        /// v_type.
        /// </summary>
        public static DataSet getPrizeList(string gameId)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_GET_LIST_PRIZE";
            OracleParameter[] oPARAMS = { new OracleParameter("v_type", OracleDbType.NVarchar2),
            new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output) };
            oPARAMS[0].Value = gameId;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_PKG.THAILAN_GET_FREE_TICKET with one value and returns the DataSet.
        /// </summary>
        public static DataSet getFreeTicket(string termId)
        {
            string sSQL = "";
            sSQL = "LOTO_PKG.THAILAN_GET_FREE_TICKET";
            OracleParameter[] oPARAMS = { new OracleParameter("v_random", OracleDbType.NVarchar2),
            new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output) };
            // termId is bound to the procedure parameter named v_random.
            oPARAMS[0].Value = termId;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getRerultTopSendSms with serviceId, gameId, v_user, v_total_row
        /// and v_channel as text and returns the DataSet.
        /// </summary>
        public static DataSet getRerultTopSendSms(string serviceId, string gameId, string v_user, string v_total_row, string v_channel)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getRerultTopSendSms";
            OracleParameter[] oPARAMS = { new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
                    ,new OracleParameter("v_user", OracleDbType.NVarchar2)
            ,new OracleParameter("v_total_row", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)

            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = v_user;
            oPARAMS[3].Value = v_total_row;
            oPARAMS[4].Value = v_channel;

            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getExecuteSendSms with the same five arguments as
        /// getRerultTopSendSms plus a type value at the end.
        /// </summary>
        public static DataSet getExecuteSendSms(string serviceId, string gameId, string v_user, string v_total_row, string v_channel, string type)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getExecuteSendSms";
            OracleParameter[] oPARAMS = { new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
                    ,new OracleParameter("v_user", OracleDbType.NVarchar2)
            ,new OracleParameter("v_total_row", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
                        ,new OracleParameter("v_type", OracleDbType.NVarchar2)


            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = v_user;
            oPARAMS[3].Value = v_total_row;
            oPARAMS[4].Value = v_channel;
            // type fills index 5 (v_type), just before P_RESULT.
            oPARAMS[5].Value = type;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.searchBySms with seven text values, passing param through as
        /// v_param, and returns the DataSet.
        /// </summary>
        public static DataSet searchBySms(string serviceId, string gameId, string users, string type,
             string param, string language, string channel)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.searchBySms";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
                    ,new OracleParameter("v_users", OracleDbType.NVarchar2)
            ,new OracleParameter("v_type", OracleDbType.NVarchar2)
            ,new OracleParameter("v_param", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = users;
            oPARAMS[3].Value = type;
            oPARAMS[4].Value = param;
            oPARAMS[5].Value = language;
            oPARAMS[6].Value = channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getTotalWinnerByBet with seven text values, in order serviceId,
        /// gameId, betId, users, ticket, channel, language.
        /// </summary>
        public static DataSet getTotalWinnerByBet(string serviceId, string gameId, string betId,
            string users, string ticket, string channel, string language)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getTotalWinnerByBet";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_betId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_users", OracleDbType.NVarchar2)
            ,new OracleParameter("v_ticket", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = betId;
            oPARAMS[3].Value = users;
            oPARAMS[4].Value = ticket;
            oPARAMS[5].Value = channel;
            oPARAMS[6].Value = language;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getMoney with serviceId, gameId and language and returns the
        /// DataSet.
        /// </summary>
        public static DataSet getMoney(string serviceId, string gameId, string language)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getMoney";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)

            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = language;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.getParams with serviceId, gameId, language, groupCode and code.
        /// Note that groupCode comes before code in both the signature and the parameter array.
        /// </summary>
        public static DataSet getParams(string serviceId, string gameId, string language, string groupCode, string code)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getParams";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_gameId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("v_groupCode", OracleDbType.NVarchar2)
            ,new OracleParameter("v_code", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = language;
            oPARAMS[3].Value = groupCode;
            oPARAMS[4].Value = code;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }


        /// <summary>
        /// Calls LOTO_REPORT_PKG.getCurentTerm with serviceId, gameId and language and returns the
        /// DataSet.
        /// </summary>
        public static DataSet getCurentTerm(string serviceId, string gameId, string language)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.getCurentTerm";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_serviceId", OracleDbType.NVarchar2)
            , new OracleParameter("v_gameId", OracleDbType.NVarchar2)
            ,new OracleParameter("v_language", OracleDbType.NVarchar2)
            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = serviceId;
            oPARAMS[1].Value = gameId;
            oPARAMS[2].Value = language;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Sends msisdn, ip, errCode, message and channel to LOTO_REPORT_PKG.tokenUpCheckPin and
        /// returns the DataSet from its cursor.
        /// </summary>
        public static DataSet TKupdateCheckPin(string msisdn, string ip, string errCode, string message, string channel)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.tokenUpCheckPin";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_msisdn", OracleDbType.NVarchar2)
            ,new OracleParameter("v_ip", OracleDbType.NVarchar2)
            ,new OracleParameter("v_errCode", OracleDbType.NVarchar2)
            ,new OracleParameter("v_message", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)

            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = msisdn;
            oPARAMS[1].Value = ip;
            oPARAMS[2].Value = errCode;
            oPARAMS[3].Value = message;
            oPARAMS[4].Value = channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }

        /// <summary>
        /// Calls LOTO_REPORT_PKG.tokenCheckSpamCheckPin with msisdn, ip and channel. It takes three
        /// inputs, so channel is at index 2 and P_RESULT at 3.
        /// </summary>
        public static DataSet TKcheckSpamCheckPin(string msisdn, string ip, string channel)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.tokenCheckSpamCheckPin";
            // The three text inputs are v_msisdn, v_ip and v_channel, and the assignments below
            // fill indexes 0 to 2 in that order.
            OracleParameter[] oPARAMS ={ new OracleParameter("v_msisdn", OracleDbType.NVarchar2)
            ,new OracleParameter("v_ip", OracleDbType.NVarchar2)
          
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)

            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = msisdn;
            oPARAMS[1].Value = ip;
        
            oPARAMS[2].Value = channel;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }


        /// <summary>
        /// Calls LOTO_REPORT_PKG.tokenCheck with ip, channel and token, in that order, and returns
        /// the DataSet.
        /// </summary>
        public static DataSet TKcheckToken(string ip, string channel, string token)
        {
            string sSQL = "";
            sSQL = "LOTO_REPORT_PKG.tokenCheck";
            OracleParameter[] oPARAMS ={ new OracleParameter("v_ip", OracleDbType.NVarchar2)
            ,new OracleParameter("v_channel", OracleDbType.NVarchar2)
            ,new OracleParameter("v_token", OracleDbType.NVarchar2)

            ,new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)};
            oPARAMS[0].Value = ip;
            oPARAMS[1].Value = channel;
            oPARAMS[2].Value = token;
            return DataAccess.getDataFromProcedure(sSQL, "", oPARAMS);
        }
    }
}
