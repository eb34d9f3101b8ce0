/*
 * Searches happy-call codes by running HAPPY_PKG.SEARCH_CODE through
 * DataAccess.getDataFromProcedure. It filters by user, service, code, date range and win type, and
 * returns the raw DataSet, or null if the call failed.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models
{
    public class happyDataAccess
    {
        public static DataSet SearchCode(string v_users, string v_serviceId, string v_code, string v_fromDate, string v_toDate, string v_winType)
        {
            String sp = "";
            sp = "HAPPY_PKG.SEARCH_CODE";
            // Binding is positional, so this array's order must match the procedure's parameter
            // list.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_users",OracleDbType.NVarchar2),
                new OracleParameter("v_serviceId",OracleDbType.NVarchar2),
                new OracleParameter("v_code",OracleDbType.NVarchar2),
                new OracleParameter("v_fromDate",OracleDbType.NVarchar2),
                new OracleParameter("v_toDate",OracleDbType.NVarchar2),
                new OracleParameter("v_winType",OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT",OracleDbType.RefCursor,ParameterDirection.Output)
            };
            // Values are assigned by index, so indexes 0 to 5 must line up with the parameter
            // names above; index 6 is the output cursor and takes no value.
            oraParam[0].Value = v_users;
            oraParam[1].Value = v_serviceId;
            oraParam[2].Value = v_code;
            oraParam[3].Value = v_fromDate;
            oraParam[4].Value = v_toDate;
            oraParam[5].Value = v_winType;

            return DataAccess.getDataFromProcedure(sp, "", oraParam);
        }
    }
}
