/*
 * Wraps stored procedures, nearly all in BALANCE_PKG plus one in LOTO_CMS_PKG, as static methods
 * that read and change records in an Oracle database. Most methods follow one pattern. Each names
 * a procedure and builds an OracleParameter array of NVarchar2 inputs that ends in a P_RESULT ref
 * cursor output. It then fills each input's Value by index and hands the set to
 * DataAccess.getDataFromProcedure, returning the DataSet it gives back. Three bulk methods open a
 * pooled connection themselves, start a ReadCommitted transaction, and array-bind column lists so
 * that one ExecuteNonQuery runs a procedure once per row before a single Commit. The class keeps
 * no state between calls, so the methods need no call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models.balance
{
    /// <summary>
    /// Every member is static, so callers reach the methods through the type name and no instance
    /// data is shared or needed.
    /// </summary>
    public class balanceDataAccess
    {
        /// <summary>
        /// Empty constructor: no member reads instance fields, so creating an instance has no
        /// effect on any call.
        /// </summary>
        public balanceDataAccess()
        {
        }

        /// <summary>
        /// Runs the procedure named by sSQL once per row in a single round trip, using Oracle array
        /// binding. dataColumn is read as columns, not rows: list 0 is msisdn, 1 type, 2 sv_id, 3
        /// action, 4 users. For example, five lists of three strings each give ArrayBindCount 3.
        /// The procedure then receives element 0 of every list, then element 1, then element 2, all
        /// inside one transaction committed at the end. dataColumn must hold at least five lists,
        /// or indexing throws before anything is sent.
        /// </summary>
        public static void InsertBulkBlackList(string sSQL, List<List<String>> dataColumn)
        {
            // Declared before the try so the finally block can still reach it and close the
            // connection whichever way the method exits.
            OracleConnection oraCnn = null;
            try
            {

                // The connection is taken and opened here instead of going through
                // getDataFromProcedure, so that the same connection can carry both the transaction
                // and the array-bound command below.
                oraCnn = DataAccess.getPoolingConnection();
                oraCnn.Open();
                // One ReadCommitted transaction covers the whole batch. Commit is reached only
                // after ExecuteNonQuery returns, so a batch that throws on any row is never
                // committed by this method.
                OracleTransaction osTransaction = oraCnn.BeginTransaction(IsolationLevel.ReadCommitted);
                // OracleCommand binds parameters by position unless BindByName is set, and it is
                // not set here. The order of the Add calls (msisdn, type, sv_id, action, users)
                // must therefore match the argument order of the procedure. The using block
                // disposes the command, while the connection is closed separately in finally.
                using (OracleCommand oraCmd = oraCnn.CreateCommand())
                {
                    // Because CommandType is StoredProcedure on the next line, sSQL is taken as a
                    // procedure name, not as SQL text.
                    oraCmd.CommandText = sSQL;
                    oraCmd.CommandType = CommandType.StoredProcedure;
                    // The row count comes from the first column alone. Every other array bound
                    // below is expected to hold the same number of elements, so callers must build
                    // all five lists to equal length. Three msisdns with only two types would not
                    // line up.
                    oraCmd.ArrayBindCount = dataColumn[0].Count;
                    // Attaching the transaction puts the batch inside osTransaction, so the single
                    // Commit below covers every row written by the one execute.
                    oraCmd.Transaction = osTransaction;
                    // ToArray copies the list into the string[] that array binding takes as a
                    // parameter value. Later changes to the caller's list do not affect what is
                    // sent.
                    string[] v_msisdn = dataColumn[0].ToArray();
                    OracleParameter msisdns = new OracleParameter("v_msisdn", OracleDbType.NVarchar2, ParameterDirection.Input);
                    msisdns.Value = v_msisdn;
                    msisdns.Size = DataAccess.maxLength(v_msisdn); // Longest element in col
                    oraCmd.Parameters.Add(msisdns);

                    // List index 1 feeds v_type. The position in dataColumn, not any name, decides
                    // which list reaches which procedure argument.
                    string[] v_type = dataColumn[1].ToArray();
                    OracleParameter types = new OracleParameter("v_type", OracleDbType.NVarchar2, ParameterDirection.Input);
                    types.Value = v_type;
                    types.Size = DataAccess.maxLength(v_type); // Longest element in col
                    oraCmd.Parameters.Add(types);

                    // List index 2 feeds v_sv_id. Its Size is computed the same way as in the
                    // other columns, from the longest string in this one array.
                    string[] v_sv_id = dataColumn[2].ToArray();
                    OracleParameter sid = new OracleParameter("v_sv_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    sid.Value = v_sv_id;
                    sid.Size = DataAccess.maxLength(v_sv_id);
                    oraCmd.Parameters.Add(sid);

                    // List index 3 feeds v_action, bound as NVarchar2 like every column here, so
                    // no value is converted before it is sent.
                    string[] v_action = dataColumn[3].ToArray();
                    OracleParameter actions = new OracleParameter("v_action", OracleDbType.NVarchar2, ParameterDirection.Input);
                    actions.Value = v_action;
                    actions.Size = DataAccess.maxLength(v_action); // Longest element in col
                    oraCmd.Parameters.Add(actions);

                    // List index 4 feeds v_users, the fifth and last array. A dataColumn with only
                    // four lists fails here with an index error that is not an OracleException.
                    string[] v_users = dataColumn[4].ToArray();
                    OracleParameter users = new OracleParameter("v_users", OracleDbType.NVarchar2, ParameterDirection.Input);
                    users.Value = v_users;
                    users.Size = DataAccess.maxLength(v_users);
                    oraCmd.Parameters.Add(users);


                    // One execute runs the procedure ArrayBindCount times. With three rows it runs
                    // for element 0, 1 and 2 in turn, and an error on any row throws out of this
                    // call before Commit.
                    oraCmd.ExecuteNonQuery();
                    // The only Commit in the method, reached only when the whole batch has
                    // executed without an exception.
                    osTransaction.Commit();
                }
            }
            catch (OracleException ex)
            {
                // Only OracleException is logged, and it goes to the console. Other exceptions,
                // such as a dataColumn with too few lists, skip this block unlogged but still pass
                // through finally.
                Console.WriteLine((ex).ToString());
                // A bare throw rethrows with the original stack trace, so the caller still sees
                // the database error after it is logged.
                throw;
            }
            finally
            {
                // Runs on success and failure alike. Closing a pooled connection hands it back to
                // the pool, and this is the only place the method releases it.
                oraCnn.Close();
            }
        }

        /// <summary>
        /// Calls REPORT_BY_CAMPAIGN with the user, a status and a date range, all as strings. Here
        /// status is the second argument, before the dates, in both the signature and the parameter
        /// array. reportTotalByCampaign and camGetListCalendar place status after the dates
        /// instead. Every argument is a string, so a swapped order still compiles.
        /// </summary>
        public static DataSet reportByCampaign(string v_users, string status, string v_fromDate, string v_toDate)
        {
            String sp = "";
            sp = "BALANCE_PKG.REPORT_BY_CAMPAIGN";
            // The array and the Value assignments below are tied only by index: 0 v_users, 1
            // v_status, 2 v_FROMDATE, 3 v_TODATE, 4 P_RESULT. Inserting a parameter in the middle
            // shifts every later index, and the assignments must shift with it.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_status",OracleDbType.NVarchar2),
                new OracleParameter("v_FROMDATE",OracleDbType.NVarchar2),
                new OracleParameter("v_TODATE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT",OracleDbType.RefCursor,ParameterDirection.Output)
            };
            // Only the four inputs get a Value. P_RESULT at index 4 is an output ref cursor, and
            // the procedure call fills it.
            oraParam[0].Value = v_users;
            oraParam[1].Value = status;
            // The dates stay strings; nothing in this method parses or checks their format before
            // they are bound.
            oraParam[2].Value = v_fromDate;
            oraParam[3].Value = v_toDate;

            // Returns whatever DataSet DataAccess.getDataFromProcedure produces for this procedure
            // and parameter array. This method adds no checks and no post-processing of its own.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Calls CAM_GET_REPORT_TOTAL. The dates come before status here, and an extra isDefault
        /// flag is bound as v_isDefault. Callers moving between this method and reportByCampaign
        /// must watch the different argument order.
        /// </summary>
        public static DataSet reportTotalByCampaign(string v_users, string v_fromDate, string v_toDate, string status, string isDefault)
        {
            String sp = "";
            sp = "BALANCE_PKG.CAM_GET_REPORT_TOTAL";
            // Index map: 0 v_users, 1 v_fromDate, 2 v_toDate, 3 v_status, 4 v_isDefault, 5
            // P_RESULT output.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_status",OracleDbType.NVarchar2),
                new OracleParameter("v_isDefault",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT",OracleDbType.RefCursor,ParameterDirection.Output)
            };
            oraParam[0].Value = v_users;
            oraParam[1].Value = v_fromDate;
            oraParam[2].Value = v_toDate;
            // status and isDefault land in slots 3 and 4, after the date range, matching the order
            // of the method arguments.
            oraParam[3].Value = status;
            oraParam[4].Value = isDefault;

            // As in every wrapper here, the DataSet from the shared helper is returned unchanged.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Lists records through COM_GET. The filters are id, user, name, code and a date range,
        /// followed by an order value and two paging values. All nine are strings bound as
        /// NVarchar2. A page of 20 rows starting at page 1 therefore arrives as the text "20" and
        /// "1", with no number conversion here.
        /// </summary>
        public static DataSet comGetList(string v_id, string v_users, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage)
        {
            String sp = "";
            sp = "BALANCE_PKG.COM_GET";
            // Ten slots: the nine inputs at indexes 0 to 8 in signature order, then P_RESULT at 9.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_name;
            oraParam[3].Value = v_code;
            oraParam[4].Value = v_fromDate;
            oraParam[5].Value = v_toDate;
            oraParam[6].Value = v_order;
            // v_rowsOnPage and v_seqPage fill slots 7 and 8 exactly as given, so an empty or
            // non-numeric page value reaches the procedure unchanged.
            oraParam[7].Value = v_rowsOnPage;
            oraParam[8].Value = v_seqPage;


            // Returns the DataSet built from the P_RESULT cursor by the shared helper.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet comInsert(string V_CODE, string V_NAME, string V_PHONE, string V_EMAIL, string V_ADDRESS, string V_DESCRIPTION, string V_NOTE, string V_USERS)
        {
            // Inserts through COM_INSERT. The eight text fields are bound in signature order,
            // followed by the P_RESULT cursor, and the method returns the DataSet built from that
            // cursor.
            String sp = "";
            sp = "BALANCE_PKG.COM_INSERT";
            // The eight inputs sit at indexes 0 to 7 and the output at 8; the assignments below
            // depend on this order.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_PHONE",OracleDbType.NVarchar2),
				new OracleParameter("V_EMAIL",OracleDbType.NVarchar2),
				new OracleParameter("V_ADDRESS",OracleDbType.NVarchar2),
				new OracleParameter("V_DESCRIPTION",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Slots 0 to 7 follow the signature exactly. V_USERS, the last input, is index 7, and
            // P_RESULT at 8 is left without a Value.
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_PHONE;
            oraParam[3].Value = V_EMAIL;
            oraParam[4].Value = V_ADDRESS;
            oraParam[5].Value = V_DESCRIPTION;
            oraParam[6].Value = V_NOTE;
            oraParam[7].Value = V_USERS;



            // Nothing is checked before the call; empty or null fields are handed over as they
            // are.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet comUpdate(string V_ID, string V_CODE, string V_NAME, string V_PHONE, string V_EMAIL, string V_ADDRESS, string V_DESCRIPTION, string V_NOTE, string V_USERS, string V_TYPE)
        {
            // Calls COM_UPDATE with the same fields as comInsert, plus V_ID first and V_TYPE last.
            // That makes eleven parameters in all, counting P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.COM_UPDATE";
            // With V_ID at index 0, every field shared with comInsert sits one place later here.
            // For example, V_NAME is index 2 here but index 1 in comInsert.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_PHONE",OracleDbType.NVarchar2),
				new OracleParameter("V_EMAIL",OracleDbType.NVarchar2),
				new OracleParameter("V_ADDRESS",OracleDbType.NVarchar2),
				new OracleParameter("V_DESCRIPTION",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Indexes 0 to 9 follow the method signature one to one; slot 10 is the output.
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_PHONE;
            oraParam[4].Value = V_EMAIL;
            oraParam[5].Value = V_ADDRESS;
            oraParam[6].Value = V_DESCRIPTION;
            oraParam[7].Value = V_NOTE;
            oraParam[8].Value = V_USERS;
            // V_TYPE at slot 9 is passed through untouched. This method does not branch on it or
            // read it.
            oraParam[9].Value = V_TYPE;



            // Returns the helper's DataSet; any outcome of the update is reported only through
            // that result.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet listSubGetList(string v_id, string v_users,string V_sub_type, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage, string v_isActive)
        {
            // Calls LIST_SUB_GET with V_sub_type as the third input, between v_users and v_name,
            // and v_isActive appended last. That gives eleven inputs before P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.LIST_SUB_GET";
            // Twelve slots in all. The extra V_sub_type at index 2 moves each remaining filter one
            // place later than in comGetList.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("V_sub_type",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_isActive",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            // V_sub_type at slot 2 keeps its mixed-case name exactly as written in the array
            // above.
            oraParam[2].Value = V_sub_type;
            oraParam[3].Value = v_name;
            oraParam[4].Value = v_code;
            oraParam[5].Value = v_fromDate;
            oraParam[6].Value = v_toDate;
            oraParam[7].Value = v_order;
            oraParam[8].Value = v_rowsOnPage;
            oraParam[9].Value = v_seqPage;
            // v_isActive at slot 10 is the final input; P_RESULT at 11 is left for the call to
            // fill.
            oraParam[10].Value = v_isActive;


            // The returned DataSet comes straight from the helper.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet blistSubInsert(string V_CODE, string V_NAME, string V_NOTE, string V_USERS,string V_SUB_TYPE)
        {
            // Calls LIST_SUB_INSERT with five inputs. V_SUB_TYPE is both the last method argument
            // and the last input slot, index 4, before P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.LIST_SUB_INSERT";
            // The order here is CODE, NAME, NOTE, USERS, SUB_TYPE, and the assignments below
            // follow it index by index.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_SUB_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Indexes 0 to 4 map straight from the signature; no field is defaulted or trimmed.
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = V_SUB_TYPE;


            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet blistSubUpdate(string V_ID, string V_CODE, string V_NAME,string V_SUB_TYPE, string V_NOTE, string V_USERS, string V_TYPE,string status)
        {
            // Calls LIST_SUB_UPDATE. Unlike blistSubInsert, V_SUB_TYPE sits at index 3 here,
            // before V_NOTE and V_USERS. The status argument is bound under the name V_STATUS at
            // index 7.
            String sp = "";
            sp = "BALANCE_PKG.LIST_SUB_UPDATE";
            // Nine slots: eight inputs with V_ID first, then the output cursor.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
                new OracleParameter("V_SUB_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
				new OracleParameter("V_STATUS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Index 3 takes V_SUB_TYPE and index 4 takes V_NOTE; this swaps their relative order
            // compared with blistSubInsert.
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_SUB_TYPE;
            oraParam[4].Value = V_NOTE;
            oraParam[5].Value = V_USERS;
            oraParam[6].Value = V_TYPE;
            // The lowercase status argument goes into the V_STATUS slot, the last input.
            oraParam[7].Value = status;


            // Returns the helper's DataSet unchanged.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet listSubFileGetList(string v_id, string v_users,string V_list_sub_id, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage)
        {
            // Calls LIST_SUB_FILE_GET. The filters match comGetList with V_list_sub_id added at
            // index 2. There is no isActive flag, so there are ten inputs plus P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.LIST_SUB_FILE_GET";
            // Eleven slots; V_list_sub_id at index 2 shifts the name, code, date and paging
            // filters one place later than in comGetList.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("V_list_sub_id",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            // V_list_sub_id fills slot 2 as given; an empty value is not replaced here.
            oraParam[2].Value = V_list_sub_id;
            oraParam[3].Value = v_name;
            oraParam[4].Value = v_code;
            oraParam[5].Value = v_fromDate;
            oraParam[6].Value = v_toDate;
            oraParam[7].Value = v_order;
            oraParam[8].Value = v_rowsOnPage;
            oraParam[9].Value = v_seqPage;


            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet blistSubFileInsert(string V_CODE, string V_NAME, string V_NOTE, string V_USERS,string V_LIST_SUB_ID,string V_FILE_ID,string V_FILE_NAME)
        {
            // Calls LIST_SUB_FILE_INSERT. The list id, file id and file name follow V_USERS at
            // indexes 4 to 6, so the first four slots line up with blistSubInsert.
            String sp = "";
            sp = "BALANCE_PKG.LIST_SUB_FILE_INSERT";
            // Eight slots: seven inputs, then P_RESULT at index 7.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_LIST_SUB_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_FILE_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_FILE_NAME",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            // Indexes 4 to 6 hold the list and file fields, in the same order as the last three
            // method arguments.
            oraParam[4].Value = V_LIST_SUB_ID;
            oraParam[5].Value = V_FILE_ID;
            oraParam[6].Value = V_FILE_NAME;


            // Returns the helper's DataSet; the file id and name are only passed through here.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet blistSubFileUpdate(string V_ID, string V_CODE, string V_NAME,string V_LIST_SUB_ID, string V_NOTE, string V_USERS, string V_TYPE, string status)
        {
            // Calls LIST_SUB_FILE_UPDATE with the same layout as blistSubUpdate, except that
            // V_LIST_SUB_ID takes the place of V_SUB_TYPE at index 3. status is again bound as
            // V_STATUS at index 7.
            String sp = "";
            sp = "BALANCE_PKG.LIST_SUB_FILE_UPDATE";
            // Nine slots; V_ID is first and P_RESULT is last.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
                new OracleParameter("V_LIST_SUB_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
				new OracleParameter("V_STATUS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The assignments follow the array one to one, from V_ID at 0 to status at 7.
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_LIST_SUB_ID;
            oraParam[4].Value = V_NOTE;
            oraParam[5].Value = V_USERS;
            oraParam[6].Value = V_TYPE;
            oraParam[7].Value = status;


            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet sortCodeGetList(string v_type, string v_users)
        {
            // Calls SORT_CODE_GET_LIST with just a type and the user. v_type comes first in both
            // the signature and the array.
            String sp = "";
            sp = "BALANCE_PKG.SORT_CODE_GET_LIST";
            // Three slots: two inputs, then the output cursor at index 2.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_type",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The two inputs are assigned straight from the arguments with no defaulting.
            oraParam[0].Value = v_type;
            oraParam[1].Value = v_users;


            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet changeStatus(string v_type, string v_id, string v_status, string v_users)
        {
            // Calls CHANGE_STATUS with type, id, status and user, in that order. This method does
            // not branch on v_type; all four strings are passed through as given.
            String sp = "";
            sp = "BALANCE_PKG.CHANGE_STATUS";
            // Five slots; the order type, id, status, users differs from the Insert and Update
            // methods, where the id, when present, comes first.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_type",OracleDbType.NVarchar2),
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_status",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // v_type takes slot 0 and v_id slot 1. Swapping these two arguments would still
            // compile, since both are strings.
            oraParam[0].Value = v_type;
            oraParam[1].Value = v_id;
            oraParam[2].Value = v_status;
            oraParam[3].Value = v_users;


            // Returns the DataSet built from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet balGetList(string v_id, string v_users, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage,string isActive)
        {
            // Calls BL_GET with the comGetList filter set, plus the isActive argument bound under
            // the name v_isActive at index 9.
            String sp = "";
            sp = "BALANCE_PKG.BL_GET";
            // Eleven slots: ten inputs at 0 to 9, then P_RESULT at 10.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_isActive",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_name;
            oraParam[3].Value = v_code;
            oraParam[4].Value = v_fromDate;
            oraParam[5].Value = v_toDate;
            oraParam[6].Value = v_order;
            oraParam[7].Value = v_rowsOnPage;
            oraParam[8].Value = v_seqPage;
            // The method argument isActive fills the v_isActive slot, the last input.
            oraParam[9].Value = isActive;

            // Returns the helper's DataSet unchanged.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet balInsert(string V_CODE, string V_NAME, string V_MIN, string V_MAX, string V_NOTE, string V_USERS)
        {
            // Calls BL_INSERT. V_MIN and V_MAX are strings like every other field, so a bound of
            // 100 arrives as "100". No numeric check, and no check that min is below max, happens
            // in this method.
            String sp = "";
            sp = "BALANCE_PKG.BL_INSERT";
            // Seven slots; V_MIN and V_MAX sit at indexes 2 and 3, right after the name.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_MIN",OracleDbType.NVarchar2),
				new OracleParameter("V_MAX",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Indexes 0 to 5 follow the signature; P_RESULT at 6 gets no Value.
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_MIN;
            oraParam[3].Value = V_MAX;
            oraParam[4].Value = V_NOTE;
            oraParam[5].Value = V_USERS;



            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet balUpdate(string V_ID, string V_CODE, string V_NAME, string V_MIN, string V_MAX, string V_NOTE, string V_USERS, string V_TYPE)
        {
            // Calls BL_UPDATE with V_ID first and V_TYPE last around the balInsert fields, giving
            // nine parameters counting P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.BL_UPDATE";
            // V_ID at index 0 moves V_MIN and V_MAX to 3 and 4 here, compared with 2 and 3 in
            // balInsert.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_MIN",OracleDbType.NVarchar2),
				new OracleParameter("V_MAX",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_MIN;
            oraParam[4].Value = V_MAX;
            oraParam[5].Value = V_NOTE;
            oraParam[6].Value = V_USERS;
            // V_TYPE at slot 7 is passed on without being read here.
            oraParam[7].Value = V_TYPE;


            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet expGetList(string v_id, string v_users, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage, string v_isActive)
        {
            // Calls EP_GET with the same ten inputs, in the same order, as balGetList; only the
            // procedure name differs.
            String sp = "";
            sp = "BALANCE_PKG.EP_GET";
            // Eleven slots, from v_id at 0 to v_isActive at 9, then P_RESULT.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_isActive",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_name;
            oraParam[3].Value = v_code;
            oraParam[4].Value = v_fromDate;
            oraParam[5].Value = v_toDate;
            oraParam[6].Value = v_order;
            oraParam[7].Value = v_rowsOnPage;
            oraParam[8].Value = v_seqPage;
            // v_isActive at slot 9 closes the inputs; this method does not default it when it is
            // empty.
            oraParam[9].Value = v_isActive;

            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet expInsert(string V_CODE, string V_NAME, string V_TOTAL_DAY_USE, string V_NOTE, string V_USERS,string min,string max)
        {
            // Calls EP_INSERT. min and max are the last two method arguments and are bound to
            // V_MIN and V_MAX at indexes 5 and 6, after V_USERS. In balInsert, V_MIN and V_MAX sit
            // at 2 and 3 instead.
            String sp = "";
            sp = "BALANCE_PKG.EP_INSERT";
            // Eight slots; V_TOTAL_DAY_USE at index 2 is a string like the rest, so a count such
            // as 30 travels as "30".
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_TOTAL_DAY_USE",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_MIN",OracleDbType.NVarchar2),
                new OracleParameter("V_MAX",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_TOTAL_DAY_USE;
            oraParam[3].Value = V_NOTE;
            oraParam[4].Value = V_USERS;
            // The lowercase min and max arguments fill V_MIN and V_MAX at slots 5 and 6.
            oraParam[5].Value = min;
            oraParam[6].Value = max;



            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet expUpdate(string V_ID, string V_CODE, string V_NAME, string V_TOTAL_DAY_USE, string V_NOTE, string V_USERS, string V_TYPE,string min,string max)
        {
            // Calls EP_UPDATE. V_ID at 0 shifts the expInsert fields one place later, V_TYPE sits
            // at index 6, and min and max follow it at indexes 7 and 8.
            String sp = "";
            sp = "BALANCE_PKG.EP_UPDATE";
            // Ten slots; V_TYPE comes before V_MIN and V_MAX here, matching the order of the
            // method arguments.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_TOTAL_DAY_USE",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("V_MIN",OracleDbType.NVarchar2),
                new OracleParameter("V_MAX",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_TOTAL_DAY_USE;
            oraParam[4].Value = V_NOTE;
            oraParam[5].Value = V_USERS;
            // V_TYPE at slot 6 is passed through; min and max come next.
            oraParam[6].Value = V_TYPE;
            oraParam[7].Value = min;
            oraParam[8].Value = max;



            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }



        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet paramGetList(string v_id, string v_users)
        {
            // Calls PAM_GET with just an id and the user.
            String sp = "";
            sp = "BALANCE_PKG.PAM_GET";
            // Three slots: v_id, v_users, then the output cursor.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet paramInsert(string V_CODE, string V_SVALUES,
            string V_NOTE, string V_STATUS, string V_CODE_GROUP, string V_DISPLAY0, string V_DISPLAY1, string V_DISPLAY2,
            string V_DISPLAY3, string V_DISPLAY4,string V_DISPLAY5,string V_GAME_ID,string V_CHANNEL, string V_USERS)
        {
            // Calls PAM_INSERT with fourteen inputs. The six values V_DISPLAY0 to V_DISPLAY5
            // occupy indexes 5 to 10. V_GAME_ID, V_CHANNEL and V_USERS follow at 11 to 13, and
            // P_RESULT is at 14.
            String sp = "";
            sp = "BALANCE_PKG.PAM_INSERT";
            // Fifteen slots. Because the six display fields are consecutive, adding or removing
            // one shifts V_GAME_ID, V_CHANNEL and V_USERS.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_SVALUES",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_STATUS",OracleDbType.NVarchar2),
                new OracleParameter("V_CODE_GROUP",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY0",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY1",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY2",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY3",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY4",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY5",OracleDbType.NVarchar2),
                new OracleParameter("V_GAME_ID",OracleDbType.NVarchar2),
                 new OracleParameter("V_CHANNEL",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Indexes 0 to 13 follow the signature, which spans three source lines but keeps the
            // array order.
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_SVALUES;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_STATUS;
            oraParam[4].Value = V_CODE_GROUP;
            oraParam[5].Value = V_DISPLAY0;
            oraParam[6].Value = V_DISPLAY1;
            oraParam[7].Value = V_DISPLAY2;
            oraParam[8].Value = V_DISPLAY3;
            oraParam[9].Value = V_DISPLAY4;
            oraParam[10].Value = V_DISPLAY5;
            oraParam[11].Value = V_GAME_ID;
            oraParam[12].Value = V_CHANNEL;
            // V_USERS at slot 13 is the last input; P_RESULT at 14 stays unset.
            oraParam[13].Value = V_USERS;



            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet paramUpdate(string V_ID, string V_CODE, string V_SVALUES,
            string V_NOTE, string V_STATUS, string V_CODE_GROUP, string V_DISPLAY0, string V_DISPLAY1, string V_DISPLAY2,
            string V_DISPLAY3, string V_DISPLAY4, string V_DISPLAY5,string V_GAME_ID, string V_CHANNEL,
            string V_USERS, string V_TYPE)
        {
            // Calls PAM_UPDATE. V_ID is added at index 0 and V_TYPE at 15, so every paramInsert
            // field moves up one place. That gives seventeen parameters with P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.PAM_UPDATE";
            // For example, V_DISPLAY0 is index 6 here but index 5 in paramInsert, and V_USERS is
            // index 14 here but index 13 there.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_SVALUES",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_STATUS",OracleDbType.NVarchar2),
                new OracleParameter("V_CODE_GROUP",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY0",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY1",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY2",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY3",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY4",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY5",OracleDbType.NVarchar2),
                new OracleParameter("V_GAME_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_CHANNEL",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The assignments run from V_ID at 0 to V_TYPE at 15, one per argument.
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_SVALUES;
            oraParam[3].Value = V_NOTE;
            oraParam[4].Value = V_STATUS;
            oraParam[5].Value = V_CODE_GROUP;
            oraParam[6].Value = V_DISPLAY0;
            oraParam[7].Value = V_DISPLAY1;
            oraParam[8].Value = V_DISPLAY2;
            oraParam[9].Value = V_DISPLAY3;
            oraParam[10].Value = V_DISPLAY4;
            oraParam[11].Value = V_DISPLAY5;
            oraParam[12].Value = V_GAME_ID;
            oraParam[13].Value = V_CHANNEL;
            oraParam[14].Value = V_USERS;
            oraParam[15].Value = V_TYPE;


            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet usersGetList(string v_id, string v_users)
        {
            // Calls USERS_GET with an id and the user.
            String sp = "";
            sp = "BALANCE_PKG.USERS_GET";
            // Three slots; the output cursor is last.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;

            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet usersInsert(string V_USERNAME, string V_PASSWORD,
            string V_ROLE, string V_COUNTRY_CODE, string V_IS_LOCK, string V_TOTAL_FALSE, string V_TIME_LOCK,
            string V_NOTE,string V_USERS)
        {
            // Calls USERS_INSERT. V_IS_LOCK, V_TOTAL_FALSE and V_TIME_LOCK are passed as strings
            // in slots 4 to 6. V_PASSWORD is bound at index 1 as an ordinary NVarchar2 input, with
            // no transformation in this method.
            String sp = "";
            sp = "BALANCE_PKG.USERS_INSERT";
            // Ten slots: nine inputs, then P_RESULT at index 9.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_USERNAME",OracleDbType.NVarchar2),
				new OracleParameter("V_PASSWORD",OracleDbType.NVarchar2),
				new OracleParameter("V_ROLE",OracleDbType.NVarchar2),
				new OracleParameter("V_COUNTRY_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_IS_LOCK",OracleDbType.NVarchar2),
                new OracleParameter("V_TOTAL_FALSE",OracleDbType.NVarchar2),
                new OracleParameter("V_TIME_LOCK",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // V_USERNAME at slot 0 and V_USERS at slot 8 are separate values. Both are strings, so
            // swapping them would still compile.
            oraParam[0].Value = V_USERNAME;
            oraParam[1].Value = V_PASSWORD;
            oraParam[2].Value = V_ROLE;
            oraParam[3].Value = V_COUNTRY_CODE;
            oraParam[4].Value = V_IS_LOCK;
            oraParam[5].Value = V_TOTAL_FALSE;
            oraParam[6].Value = V_TIME_LOCK;
            oraParam[7].Value = V_NOTE;
            oraParam[8].Value = V_USERS;



            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet usersUpdate(string V_ID, string V_USERNAME, string V_PASSWORD,
            string V_ROLE, string V_COUNTRY_CODE, string V_IS_LOCK, string V_TOTAL_FALSE, string V_TIME_LOCK,
            string V_NOTE, string V_USERS, string V_TYPE)
        {
            // Calls USERS_UPDATE, with V_ID at 0 and V_TYPE at 10 around the usersInsert fields,
            // so each shared field sits one index later than in usersInsert.
            String sp = "";
            sp = "BALANCE_PKG.USERS_UPDATE";
            // Twelve slots; P_RESULT is at index 11.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_USERNAME",OracleDbType.NVarchar2),
				new OracleParameter("V_PASSWORD",OracleDbType.NVarchar2),
				new OracleParameter("V_ROLE",OracleDbType.NVarchar2),
				new OracleParameter("V_COUNTRY_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_IS_LOCK",OracleDbType.NVarchar2),
                new OracleParameter("V_TOTAL_FALSE",OracleDbType.NVarchar2),
                new OracleParameter("V_TIME_LOCK",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // V_USERNAME is index 1 and V_USERS index 9; keep the two apart when changing this
            // list.
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_USERNAME;
            oraParam[2].Value = V_PASSWORD;
            oraParam[3].Value = V_ROLE;
            oraParam[4].Value = V_COUNTRY_CODE;
            oraParam[5].Value = V_IS_LOCK;
            oraParam[6].Value = V_TOTAL_FALSE;
            oraParam[7].Value = V_TIME_LOCK;
            oraParam[8].Value = V_NOTE;
            oraParam[9].Value = V_USERS;
            oraParam[10].Value = V_TYPE;



            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet svGetList(string v_id, string v_users, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage, string isActive)
        {
            // Calls SV_GET with the balGetList filter layout; isActive goes to v_isActive at index
            // 9.
            String sp = "";
            sp = "BALANCE_PKG.SV_GET";
            // Eleven slots, the same order as balGetList and expGetList.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_isActive",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_name;
            oraParam[3].Value = v_code;
            oraParam[4].Value = v_fromDate;
            oraParam[5].Value = v_toDate;
            oraParam[6].Value = v_order;
            oraParam[7].Value = v_rowsOnPage;
            oraParam[8].Value = v_seqPage;
            // isActive fills slot 9 as given.
            oraParam[9].Value = isActive;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet svInsert(string V_CODE, string V_NAME, string V_DESCRIPTION, string V_SHORT_CODE, string V_COMMAND_REGISTER, 
            string V_CONTENT_EN,string V_CONTENT_FR,string V_CONTENT_LC ,string V_NOTE, string V_COMPANY_ID, string V_USERS,string msgRegisterSuccess,string msgRegisterFlase,string msgConfirm)
        {
            // Calls SV_INSERT with fourteen inputs. The last three method arguments are bound
            // under the names V_USSD_MSG_REGISTER_SUC, V_USSD_MSG_REGISTER_FAIL and V_USSD_CONFIRM
            // at indexes 11 to 13.
            String sp = "";
            sp = "BALANCE_PKG.SV_INSERT";
            // Fifteen slots; V_CONTENT_EN, V_CONTENT_FR and V_CONTENT_LC at 5 to 7 are three
            // separate text fields, each bound as NVarchar2.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_DESCRIPTION",OracleDbType.NVarchar2),
				new OracleParameter("V_SHORT_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_COMMAND_REGISTER",OracleDbType.NVarchar2),
				new OracleParameter("V_CONTENT_EN",OracleDbType.NVarchar2),
                new OracleParameter("V_CONTENT_FR",OracleDbType.NVarchar2),
                new OracleParameter("V_CONTENT_LC",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_COMPANY_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_MSG_REGISTER_SUC",OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_MSG_REGISTER_FAIL", OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_CONFIRM", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Indexes 0 to 10 follow the first eleven arguments; the message arguments fill 11 to
            // 13 below.
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_DESCRIPTION;
            oraParam[3].Value = V_SHORT_CODE;
            oraParam[4].Value = V_COMMAND_REGISTER;
            oraParam[5].Value = V_CONTENT_EN;
            oraParam[6].Value = V_CONTENT_FR;
            oraParam[7].Value = V_CONTENT_LC;
            oraParam[8].Value = V_NOTE;
            oraParam[9].Value = V_COMPANY_ID;
            oraParam[10].Value = V_USERS;
            // msgRegisterSuccess, msgRegisterFlase and msgConfirm go to slots 11, 12 and 13, in
            // that order.
            oraParam[11].Value = msgRegisterSuccess;
            oraParam[12].Value = msgRegisterFlase;
            oraParam[13].Value = msgConfirm;



            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet svUpdate(string V_ID, string V_CODE, string V_NAME, string V_DESCRIPTION, string V_SHORT_CODE, string V_COMMAND_REGISTER, 
            string V_CONTENT_EN, string V_CONTENT_FR, string V_CONTENT_LC, string V_NOTE, string V_COMPANY_ID, string V_USERS,string V_TYPE,
            string msgRegisterSuccess, string msgRegisterFlase, string msgConfirm)
        {
            // Calls SV_UPDATE. V_ID is first, and V_TYPE at index 12 sits between V_USERS and the
            // three message fields, which move to 13 to 15. The method signature puts V_TYPE in
            // the same place.
            String sp = "";
            sp = "BALANCE_PKG.SV_UPDATE";
            // Seventeen slots in all, with P_RESULT at index 16.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_DESCRIPTION",OracleDbType.NVarchar2),
				new OracleParameter("V_SHORT_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_COMMAND_REGISTER",OracleDbType.NVarchar2),
				new OracleParameter("V_CONTENT_EN",OracleDbType.NVarchar2),
				new OracleParameter("V_CONTENT_FR",OracleDbType.NVarchar2),
                new OracleParameter("V_CONTENT_LC",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_COMPANY_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_MSG_REGISTER_SUC",OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_MSG_REGISTER_FAIL", OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_CONFIRM", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_DESCRIPTION;
            oraParam[4].Value = V_SHORT_CODE;
            oraParam[5].Value = V_COMMAND_REGISTER;
            oraParam[6].Value = V_CONTENT_EN;
            oraParam[7].Value = V_CONTENT_FR;
            oraParam[8].Value = V_CONTENT_LC;
            oraParam[9].Value = V_NOTE;
            oraParam[10].Value = V_COMPANY_ID;
            oraParam[11].Value = V_USERS;
            // V_TYPE takes slot 12; the message arguments follow at 13 to 15.
            oraParam[12].Value = V_TYPE;
            oraParam[13].Value = msgRegisterSuccess;
            oraParam[14].Value = msgRegisterFlase;
            oraParam[15].Value = msgConfirm;



            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet svAddGetList(string v_id, string v_users, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage)
        {
            // Calls SVADD_GET with the nine comGetList filters and no isActive flag.
            String sp = "";
            sp = "BALANCE_PKG.SVADD_GET";
            // Ten slots: nine inputs, then P_RESULT at index 9.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_name;
            oraParam[3].Value = v_code;
            oraParam[4].Value = v_fromDate;
            oraParam[5].Value = v_toDate;
            oraParam[6].Value = v_order;
            oraParam[7].Value = v_rowsOnPage;
            oraParam[8].Value = v_seqPage;


            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet svAddInsert(string V_CODE, string V_NAME, string V_ADD_TYPE, string V_NUMBER_DISPLAY, string V_PRIORITY,
            string V_SERVICE_ID, string V_NOTE, string V_USERS)
        {
            // Calls SVADD_INSERT. V_PRIORITY and V_SERVICE_ID are strings at indexes 4 and 5, and
            // this method does not check them against any other record.
            String sp = "";
            sp = "BALANCE_PKG.SVADD_INSERT";
            // Nine slots; V_USERS is the last input at index 7.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_ADD_TYPE",OracleDbType.NVarchar2),
				new OracleParameter("V_NUMBER_DISPLAY",OracleDbType.NVarchar2),
				new OracleParameter("V_PRIORITY",OracleDbType.NVarchar2),
				new OracleParameter("V_SERVICE_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The assignments follow the signature from V_CODE at 0 to V_USERS at 7.
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_ADD_TYPE;
            oraParam[3].Value = V_NUMBER_DISPLAY;
            oraParam[4].Value = V_PRIORITY;
            oraParam[5].Value = V_SERVICE_ID;
            oraParam[6].Value = V_NOTE;
            oraParam[7].Value = V_USERS;



            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet svAddUpdate(string V_ID, string V_CODE, string V_NAME, string V_ADD_TYPE, string V_NUMBER_DISPLAY, string V_PRIORITY,
            string V_SERVICE_ID, string V_NOTE, string V_USERS, string V_TYPE)
        {
            // Calls SVADD_UPDATE, with V_ID at 0 and V_TYPE at 9 around the svAddInsert fields.
            String sp = "";
            sp = "BALANCE_PKG.SVADD_UPDATE";
            // Eleven slots; every svAddInsert field sits one index later here.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_ADD_TYPE",OracleDbType.NVarchar2),
				new OracleParameter("V_NUMBER_DISPLAY",OracleDbType.NVarchar2),
				new OracleParameter("V_PRIORITY",OracleDbType.NVarchar2),
				new OracleParameter("V_SERVICE_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_ADD_TYPE;
            oraParam[4].Value = V_NUMBER_DISPLAY;
            oraParam[5].Value = V_PRIORITY;
            oraParam[6].Value = V_SERVICE_ID;
            oraParam[7].Value = V_NOTE;
            oraParam[8].Value = V_USERS;
            // V_TYPE at slot 9 is passed on unread.
            oraParam[9].Value = V_TYPE;



            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camGetList(string v_id, string v_users, string v_name, string v_code, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage, string v_status, string isDefault, string isMyservice)
        {
            // Calls CAM_GET with the comGetList filters plus v_status, v_isDefault and
            // v_isMyservice at indexes 9 to 11, giving twelve inputs before P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.CAM_GET";
            // Thirteen slots; the three campaign flags follow the paging values.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_name",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_status",OracleDbType.NVarchar2),
                new OracleParameter("v_isDefault",OracleDbType.NVarchar2),
                new OracleParameter("v_isMyservice",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_name;
            oraParam[3].Value = v_code;
            oraParam[4].Value = v_fromDate;
            oraParam[5].Value = v_toDate;
            oraParam[6].Value = v_order;
            oraParam[7].Value = v_rowsOnPage;
            oraParam[8].Value = v_seqPage;
            // v_status, isDefault and isMyservice fill slots 9, 10 and 11.
            oraParam[9].Value = v_status;
            oraParam[10].Value = isDefault;
            oraParam[11].Value = isMyservice;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camGetListCalendar(string v_users, string v_fromDate, string v_toDate, string status)
        {
            // Calls CAM_GET_CALENDAR with the user, a date range and a status. Status comes last
            // here, as in reportTotalByCampaign, not second as in reportByCampaign.
            String sp = "";
            sp = "BALANCE_PKG.CAM_GET_CALENDAR";
            // Five slots; the dates are strings and are not parsed here.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_status",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_users;
            oraParam[1].Value = v_fromDate;
            oraParam[2].Value = v_toDate;
            oraParam[3].Value = status;


            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camInsert(string V_CODE, string V_NAME, string V_FROM_DATE, string V_TO_DATE, string V_FROM_HOUR,
            string V_TO_HOUR, string V_RULE_ADD, string V_PRIORITY, string V_BALANCE_ID, string V_EXPIRE_DATE_ID, 
            string V_STATUS, string V_NOTE, string V_USERS,string V_NUMBERDIS,string addType,string title, string isDefault, string isMyservice)
        {
            // Calls CAM_INSERT with eighteen inputs. Several method arguments are bound under
            // other names: V_NUMBERDIS as V_DISPLAY at 13, addType as V_ADD_TYPE at 14, title as
            // V_TITLE at 15, isDefault as V_DEFAULT at 16 and isMyservice as V_MYSERVICE at 17.
            String sp = "";
            sp = "BALANCE_PKG.CAM_INSERT";
            // Nineteen slots. The dates and hours at indexes 2 to 5 are strings, so their format
            // is not checked here.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_FROM_DATE",OracleDbType.NVarchar2),
				new OracleParameter("V_TO_DATE",OracleDbType.NVarchar2),
				new OracleParameter("V_FROM_HOUR",OracleDbType.NVarchar2),
				new OracleParameter("V_TO_HOUR",OracleDbType.NVarchar2),
				new OracleParameter("V_RULE_ADD",OracleDbType.NVarchar2),
				new OracleParameter("V_PRIORITY",OracleDbType.NVarchar2),
				new OracleParameter("V_BALANCE_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_EXPIRE_DATE_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_STATUS",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY",OracleDbType.NVarchar2),
                new OracleParameter("V_ADD_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("V_TITLE",OracleDbType.NVarchar2),
                new OracleParameter("V_DEFAULT",OracleDbType.NVarchar2),
                new OracleParameter("V_MYSERVICE",OracleDbType.NVarchar2),
                 new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Indexes 0 to 12 map straight from the first thirteen arguments, from V_CODE to
            // V_USERS.
            oraParam[0].Value = V_CODE;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_FROM_DATE;
            oraParam[3].Value = V_TO_DATE;
            oraParam[4].Value = V_FROM_HOUR;
            oraParam[5].Value = V_TO_HOUR;
            oraParam[6].Value = V_RULE_ADD;
            oraParam[7].Value = V_PRIORITY;
            oraParam[8].Value = V_BALANCE_ID;
            oraParam[9].Value = V_EXPIRE_DATE_ID;
            oraParam[10].Value = V_STATUS;
            oraParam[11].Value = V_NOTE;
            oraParam[12].Value = V_USERS;
            // From here the renamed arguments fill slots 13 to 17, in the order the array lists
            // them.
            oraParam[13].Value = V_NUMBERDIS;
            oraParam[14].Value = addType;
            oraParam[15].Value = title;
            oraParam[16].Value = isDefault;
            oraParam[17].Value = isMyservice;



            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camUpdate(string V_ID, string V_CODE,string V_NAME, string V_FROM_DATE, string V_TO_DATE, string V_FROM_HOUR,
            string V_TO_HOUR ,string V_RULE_ADD, string V_PRIORITY, string V_BALANCE_ID, string V_EXPIRE_DATE_ID, 
            string V_STATUS, string V_NOTE, string V_USERS,string V_TYPE,string DISPLAY,string addType,string title,string isDefault,string isMyService)
        {
            // Calls CAM_UPDATE. V_ID at 0 and V_TYPE at 14 join the camInsert fields, so V_DISPLAY
            // moves to 15 and V_MYSERVICE ends at 19. That gives twenty-one parameters with
            // P_RESULT.
            String sp = "";
            sp = "BALANCE_PKG.CAM_UPDATE";
            // The same renames as in camInsert apply here: DISPLAY becomes V_DISPLAY, addType
            // V_ADD_TYPE, title V_TITLE, isDefault V_DEFAULT and isMyService V_MYSERVICE.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_CODE",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_FROM_DATE",OracleDbType.NVarchar2),
				new OracleParameter("V_TO_DATE",OracleDbType.NVarchar2),
				new OracleParameter("V_FROM_HOUR",OracleDbType.NVarchar2),
				new OracleParameter("V_TO_HOUR",OracleDbType.NVarchar2),
				new OracleParameter("V_RULE_ADD",OracleDbType.NVarchar2),
                new OracleParameter("V_PRIORITY",OracleDbType.NVarchar2),
                new OracleParameter("V_BALANCE_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_EXPIRE_DATE_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_STATUS",OracleDbType.NVarchar2),
                new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("V_DISPLAY",OracleDbType.NVarchar2),
                new OracleParameter("V_ADD_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("V_TITLE",OracleDbType.NVarchar2),
                new OracleParameter("V_DEFAULT",OracleDbType.NVarchar2),
                new OracleParameter("V_MYSERVICE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Each shared field sits one index later than in camInsert; for example, V_STATUS is
            // 11 here and 10 there.
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CODE;
            oraParam[2].Value = V_NAME;
            oraParam[3].Value = V_FROM_DATE;
            oraParam[4].Value = V_TO_DATE;
            oraParam[5].Value = V_FROM_HOUR;
            oraParam[6].Value = V_TO_HOUR;
            oraParam[7].Value = V_RULE_ADD;
            oraParam[8].Value = V_PRIORITY;
            oraParam[9].Value = V_BALANCE_ID;
            oraParam[10].Value = V_EXPIRE_DATE_ID;
            oraParam[11].Value = V_STATUS;
            oraParam[12].Value = V_NOTE;
            oraParam[13].Value = V_USERS;
            // V_TYPE fills slot 14, before the display and flag fields.
            oraParam[14].Value = V_TYPE;
            oraParam[15].Value = DISPLAY;
            oraParam[16].Value = addType;
            oraParam[17].Value = title;
            oraParam[18].Value = isDefault;
            oraParam[19].Value = isMyService;



            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Calls CAM_COPPY with only the id, bound as v_id. Whatever the procedure returns through
        /// P_RESULT comes back as the DataSet.
        /// </summary>
        public static DataSet camCopy(string id)
        {
            String sp = "";
            sp = "BALANCE_PKG.CAM_COPPY";
            // Two slots: one input and the output cursor.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = id;

            // Returns the helper's DataSet unchanged.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camBalGetList(string v_id, string v_users,string v_campaignId, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage,string channel,string language)
        {
            // Calls CAM_BAL_GET, with v_campaignId at index 2 as a filter. channel and language
            // are bound as Varchar2 at indexes 8 and 9, not NVarchar2 as in camBalInsert.
            String sp = "";
            sp = "BALANCE_PKG.CAM_BAL_GET";
            // Eleven slots: ten inputs, then P_RESULT.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_campaignId",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.Varchar2),
                new OracleParameter("v_language",OracleDbType.Varchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_campaignId;
            oraParam[3].Value = v_fromDate;
            oraParam[4].Value = v_toDate;
            oraParam[5].Value = v_order;
            oraParam[6].Value = v_rowsOnPage;
            oraParam[7].Value = v_seqPage;
            // channel and language fill slots 8 and 9 as given.
            oraParam[8].Value = channel;
            oraParam[9].Value = language;

            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camBalInsert(string V_CAMPAING_ID,string V_REF_ID,
            string V_NOTE,string V_USERS, string v_channel, string v_language)
        {
            // Calls CAM_BAL_INSERT with a campaign id and a reference id, plus channel and
            // language as NVarchar2 at indexes 4 and 5.
            String sp = "";
            sp = "BALANCE_PKG.CAM_BAL_INSERT";
            // Seven slots; P_RESULT is at index 6.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The assignments follow the signature from slot 0 to slot 5.
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camBalUpdate(string V_CAMPAING_ID, string V_REF_ID,
            string V_NOTE, string V_USERS, string v_channel, string v_language,string id,string type)
        {
            // Calls CAM_BAL_UPDATE. Unlike most update methods here, V_ID and V_TYPE come last, at
            // indexes 6 and 7, after the insert fields. The method signature also takes id and
            // type last.
            String sp = "";
            sp = "BALANCE_PKG.CAM_BAL_UPDATE";
            // Nine slots; the first six match camBalInsert index for index.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;
            // id and type fill slots 6 and 7.
            oraParam[6].Value = id;
            oraParam[7].Value = type;


            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camSubGetList(string v_id, string v_users, string v_campaignId, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage,string channel,string language)
        {
            // Calls CAM_SUB_GET, which mirrors camBalGetList parameter for parameter, including
            // Varchar2 for channel and language.
            String sp = "";
            sp = "BALANCE_PKG.CAM_SUB_GET";
            // Eleven slots, v_id at 0 through v_language at 9, then the output cursor.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_campaignId",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.Varchar2),
                new OracleParameter("v_language",OracleDbType.Varchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_campaignId;
            oraParam[3].Value = v_fromDate;
            oraParam[4].Value = v_toDate;
            oraParam[5].Value = v_order;
            oraParam[6].Value = v_rowsOnPage;
            oraParam[7].Value = v_seqPage;
            oraParam[8].Value = channel;
            oraParam[9].Value = language;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camSubInsert(string V_CAMPAING_ID, string V_REF_ID,
            string V_NOTE, string V_USERS, string v_channel, string v_language)
        {
            // Calls CAM_SUB_INSERT with the same six inputs, in the same order, as camBalInsert.
            String sp = "";
            sp = "BALANCE_PKG.CAM_SUB_INSERT";
            // Seven slots; channel and language are NVarchar2 here.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;

            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camSubUpdate(string V_CAMPAING_ID, string V_REF_ID,
            string V_NOTE, string V_USERS, string v_channel, string v_language, string id,string type)
        {
            // Calls CAM_SUB_UPDATE, with id and type last at indexes 6 and 7, as in camBalUpdate.
            String sp = "";
            sp = "BALANCE_PKG.CAM_SUB_UPDATE";
            // Nine slots; only the procedure name differs from camBalUpdate.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;
            oraParam[6].Value = id;
            oraParam[7].Value = type;


            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camExpGetList(string v_id, string v_users, string v_campaignId, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage,string channel,string language)
        {
            // Calls CAM_EXP_GET with the same ten-input layout as camBalGetList, including
            // Varchar2 channel and language.
            String sp = "";
            sp = "BALANCE_PKG.CAM_EXP_GET";
            // Eleven slots, with the campaign id at index 2.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_campaignId",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.Varchar2),
                new OracleParameter("v_language",OracleDbType.Varchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_campaignId;
            oraParam[3].Value = v_fromDate;
            oraParam[4].Value = v_toDate;
            oraParam[5].Value = v_order;
            oraParam[6].Value = v_rowsOnPage;
            oraParam[7].Value = v_seqPage;
            oraParam[8].Value = channel;
            oraParam[9].Value = language;

            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camExpInsert(string V_CAMPAING_ID, string V_REF_ID,
            string V_NOTE, string V_USERS, string v_channel, string v_language)
        {
            // Calls CAM_EXP_INSERT with the campaign id, reference id, note, user, channel and
            // language, in that order.
            String sp = "";
            sp = "BALANCE_PKG.CAM_EXP_INSERT";
            // Seven slots, identical in order to camBalInsert.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camExpUpdate(string V_CAMPAING_ID, string V_REF_ID,
            string V_NOTE, string V_USERS, string v_channel, string v_language, string id,string type)
        {
            // Calls CAM_EXP_UPDATE, with id and type appended at indexes 6 and 7 after the insert
            // fields.
            String sp = "";
            sp = "BALANCE_PKG.CAM_EXP_UPDATE";
            // Nine slots; P_RESULT is at index 8.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;
            oraParam[6].Value = id;
            oraParam[7].Value = type;


            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camScGetList(string v_id, string v_users, string v_campaignId, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage, string channel, string language)
        {
            // Calls CAM_SC_GET with the shared campaign child-list layout; channel and language
            // are Varchar2 at indexes 8 and 9.
            String sp = "";
            sp = "BALANCE_PKG.CAM_SC_GET";
            // Eleven slots, in the same order as camBalGetList.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_campaignId",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.Varchar2),
                new OracleParameter("v_language",OracleDbType.Varchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_campaignId;
            oraParam[3].Value = v_fromDate;
            oraParam[4].Value = v_toDate;
            oraParam[5].Value = v_order;
            oraParam[6].Value = v_rowsOnPage;
            oraParam[7].Value = v_seqPage;
            oraParam[8].Value = channel;
            oraParam[9].Value = language;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camScInsert(string V_CAMPAING_ID, string V_REF_ID,
            string V_NOTE, string V_USERS, string v_channel, string v_language)
        {
            // Calls CAM_SC_INSERT with six inputs, in the same order as the other campaign child
            // inserts.
            String sp = "";
            sp = "BALANCE_PKG.CAM_SC_INSERT";
            // Seven slots; all inputs are NVarchar2.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;

            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camScUpdate(string V_CAMPAING_ID, string V_REF_ID,
            string V_NOTE, string V_USERS, string v_channel, string v_language, string id,string type)
        {
            // Calls CAM_SC_UPDATE, with id and type last at indexes 6 and 7.
            String sp = "";
            sp = "BALANCE_PKG.CAM_SC_UPDATE";
            // Nine slots, matching camBalUpdate.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_REF_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
                new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("v_channel",OracleDbType.NVarchar2),
                new OracleParameter("v_language",OracleDbType.NVarchar2),
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_REF_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = v_channel;
            oraParam[5].Value = v_language;
            oraParam[6].Value = id;
            oraParam[7].Value = type;


            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camAddGetList(string v_id, string v_users, string v_campaignId, string v_fromDate, string v_toDate, string v_order, string v_rowsOnPage, string v_seqPage)
        {
            // Calls CAMADD_GET with eight inputs. Unlike the other campaign child lists, it has no
            // channel or language filter.
            String sp = "";
            sp = "BALANCE_PKG.CAMADD_GET";
            // Nine slots; P_RESULT is at index 8.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_campaignId",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_order",OracleDbType.NVarchar2),
                new OracleParameter("v_rowsOnPage",OracleDbType.NVarchar2),
                new OracleParameter("v_seqPage",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_campaignId;
            oraParam[3].Value = v_fromDate;
            oraParam[4].Value = v_toDate;
            oraParam[5].Value = v_order;
            oraParam[6].Value = v_rowsOnPage;
            oraParam[7].Value = v_seqPage;

            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camAddInsert(string V_CAMPAING_ID, string V_SERVICE_ADD_ID,
            string V_NOTE, string V_USERS,string ussdDisplay,string keyRegister)
        {
            // Calls CAMADD_INSERT. ussdDisplay and keyRegister are bound as V_USSD_DIS and
            // V_KEY_REGIS at indexes 4 and 5.
            String sp = "";
            sp = "BALANCE_PKG.CAMADD_INSERT";
            // Seven slots; V_SERVICE_ADD_ID at index 1 is where the campaign child inserts use
            // V_REF_ID.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_SERVICE_ADD_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_DIS",OracleDbType.NVarchar2),
                new OracleParameter("V_KEY_REGIS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_CAMPAING_ID;
            oraParam[1].Value = V_SERVICE_ADD_ID;
            oraParam[2].Value = V_NOTE;
            oraParam[3].Value = V_USERS;
            oraParam[4].Value = ussdDisplay;
            oraParam[5].Value = keyRegister;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet camAddUpdate(string V_ID,string V_CAMPAING_ID, string V_SERVICE_ADD_ID,
            string V_NOTE, string V_USERS,string V_TYPE,string ussdDisplay,string keyRegister)
        {
            // Calls CAMADD_UPDATE. V_ID is first and V_TYPE sits at index 5, before the two USSD
            // fields, unlike camBalUpdate where id and type come last.
            String sp = "";
            sp = "BALANCE_PKG.CAMADD_UPDATE";
            // Nine slots; the USSD fields are at 6 and 7 here, against 4 and 5 in camAddInsert.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
                new OracleParameter("V_CAMPAING_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_SERVICE_ADD_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NOTE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("V_USSD_DIS",OracleDbType.NVarchar2),
                new OracleParameter("V_KEY_REGIS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_CAMPAING_ID;
            oraParam[2].Value = V_SERVICE_ADD_ID;
            oraParam[3].Value = V_NOTE;
            oraParam[4].Value = V_USERS;
            oraParam[5].Value = V_TYPE;
            oraParam[6].Value = ussdDisplay;
            oraParam[7].Value = keyRegister;

            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }



        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet ADMIN_USERS_FUNCTION(string role)
        {
            // Calls ADMIN_GET_ROLE with the role string bound as v_role; one input and the cursor.
            String sp = "";
            sp = "BALANCE_PKG.ADMIN_GET_ROLE";
            // Two slots; the role is passed as given.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_role",OracleDbType.NVarchar2),
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = role;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet ADMIN_USERS_INFO(string v_users, string v_pass)
        {
            // Calls ADMIN_LOGIN. The method argument v_users is bound under the name v_user, and
            // v_pass follows at index 1. The method returns the cursor's DataSet and does not
            // itself decide whether the login matched.
            String sp = "";
            sp = "BALANCE_PKG.ADMIN_LOGIN";
            // Three slots: user, pass, then the output cursor.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_user",OracleDbType.NVarchar2),
				new OracleParameter("v_pass",OracleDbType.NVarchar2),
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_users;
            oraParam[1].Value = v_pass;

            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet ngamGetList(string v_id, string v_users)
        {
            // Calls TMP_GET with an id and the user.
            String sp = "";
            sp = "BALANCE_PKG.TMP_GET";
            // Three slots; the output cursor is last.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_id;
            oraParam[1].Value = v_users;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet ngamInsert(string V_NAME, string V_SV, string V_MSG,
            string V_FD, string V_TD, string V_PC, string V_ADD_TYPE,
            string V_USERS)
        {
            // Calls TMP_INSERT. V_SV, V_MSG, V_FD, V_TD and V_PC are passed as given, in signature
            // order, at indexes 1 to 5.
            String sp = "";
            sp = "BALANCE_PKG.TMP_INSERT";
            // Nine slots: eight inputs, then P_RESULT at index 8.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_SV",OracleDbType.NVarchar2),
				new OracleParameter("V_MSG",OracleDbType.NVarchar2),
				new OracleParameter("V_FD",OracleDbType.NVarchar2),
				new OracleParameter("V_TD",OracleDbType.NVarchar2),
				new OracleParameter("V_PC",OracleDbType.NVarchar2),
				new OracleParameter("V_ADD_TYPE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The assignments follow the array from V_NAME at 0 to V_USERS at 7.
            oraParam[0].Value = V_NAME;
            oraParam[1].Value = V_SV;
            oraParam[2].Value = V_MSG;
            oraParam[3].Value = V_FD;
            oraParam[4].Value = V_TD;
            oraParam[5].Value = V_PC;
            oraParam[6].Value = V_ADD_TYPE;
            oraParam[7].Value = V_USERS;



            // Returns the DataSet from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for BalanceDataAccess class.
        /// </summary>   
        public static DataSet ngamUpdate(string V_ID,string V_NAME, string V_SV, 
            string V_MSG,string V_FD, string V_TD, string V_PC, string V_ADD_TYPE,
            string V_USERS,string V_TYPE)
        {
            // Calls TMP_UPDATE, with V_ID at 0 and V_TYPE at 9 around the ngamInsert fields.
            String sp = "";
            sp = "BALANCE_PKG.TMP_UPDATE";
            // Eleven slots; each ngamInsert field is one index later here.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("V_ID",OracleDbType.NVarchar2),
				new OracleParameter("V_NAME",OracleDbType.NVarchar2),
				new OracleParameter("V_SV",OracleDbType.NVarchar2),
                new OracleParameter("V_MSG",OracleDbType.NVarchar2),
                new OracleParameter("V_FD",OracleDbType.NVarchar2),
				new OracleParameter("V_TD",OracleDbType.NVarchar2),
				new OracleParameter("V_PC",OracleDbType.NVarchar2),
				new OracleParameter("V_ADD_TYPE",OracleDbType.NVarchar2),
				new OracleParameter("V_USERS",OracleDbType.NVarchar2),
				new OracleParameter("V_TYPE",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = V_ID;
            oraParam[1].Value = V_NAME;
            oraParam[2].Value = V_SV;
            oraParam[3].Value = V_MSG;
            oraParam[4].Value = V_FD;
            oraParam[5].Value = V_TD;
            oraParam[6].Value = V_PC;
            oraParam[7].Value = V_ADD_TYPE;
            oraParam[8].Value = V_USERS;
            oraParam[9].Value = V_TYPE;
            


            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Calls BLACK_GET. msisdn, type and svid bind to v_msisdn, v_type and v_sv_id, the same
        /// names InsertBulkBlackList uses for its first three array columns, with the user at index
        /// 3.
        /// </summary>
        public static DataSet blackGettList(string msisdn, string type, string svid, string v_users)
        {
            String sp = "";
            sp = "BALANCE_PKG.BLACK_GET";
            // Five slots; every filter is a single string here, not an array.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_msisdn",OracleDbType.NVarchar2),
                new OracleParameter("v_type",OracleDbType.NVarchar2),
                new OracleParameter("v_sv_id",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = msisdn;
            oraParam[1].Value = type;
            oraParam[2].Value = svid;
            oraParam[3].Value = v_users;



            // Returns the DataSet built from P_RESULT.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }

        /// <summary>
        /// This is the one call that targets LOTO_CMS_PKG instead of BALANCE_PKG. It passes the
        /// random id, user, result, status and note, in that order, and still returns the P_RESULT
        /// cursor as a DataSet through the same helper.
        /// </summary>
        public static DataSet lkpw_result_update(string v_randomId, string v_users,
            string v_result, string v_status, string v_note)
        {
            String sp = "";
            sp = "LOTO_CMS_PKG.lkpw_result_update";
            // Six slots; v_randomId comes first, unlike the BALANCE_PKG updates that start with an
            // id named V_ID.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_randomId",OracleDbType.NVarchar2),
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_result",OracleDbType.NVarchar2),
                new OracleParameter("v_status",OracleDbType.NVarchar2),
                new OracleParameter("v_note",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            oraParam[0].Value = v_randomId;
            oraParam[1].Value = v_users;
            oraParam[2].Value = v_result;
            oraParam[3].Value = v_status;
            oraParam[4].Value = v_note;

            // Returns the helper's DataSet.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }


        /// <summary>
        /// Method for balanceDataAccess class.
        /// </summary>   
        public static void InsertBulkExport(string sSQL, List<List<String>> dataColumn)
        {
            // Follows the same connection, transaction and array-binding steps as
            // InsertBulkBlackList, but with seven columns. These are 0 export id, 1 winner id, 2
            // msisdn, 3 money, 4 random id, 5 bet id and 6 winner code. dataColumn needs at least
            // seven lists, each as long as the first.
            OracleConnection oraCnn = null;
            try
            {

                // The connection is opened here so the transaction and the command share it.
                oraCnn = DataAccess.getPoolingConnection();
                oraCnn.Open();
                // Commit below is reached only after the whole batch has executed, so a failure on
                // any row leaves this transaction uncommitted.
                OracleTransaction osTransaction = oraCnn.BeginTransaction(IsolationLevel.ReadCommitted);
                // The command binds by position, so the seven Add calls must stay in the
                // procedure's argument order.
                using (OracleCommand oraCmd = oraCnn.CreateCommand())
                {
                    oraCmd.CommandText = sSQL;
                    oraCmd.CommandType = CommandType.StoredProcedure;
                    // The row count comes from column 0. For example, 250 export rows means every
                    // one of the seven arrays must hold 250 strings, and the procedure runs 250
                    // times inside one ExecuteNonQuery.
                    oraCmd.ArrayBindCount = dataColumn[0].Count;
                    oraCmd.Transaction = osTransaction;
                    string[] v_export_id = dataColumn[0].ToArray();
                    OracleParameter exportIds = new OracleParameter("v_export_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    exportIds.Value = v_export_id;
                    exportIds.Size = DataAccess.maxLength(v_export_id); // Longest element in col
                    oraCmd.Parameters.Add(exportIds);

                    string[] v_winner_id = dataColumn[1].ToArray();
                    OracleParameter winnerIds = new OracleParameter("v_winner_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    winnerIds.Value = v_winner_id;
                    winnerIds.Size = DataAccess.maxLength(v_winner_id); // Longest element in col
                    oraCmd.Parameters.Add(winnerIds);

                    string[] v_msisdn = dataColumn[2].ToArray();
                    OracleParameter msisdns = new OracleParameter("v_msisdn", OracleDbType.NVarchar2, ParameterDirection.Input);
                    msisdns.Value = v_msisdn;
                    msisdns.Size = DataAccess.maxLength(v_msisdn);
                    oraCmd.Parameters.Add(msisdns);

                    // Money values stay strings bound as NVarchar2; no numeric conversion is made
                    // before binding.
                    string[] v_money = dataColumn[3].ToArray();
                    OracleParameter moneys = new OracleParameter("v_money", OracleDbType.NVarchar2, ParameterDirection.Input);
                    moneys.Value = v_money;
                    moneys.Size = DataAccess.maxLength(v_money); // Longest element in col
                    oraCmd.Parameters.Add(moneys);

                    // v_random_id is held in a variable named people. The C# variable name has no
                    // effect; only the order of Add calls and the parameter name matter.
                    string[] v_random_id = dataColumn[4].ToArray();
                    OracleParameter people = new OracleParameter("v_random_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    people.Value = v_random_id;
                    people.Size = DataAccess.maxLength(v_random_id);
                    oraCmd.Parameters.Add(people);

                    // List index 5 feeds v_bet_id; its Size comes from this array alone.
                    string[] v_bet_id = dataColumn[5].ToArray();
                    OracleParameter bet = new OracleParameter("v_bet_id", OracleDbType.NVarchar2, ParameterDirection.Input);
                    bet.Value = v_bet_id;
                    bet.Size = DataAccess.maxLength(v_bet_id);
                    oraCmd.Parameters.Add(bet);

                    // List index 6 feeds v_winner_code, the last column, so dataColumn must hold
                    // at least seven lists.
                    string[] v_winner_code = dataColumn[6].ToArray();
                    OracleParameter code = new OracleParameter("v_winner_code", OracleDbType.NVarchar2, ParameterDirection.Input);
                    code.Value = v_winner_code;
                    code.Size = DataAccess.maxLength(v_winner_code);
                    oraCmd.Parameters.Add(code);

                    // Runs the procedure once per row; an error on any row throws before Commit.
                    oraCmd.ExecuteNonQuery();
                    // The single Commit for all rows of the batch.
                    osTransaction.Commit();
                }
            }
            catch (OracleException ex)
            {
                // Only OracleException is logged; other exceptions propagate without logging but
                // still reach finally.
                Console.WriteLine((ex).ToString());
                throw;
            }
            finally
            {
                // Closes the pooled connection on every path through the method.
                oraCnn.Close();
            }
        }



        /// <summary>
        /// Array-binds four columns into the procedure named by sSQL: 0 users, 1 msisdn, 2 isLock,
        /// 3 note. The column order differs from InsertBulkBlackList, where msisdn is column 0, so
        /// a caller cannot reuse one method's list layout for the other.
        /// </summary>
        public static void InsertBulkBlack(string sSQL, List<List<String>> dataColumn)
        {
            // Kept outside the try so finally can close it.
            OracleConnection oraCnn = null;
            try
            {

                // A pooled connection is opened directly here, as in the other bulk methods.
                oraCnn = DataAccess.getPoolingConnection();
                oraCnn.Open();
                // One ReadCommitted transaction spans every row sent by the single execute.
                OracleTransaction osTransaction = oraCnn.BeginTransaction(IsolationLevel.ReadCommitted);
                // Binding is by position, so the Add order users, msisdn, isLock, note must match
                // the procedure.
                using (OracleCommand oraCmd = oraCnn.CreateCommand())
                {
                    oraCmd.CommandText = sSQL;
                    oraCmd.CommandType = CommandType.StoredProcedure;
                    // The row count comes from the users column. For example, 10 users with 10
                    // msisdns, 10 isLock values and 10 notes gives 10 executions.
                    oraCmd.ArrayBindCount = dataColumn[0].Count;
                    oraCmd.Transaction = osTransaction;
                    // Column 0 here is users, not msisdn.
                    string[] v_users = dataColumn[0].ToArray();
                    OracleParameter usersIds = new OracleParameter("v_users", OracleDbType.NVarchar2, ParameterDirection.Input);
                    usersIds.Value = v_users;
                    usersIds.Size = DataAccess.maxLength(v_users); // Longest element in col
                    oraCmd.Parameters.Add(usersIds);

                    string[] v_msisdn = dataColumn[1].ToArray();
                    OracleParameter msisdns = new OracleParameter("v_msisdn", OracleDbType.NVarchar2, ParameterDirection.Input);
                    msisdns.Value = v_msisdn;
                    msisdns.Size = DataAccess.maxLength(v_msisdn);
                    oraCmd.Parameters.Add(msisdns);

                    // isLock values are strings bound as NVarchar2, so whatever text the caller
                    // puts in is sent unchanged.
                    string[] v_isLock = dataColumn[2].ToArray();
                    OracleParameter isLocks = new OracleParameter("v_isLock", OracleDbType.NVarchar2, ParameterDirection.Input);
                    isLocks.Value = v_isLock;
                    isLocks.Size = DataAccess.maxLength(v_isLock); // Longest element in col
                    oraCmd.Parameters.Add(isLocks);

                    string[] v_note = dataColumn[3].ToArray();
                    OracleParameter notes = new OracleParameter("v_note", OracleDbType.NVarchar2, ParameterDirection.Input);
                    notes.Value = v_note;
                    notes.Size = DataAccess.maxLength(v_note); // Longest element in col
                    oraCmd.Parameters.Add(notes);



                    // Executes the batch; any row failure throws before Commit.
                    oraCmd.ExecuteNonQuery();
                    // Commit is reached only after every row has run.
                    osTransaction.Commit();
                }
            }
            catch (OracleException ex)
            {
                // Only OracleException is logged, then rethrown with its stack.
                Console.WriteLine((ex).ToString());
                throw;
            }
            finally
            {
                // Releases the connection whether the batch committed or threw.
                oraCnn.Close();
            }
        }

        /// <summary>
        /// Calls pro_get_update. V_TYPE is bound under the name v_prId and V_USERS under v_user;
        /// since the argument names and parameter names differ, only the index order links them.
        /// </summary>
        public static DataSet reload(string V_TYPE, string V_USERS)
        {
            String sp = "";
            sp = "BALANCE_PKG.pro_get_update";
            // Three slots: the two inputs, then the output cursor.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_prId",OracleDbType.NVarchar2),
				new OracleParameter("v_user",OracleDbType.NVarchar2),
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // V_TYPE fills slot 0 as the v_prId value, and V_USERS fills slot 1.
            oraParam[0].Value = V_TYPE;
            oraParam[1].Value = V_USERS;

            // Returns the DataSet built from the P_RESULT cursor.
            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }
    }
}
