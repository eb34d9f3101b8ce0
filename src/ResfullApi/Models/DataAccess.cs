/*
 * Calls Oracle stored procedures and returns their results as DataSets. Each call opens a new
 * connection from the webConfig ConnectionString setting, adds the caller's parameters in order,
 * fills the DataSet from the ref-cursor output, and closes the connection. Failures are logged and
 * become a null DataSet, which is why callers test ds != null before reading Tables[0]. The two
 * OTP methods do not build parameters themselves; they delegate to bet.lotoDataAccess.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models
{
    public class DataAccess
    {
        public static OracleConnection getPoolingConnection()
        {
            return new OracleConnection(Common.GetValuesAppSetting("webConfig", "ConnectionString"));
        }

        // The longest value of an array-bound column: the size each of its elements may take.
        public static int maxLength(string[] values)
        {
            // The count starts at 1, so an empty array, or one holding only nulls and empty
            // strings, gives 1. For example, {"ab", null, "abcd"} gives 4.
            int max = 1;
            foreach (string v in values)
            {
                if (v != null && v.Length > max) max = v.Length;
            }
            return max;
        }

        public static DataSet getDataFromProcedure(string sp, string arrFields, OracleParameter[] oraParam)
        {
            OracleConnection conn = getPoolingConnection();
            try
            {
                // The connection is opened inside the try, and the finally block closes it whether
                // Fill succeeds or throws.
                conn.Open();
                OracleCommand cmd = conn.CreateCommand();
                cmd.CommandText = sp;
                cmd.CommandType = CommandType.StoredProcedure;
                // Parameters are bound in array order, and each method below puts the P_RESULT
                // cursor last.
                foreach (OracleParameter p in oraParam)
                    cmd.Parameters.Add(p);
                DataSet ds = new DataSet();
                // Fill reads the rows of the cursor output into one table of the DataSet.
                new OracleDataAdapter(cmd).Fill(ds);
                return ds;
            }
            catch (Exception e)
            {
                // Only e.Message reaches the log; the caller sees just null.
                Common.logger.Error("getDataFromProcedure " + sp + " failed: " + e.Message);
                return null;
            }
            finally
            {
                conn.Close();
            }
        }

        public static DataSet ERR_CODE_GET(string code, string serviceId, string channel, string language)
        {
            // Four text inputs are followed by the output cursor that carries the message row.
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_code", OracleDbType.NVarchar2) { Value = code },
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = serviceId },
                new OracleParameter("v_channel", OracleDbType.NVarchar2) { Value = channel },
                new OracleParameter("v_language", OracleDbType.NVarchar2) { Value = language },
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return getDataFromProcedure("api_pkg.ERR_CODE_GET", "", oraParam);
        }

        public static DataSet MPS_GET_BY_ID(string serviceId)
        {
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = serviceId },
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return getDataFromProcedure("MPS_PKG.MPS_GET_BY_ID", "", oraParam);
        }

        public static DataSet SEND_OTP(string msisdn, string serviceId, string channel, string language)
        {
            return bet.lotoDataAccess.otpSend(msisdn, serviceId, channel, language);
        }

        public static DataSet CONFIRM_OTP(string msisdn, string serviceId, string channel, string language, string otp)
        {
            // The callee takes otp before language, the reverse of this method's parameter order.
            return bet.lotoDataAccess.otpConfirm(msisdn, serviceId, channel, otp, language);
        }

        public static DataSet UPDATE_MPS_DB(string msisdn, string serviceId, string subService, string requestId, string otp, string status, string money, string note)
        {
            OracleParameter[] oraParam = new OracleParameter[]
            {
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2) { Value = msisdn },
                new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = serviceId },
                new OracleParameter("v_subService", OracleDbType.NVarchar2) { Value = subService },
                new OracleParameter("v_requestId", OracleDbType.NVarchar2) { Value = requestId },
                new OracleParameter("v_otp", OracleDbType.NVarchar2) { Value = otp },
                new OracleParameter("v_status", OracleDbType.NVarchar2) { Value = status },
                new OracleParameter("v_money", OracleDbType.NVarchar2) { Value = money },
                new OracleParameter("v_note", OracleDbType.NVarchar2) { Value = note },
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // status and money are sent as text, like every other value here.
            return getDataFromProcedure("MPS_PKG.UPDATE_MPS_DB", "", oraParam);
        }
    }
}
