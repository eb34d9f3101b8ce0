/*
 * Each static method runs one stored procedure of lks_pkg and returns the DataSet it yields. A
 * method fills an OracleParameter array with its arguments as NVarchar2 inputs, in the same order
 * as the method's parameters, and ends the array with an output RefCursor named P_RESULT. The
 * procedure name, an empty string and that array are then handed to
 * DataAccess.getDataFromProcedure, and its result is returned unchanged. The class has no fields,
 * so calls share no state here. All values, numbers and dates included, travel as strings with no
 * parsing or checks in this class.
 */
using CommonObj;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models
{
    public class lksDataAccess
    {
        /// <summary>
        /// The constructor is empty, and every method is static, so no instance is needed to reach
        /// the stored procedures.
        /// </summary>
        public lksDataAccess()
        {
        }

        /// <summary>
        /// Calls lks_pkg.LKS_BET with the user, service id, number list, money and times as
        /// NVarchar2 text. A money value such as "1000" is sent as the string "1000", not as a
        /// number.
        /// </summary>
        public static DataSet LKS_BET(string v_users, string v_serviceid, string v_listNumber, string v_money, string v_times)
        {
            DataSet result;
            string v_storeproc = "";

            //Tên store (Gridbase)
            v_storeproc = "lks_pkg.LKS_BET";

            // Six slots: the five inputs in argument order, then P_RESULT, which is the only
            // output parameter.
            OracleParameter[] p = new OracleParameter[6]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                new OracleParameter("v_listNumber", OracleDbType.NVarchar2),
                new OracleParameter("v_money", OracleDbType.NVarchar2),
                new OracleParameter("v_times", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Gan gia tri
            p[0].Value = v_users;
            p[1].Value = v_serviceid;
            p[2].Value = v_listNumber;
            p[3].Value = v_money;
            // Index 5, P_RESULT, gets no value because it is an output parameter.
            p[4].Value = v_times;

            // The empty second argument and the parameter array go straight to
            // DataAccess.getDataFromProcedure. Its DataSet is returned as is, with no null or
            // empty check.
            result = DataAccess.getDataFromProcedure(v_storeproc, "", p);
            return result;
        }

        /// <summary>
        /// Same pattern with seven slots: users, service id, status, date, top and isWin as text,
        /// then P_RESULT. A top of "10" is sent as the string "10", not as a number.
        /// </summary>
        public static DataSet LKS_BET_GET_LIST(string v_users, string v_serviceid, string v_status, string v_date, string v_top, string v_isWin)
        {
            DataSet result;
            string v_storeproc = "";

            //Tên store (Gridbase)
            v_storeproc = "lks_pkg.LKS_BET_GET_LIST";

            OracleParameter[] p = new OracleParameter[7]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                new OracleParameter("v_status", OracleDbType.NVarchar2),
                new OracleParameter("v_date", OracleDbType.NVarchar2),
                new OracleParameter("v_top", OracleDbType.NVarchar2),
                new OracleParameter("v_isWin", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Gan gia tri
            p[0].Value = v_users;
            p[1].Value = v_serviceid;
            p[2].Value = v_status;
            p[3].Value = v_date;
            p[4].Value = v_top;
            p[5].Value = v_isWin;

            result = DataAccess.getDataFromProcedure(v_storeproc, "", p);
            return result;
        }

        /// <summary>
        /// Four text inputs (users, service id, date, top) plus P_RESULT, so the array has five
        /// slots and index 4 stays unset.
        /// </summary>
        public static DataSet LKS_BET_GET_TOP_USERS(string v_users, string v_serviceid, string v_date, string v_top)
        {
            DataSet result;
            string v_storeproc = "";

            //Tên store (Gridbase)
            v_storeproc = "lks_pkg.LKS_BET_GET_TOP_USERS";

            OracleParameter[] p = new OracleParameter[5]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                new OracleParameter("v_date", OracleDbType.NVarchar2),
                new OracleParameter("v_top", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Gan gia tri
            p[0].Value = v_users;
            p[1].Value = v_serviceid;
            p[2].Value = v_date;
            p[3].Value = v_top;

            result = DataAccess.getDataFromProcedure(v_storeproc, "", p);
            return result;
        }

        /// <summary>
        /// Three text inputs plus P_RESULT. totalDay is passed as a string, so a value such as "7"
        /// is neither parsed nor range-checked here.
        /// </summary>
        public static DataSet LKS_BET_GET_TOTAL(string v_users, string v_serviceid, string v_totalDay)
        {
            DataSet result;
            string v_storeproc = "";

            //Tên store (Gridbase)
            v_storeproc = "lks_pkg.LKS_BET_GET_TOTAL";

            OracleParameter[] p = new OracleParameter[4]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                new OracleParameter("v_totalDay", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Gan gia tri
            p[0].Value = v_users;
            p[1].Value = v_serviceid;
            p[2].Value = v_totalDay;

            result = DataAccess.getDataFromProcedure(v_storeproc, "", p);
            return result;
        }

        /// <summary>
        /// The id argument is bound to the procedure parameter v_id; the array holds only that
        /// input and P_RESULT.
        /// </summary>
        public static DataSet LKS_RANDOM_GET(string id)
        {
            DataSet result;
            string v_storeproc = "";

            //Tên store (Gridbase)
            v_storeproc = "lks_pkg.LKS_RANDOM_GET";

            OracleParameter[] p = new OracleParameter[2]
            {
                new OracleParameter("v_id", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Gan gia tri
            p[0].Value = id;

            result = DataAccess.getDataFromProcedure(v_storeproc, "", p);
            return result;
        }

        /// <summary>
        /// id, status and date go to v_id, v_status and v_date in that order, and P_RESULT is the
        /// fourth slot.
        /// </summary>
        public static DataSet LKS_RANDOM_GET_BY_DATE(string id, string status, string date)
        {
            DataSet result;
            string v_storeproc = "";

            //Tên store (Gridbase)
            v_storeproc = "lks_pkg.LKS_RANDOM_GET_BY_DATE";

            OracleParameter[] p = new OracleParameter[4]
            {
                new OracleParameter("v_id", OracleDbType.NVarchar2),
                new OracleParameter("v_status", OracleDbType.NVarchar2),
                new OracleParameter("v_date", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Gan gia tri
            p[0].Value = id;
            p[1].Value = status;
            p[2].Value = date;

            result = DataAccess.getDataFromProcedure(v_storeproc, "", p);
            return result;
        }

        public static DataSet LKS_REPORT_TOTAL(string users, string serviceId, string fromDate, string toDate)
        {
            DataSet result;
            string v_storeproc = "";

            //Tên store (Gridbase)
            v_storeproc = "lks_pkg.LKS_REPORT_TOTAL";

            // fromDate is bound to v_tungay and toDate to v_denngay, and the service id goes to
            // v_serviceId with a capital I. Because the C# names differ from the Oracle names,
            // swapping the two date assignments below would swap which date reaches which
            // parameter.
            OracleParameter[] p = new OracleParameter[5]
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                new OracleParameter("v_tungay", OracleDbType.NVarchar2),
                new OracleParameter("v_denngay", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Gan gia tri
            p[0].Value = users;
            p[1].Value = serviceId;
            p[2].Value = fromDate;
            p[3].Value = toDate;
            result = DataAccess.getDataFromProcedure(v_storeproc, "", p);
            return result;
        }
    }
}
