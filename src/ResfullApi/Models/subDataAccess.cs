/*
 * Each method calls one Oracle stored procedure and returns its result as a DataSet. It sets the
 * procedure name, then builds an OracleParameter array. In that array every input is bound as an
 * NVarchar2 string and the last entry is an output RefCursor named P_RESULT. Both go to
 * DataAccess.getDataFromProcedure, with an empty string as the second argument. The methods are
 * static, share no state and need no call order, and none of them checks or converts its inputs
 * before the call.
 */
using Oracle.ManagedDataAccess.Client;
using System.Data;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    public class subDataAccess
    {
        #region coins
        /// <summary>
        /// The constructor does nothing; every member is static, so an instance holds no state and
        /// callers go through the class name.
        /// </summary>
        public subDataAccess()
        { }
        /// <summary>
        /// Calls MPS_PKG.COINS_BUY with the user, service id and subservice code. The C# argument
        /// n_serviceid is bound to v_serviceId and subserviceCode to v_subserviceCode, so the
        /// binding comes from the OracleParameter name strings and array position, not from the C#
        /// argument names.
        /// </summary>
        public static DataSet subBuyCoins(string v_users, string n_serviceid, string subserviceCode)
        {
            string strCmd = "";

            strCmd = "MPS_PKG.COINS_BUY";
            // ODP.NET binds by position unless the command's BindByName is set, so the order of
            // this array must follow the procedure's parameter list. P_RESULT is the only output
            // and is declared without a value.
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2){Value = v_users},
				new OracleParameter("v_serviceId", OracleDbType.NVarchar2){Value = n_serviceid},
				new OracleParameter("v_subserviceCode", OracleDbType.NVarchar2){Value = subserviceCode},
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        /// <summary>
        /// Takes the same inputs as subBuyCoins plus a type string for MPS_PKG.COINS_CHANGE; type
        /// is passed through unchanged, so its allowed values are whatever the procedure accepts.
        /// </summary>
        public static DataSet subChangeCoins(string v_users, string n_serviceid, string subserviceCode, string type)
        {
            string strCmd = "";

            strCmd = "MPS_PKG.COINS_CHANGE";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2){Value = v_users},
				new OracleParameter("v_serviceId", OracleDbType.NVarchar2){Value = n_serviceid},
				new OracleParameter("v_subserviceCode", OracleDbType.NVarchar2){Value = subserviceCode},
                new OracleParameter("v_type", OracleDbType.NVarchar2){Value = type},
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }

        /// <summary>
        /// totalCoins is a string bound as NVarchar2 to v_totalCoin, so a value such as "150"
        /// reaches the database as text; this method does no parsing, and "15a" would be sent
        /// exactly as given.
        /// </summary>
        public static DataSet subUpdateCoins(string v_users, string n_serviceid, string subserviceCode,string totalCoins, string type)
        {
            string strCmd = "";

            strCmd = "MPS_PKG.COINS_UPDATE";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2){Value = v_users},
				new OracleParameter("v_serviceId", OracleDbType.NVarchar2){Value = n_serviceid},
				new OracleParameter("v_subserviceCode", OracleDbType.NVarchar2){Value = subserviceCode},
                new OracleParameter("v_totalCoin", OracleDbType.NVarchar2){Value = totalCoins},
                new OracleParameter("v_type", OracleDbType.NVarchar2){Value = type},
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        /// <summary>
        /// Lists coin changes for a user and service, filtered by type, through
        /// MPS_PKG.COINS_GET_LIST; unlike the buy, change and update calls it takes no subservice
        /// code.
        /// </summary>
        public static DataSet subGetListChangeCoins(string v_users, string n_serviceid, string type)
        {
            string strCmd = "";

            strCmd = "MPS_PKG.COINS_GET_LIST";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2){Value = v_users},
				new OracleParameter("v_serviceId", OracleDbType.NVarchar2){Value = n_serviceid},
                new OracleParameter("v_type", OracleDbType.NVarchar2){Value = type},
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }

        /// <summary>
        /// fromDate binds to v_tungay and toDate to v_denngay as plain strings, so the caller must
        /// already use the date format the procedure expects; no parsing or range check happens
        /// before the call.
        /// </summary>
        public static DataSet subGetListHisCoins(string v_users, string n_serviceid, string type,string fromDate,string toDate)
        {
            string strCmd = "";

            strCmd = "MPS_PKG.COINS_GET_HIS";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2){Value = v_users},
				new OracleParameter("v_serviceId", OracleDbType.NVarchar2){Value = n_serviceid},
                new OracleParameter("v_type", OracleDbType.NVarchar2){Value = type},
                new OracleParameter("v_tungay", OracleDbType.NVarchar2){Value = fromDate},
                new OracleParameter("v_denngay", OracleDbType.NVarchar2){Value = toDate},
				new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        #endregion
        /// <summary>
        /// Calls api_pkg, a different package from the MPS_PKG lookups below. The six inputs are
        /// bound under the procedure's own names, including the n_ prefix on values that are still
        /// sent as strings.
        /// </summary>
        public static DataSet SUB_API_DK_HUY(string v_msisdn, string v_type_rg, string v_protocol, string n_packge, string n_sv_id, string v_note)
        {
            string strCmd = "";

            strCmd = "api_pkg.SUB_API_DK_HUY";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("v_type_rg", OracleDbType.NVarchar2){Value = v_type_rg},
                new OracleParameter("v_protocol", OracleDbType.NVarchar2){Value = v_protocol},
                new OracleParameter("n_packge", OracleDbType.NVarchar2){Value = n_packge},
                new OracleParameter("n_sv_id", OracleDbType.NVarchar2){Value = n_sv_id},
                new OracleParameter("v_note", OracleDbType.NVarchar2){Value = v_note},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        /// <summary>
        /// Binds the same two inputs, msisdn and service id, as SUB_API_GET_LIST and
        /// SUB_API_GET_SUBSEVICECODE; the three differ only in the procedure they call.
        /// </summary>
        public static DataSet SUB_API_CHECK_STATUS(string v_msisdn, string n_sv_id)
        {
            string strCmd = "";

            strCmd = "MPS_PKG.SUB_API_CHECK_STATUS";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("n_sv_id", OracleDbType.NVarchar2){Value = n_sv_id},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        //subuser/GetListByserviceId
        public static DataSet SUB_API_GET_LIST(string v_msisdn, string n_sv_id)
        {
            string strCmd = "";

            // No row limit or paging value is passed, so the size of the returned set is decided
            // entirely by the procedure.
            strCmd = "MPS_PKG.SUB_API_GET_LIST";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("n_sv_id", OracleDbType.NVarchar2){Value = n_sv_id},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }

        //subuser/GetSubserviceCode
        public static DataSet SUB_API_GET_SUBSEVICECODE(string v_msisdn, string n_sv_id)
        {
            string strCmd = "";

            // The procedure string is not derived from the method name and must match the database
            // object exactly as written here.
            strCmd = "MPS_PKG.SUB_API_GET_SUBSERVICRCODE";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("n_sv_id", OracleDbType.NVarchar2){Value = n_sv_id},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }

        //subuser/GetSubservice
        public static DataSet SUB_API_GET_SUBSEVICE(string v_type)
        {
            string strCmd = "";

            // Despite the method name, this calls MPS_PKG.GET_SERVICE_NEW with a single input
            // named ntype taken from v_type, and it applies no msisdn or service id filter.
            strCmd = "MPS_PKG.GET_SERVICE_NEW";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("ntype", OracleDbType.NVarchar2){Value = v_type},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        //sendmt/sendMT
        public static DataSet API_SEND_MT(string v_msisdn, string n_sv_id, string v_message)
        {
            string strCmd = "";

            // v_message is bound as NVarchar2, the national character type, so the text is sent in
            // the database's Unicode character set rather than the default one.
            strCmd = "api_pkg.API_SEND_MT";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("n_sv_id", OracleDbType.NVarchar2){Value = n_sv_id},
                new OracleParameter("v_message", OracleDbType.NVarchar2){Value = v_message},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        //sendmt/sendBulkMT
        public static DataSet API_SEND_BULK_MT(string n_sv_id, string v_message,string v_type)
        {
            // Unlike API_SEND_MT there is no msisdn: the bulk call passes only service id, message
            // and a type string, so no recipient list is supplied from here.
            string strCmd = "";

            strCmd = "api_pkg.API_SEND_BULK_MT";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("n_sv_id", OracleDbType.NVarchar2){Value = n_sv_id},
                new OracleParameter("v_message", OracleDbType.NVarchar2){Value = v_message},
                new OracleParameter("v_type", OracleDbType.NVarchar2){Value = v_type},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }

        //topup
        public static DataSet API_TOPUP(string v_msisdn, string n_sv_id,string v_money, string v_message)
        {
            string strCmd = "";

            // v_money is sent as a string, so an amount such as "10000" is not parsed or checked
            // for sign or range before api_pkg.API_TOPUP receives it.
            strCmd = "api_pkg.API_TOPUP";
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("n_sv_id", OracleDbType.NVarchar2){Value = n_sv_id},
                 new OracleParameter("v_money", OracleDbType.NVarchar2){Value = v_money},
                new OracleParameter("v_message", OracleDbType.NVarchar2){Value = v_message},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        //playgame/check
        public static DataSet PLAYGAME_CHECK(string v_msisdn, string n_sv_id)
        {
            string strCmd = "";

            strCmd = "MINI_GAME_PKG.CHECK_PLAY_GAME";
            // The C# arguments v_msisdn and n_sv_id are bound under the procedure-side names
            // v_users and v_serviceid, which differ from the names used in the subscriber calls
            // above.
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_users", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("v_serviceid", OracleDbType.NVarchar2){Value = n_sv_id},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        //playgame/update
        public static DataSet PLAYGAME_UPDATE(string playId,string score, string playKey)
        {
            string strCmd = "";

            strCmd = "MINI_GAME_PKG.UPDATE_PLAY_GAME";
            // score is a string, so "120" is not parsed here; playId and playKey share their names
            // with the fields of subCheckPlayGame in subObj.cs.
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_play_id", OracleDbType.NVarchar2){Value = playId},
                new OracleParameter("v_score", OracleDbType.NVarchar2){Value = score},
                new OracleParameter("v_playkey", OracleDbType.NVarchar2){Value = playKey},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        //playgame/top
        public static DataSet PLAYGAME_TOP(string v_fromdate,string v_todate, string v_top, string v_serviceid)
        {
            string strCmd = "";

            strCmd = "MINI_GAME_PKG.GET_TOP";
            // v_top is a string, so a count such as "10" reaches MINI_GAME_PKG.GET_TOP unparsed;
            // the from and to dates are also bound as strings, in that order.
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_fromdate", OracleDbType.NVarchar2){Value = v_fromdate},
                  new OracleParameter("v_todate", OracleDbType.NVarchar2){Value = v_todate},
                new OracleParameter("v_top", OracleDbType.NVarchar2){Value = v_top},
                new OracleParameter("v_serviceid", OracleDbType.NVarchar2){Value = v_serviceid},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
        //playgame/winner
        public static DataSet PLAYGAME_WIN(string v_fromdate, string v_todate, string v_top, string v_serviceid, string v_msisdn)
        {
            string strCmd = "";

            strCmd = "MINI_GAME_PKG.GET_WIN";
            // Takes PLAYGAME_TOP's four inputs in the same order and adds v_msisdn before the
            // cursor entry.
            OracleParameter[] cmdParams =
            {
                new OracleParameter("v_fromdate", OracleDbType.NVarchar2){Value = v_fromdate},
                new OracleParameter("v_todate", OracleDbType.NVarchar2){Value = v_todate},
                new OracleParameter("v_top", OracleDbType.NVarchar2){Value = v_top},
                new OracleParameter("v_serviceid", OracleDbType.NVarchar2){Value = v_serviceid},
                new OracleParameter("v_msisdn", OracleDbType.NVarchar2){Value = v_msisdn},
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            return DataAccess.getDataFromProcedure(strCmd, "", cmdParams);
        }
    }
}
