/*
 * Wraps a set of Oracle stored procedures that handle subscription, charging, keyword, content and
 * zodiac-change requests, turning each call's plain string arguments into an array of typed Oracle
 * parameters. Every method follows the same path: it picks a package-qualified procedure name,
 * builds NVarchar2 input parameters plus a trailing ref-cursor output named P_RESULT, copies the
 * arguments into the inputs by index, and hands everything to DataAccess.getDataFromProcedure,
 * returning the DataSet it produces. No state is kept between calls, so the methods can be called
 * in any order. Values that look numeric, such as amounts and charge times, travel as strings, and
 * no parsing or checking of them happens here.
 */
using System;
using Oracle.ManagedDataAccess.Client;
using System.Data;

namespace ResfullApi.Models
{
    /// <summary>
    /// Holds only static procedure wrappers, and an instance has no fields, so creating one gives
    /// the static methods nothing they need.
    /// </summary>
    public class webserviceDataAccess
    {
        /// <summary>
        /// The constructor is empty because every member is static and is reached through the class
        /// name.
        /// </summary>
        public webserviceDataAccess()
        {
        }


        /// <summary>
        /// Calls MPS_PKG.PROCESS_SMS_SUB with eleven string inputs and one ref-cursor output. Index
        /// i of the array receives the i-th method argument, so username lands in slot 0 and
        /// transaction in slot 10. If a parameter is added, the declaration order and the index
        /// assignments must change together.
        /// </summary>
        public static DataSet ProcessSub(String username, String password, String serviceid, String msisdn, String chargetime, String paramss, String mode, String amount, String command, String prefix, String transaction)
        {
            string proces_name;
            // This package.procedure string is what getDataFromProcedure is asked to run, so a
            // rename on the database side means editing this literal.
            proces_name = "MPS_PKG.PROCESS_SMS_SUB ";
            // Each input is created with a name and the NVarchar2 type. The last entry is an
            // output ref cursor and is given no Value, because it is an output and the only slot
            // in this array through which the procedure's result can come back.
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_chargetime", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                            new OracleParameter("v_mode", OracleDbType.NVarchar2),
                                            new OracleParameter("v_amount", OracleDbType.NVarchar2),
                                            new OracleParameter("v_command", OracleDbType.NVarchar2),
                                            new OracleParameter("v_prefix", OracleDbType.NVarchar2),
                                            new OracleParameter("v_transaction", OracleDbType.NVarchar2),
                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            // Values are assigned after construction rather than in the initializer, so these
            // positions must line up with the names declared above; for example, parameters[3] is
            // v_msisdn.
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = serviceid;
            parameters[3].Value = msisdn;
            parameters[4].Value = chargetime;
            parameters[5].Value = paramss;
            parameters[6].Value = mode;
            parameters[7].Value = amount;
            parameters[8].Value = command;
            parameters[9].Value = prefix;
            parameters[10].Value = transaction;
            // The empty second argument and the parameter array are passed straight through. The
            // DataSet comes back unchanged from getDataFromProcedure, and any exception it raises
            // is not caught here.
            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }
        
        /// <summary>
        /// Takes the same eleven inputs as ProcessSub, with the same order and types, but sends
        /// them to MPS_PKG.PROCESS_SMS_SUB_CHECK. A caller can switch between the two methods
        /// without reordering arguments.
        /// </summary>
        public static DataSet ProcessCheckBuy1Time(String username, String password, String serviceid, String msisdn, String chargetime, String paramss, String mode, String amount, String command, String prefix, String transaction)
        {
            string proces_name;
            proces_name = "MPS_PKG.PROCESS_SMS_SUB_CHECK";
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_chargetime", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                            new OracleParameter("v_mode", OracleDbType.NVarchar2),
                                            new OracleParameter("v_amount", OracleDbType.NVarchar2),
                                            new OracleParameter("v_command", OracleDbType.NVarchar2),
                                            new OracleParameter("v_prefix", OracleDbType.NVarchar2),
                                            new OracleParameter("v_transaction", OracleDbType.NVarchar2),
                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            // The index mapping mirrors ProcessSub exactly: command goes in slot 8, prefix in slot
            // 9 and transaction in slot 10.
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = serviceid;
            parameters[3].Value = msisdn;
            parameters[4].Value = chargetime;
            parameters[5].Value = paramss;
            parameters[6].Value = mode;
            parameters[7].Value = amount;
            parameters[8].Value = command;
            parameters[9].Value = prefix;
            parameters[10].Value = transaction;
            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }

        /// <summary>
        /// Sends five inputs to HORO_CHANGE_ZODIAC in package HORO_PKG. It shares its parameter
        /// list and procedure name with changeZodiac, and only the package prefix differs, so the
        /// two methods reach different database packages with identical arguments.
        /// </summary>
        public static DataSet changeZodiacNew(String username, String password, String subServiceId, String msisdn, String paramss)
        {
            string proces_name;
            proces_name = "HORO_PKG.HORO_CHANGE_ZODIAC ";
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_subServiceId", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            // The five inputs map to slots 0 to 4, and the output cursor stays in slot 5.
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = subServiceId;
            parameters[3].Value = msisdn;
            parameters[4].Value = paramss;

            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }

        /// <summary>
        /// Has the same signature and parameter layout as changeZodiacNew but targets
        /// norbebex_pkg.HORO_CHANGE_ZODIAC, so choosing between the two methods picks the package
        /// and nothing else.
        /// </summary>
        public static DataSet changeZodiac(string username, string password, string subServiceId, string msisdn, string paramss)
        {
            string proces_name;
            proces_name = "norbebex_pkg.HORO_CHANGE_ZODIAC ";
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_subServiceId", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = subServiceId;
            parameters[3].Value = msisdn;
            parameters[4].Value = paramss;

            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }

        /// <summary>
        /// Calls MPS_PKG.PROCESS_USSD_SUB. Unlike the SMS methods, the argument list ends with
        /// transactionId, other_and_more and prefix, and there is no command argument.
        /// </summary>
        public static DataSet ProcessSubUssd(String username, String password, String serviceid, String msisdn, String chargetime, String paramss, String mode, String amount, String transactionId, String other_and_more, String prefix)
        {
            string proces_name;
            proces_name = "MPS_PKG.PROCESS_USSD_SUB ";
            // The third parameter is named v_servicename even though the method argument is called
            // serviceid; serviceid's value is written into it at index 2.
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_servicename", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_chargetime", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                            new OracleParameter("v_mode", OracleDbType.NVarchar2),
                                            new OracleParameter("v_amount", OracleDbType.NVarchar2),
                                            new OracleParameter("v_transactionId", OracleDbType.NVarchar2),
                                            new OracleParameter("v_other_and_more", OracleDbType.NVarchar2),
                                            new OracleParameter("v_prefix", OracleDbType.NVarchar2),
                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = serviceid;
            parameters[3].Value = msisdn;
            parameters[4].Value = chargetime;
            parameters[5].Value = paramss;
            parameters[6].Value = mode;
            parameters[7].Value = amount;
            parameters[8].Value = transactionId;
            parameters[9].Value = other_and_more;
            parameters[10].Value = prefix;
            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }

        /// <summary>
        /// Calls MPS_PKG.PROCESS_SMS_CHARGE. Here prefix comes before cmd, the reverse of
        /// ProcessSub. Arguments passed in ProcessSub's order would therefore land in the wrong
        /// slots: ProcessCharge(..., amount, "CMD", "PFX", tx) sends "CMD" as v_prefix and "PFX" as
        /// v_command.
        /// </summary>
        public static DataSet ProcessCharge(String username, String password, String serviceid,  String msisdn,  String chargetime, String paramss, String mode, String amount, String prefix, String cmd,  String transaction)
        {
            string proces_name;
            proces_name = "MPS_PKG.PROCESS_SMS_CHARGE ";
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_chargetime", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                            new OracleParameter("v_mode", OracleDbType.NVarchar2),
                                            new OracleParameter("v_amount", OracleDbType.NVarchar2),
                                            new OracleParameter("v_prefix", OracleDbType.NVarchar2),
                                            new OracleParameter("v_command", OracleDbType.NVarchar2),
                                            new OracleParameter("v_transaction", OracleDbType.NVarchar2),
                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = serviceid;
            parameters[3].Value = msisdn;
            parameters[4].Value = chargetime;
            parameters[5].Value = paramss;
            parameters[6].Value = mode;
            parameters[7].Value = amount;
            // prefix goes to slot 8 (v_prefix) and cmd to slot 9 (v_command), matching the
            // declarations above.
            parameters[8].Value = prefix;
            parameters[9].Value = cmd;
            parameters[10].Value = transaction;
            // As in the other SMS methods, transaction occupies the last input slot, index 10,
            // just before the cursor.
            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }

        /// <summary>
        /// Calls MPS_PKG.PROCESS_SMS_KEYWORD with exactly the same argument order as ProcessCharge,
        /// prefix before cmd. At the call site the two methods differ only in the procedure they
        /// reach.
        /// </summary>
        public static DataSet ProcessKeyWord(String username, String password ,String serviceid,String msisdn,String chargetime,String paramss,String mode,String amount,String prefix,String cmd ,String transaction)
        {
            string proces_name;
            proces_name = "MPS_PKG.PROCESS_SMS_KEYWORD ";
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_chargetime", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                            new OracleParameter("v_mode", OracleDbType.NVarchar2),
                                            new OracleParameter("v_amount", OracleDbType.NVarchar2),
                                            new OracleParameter("v_prefix", OracleDbType.NVarchar2),
                                            new OracleParameter("v_command", OracleDbType.NVarchar2),
                                            new OracleParameter("v_transaction", OracleDbType.NVarchar2),
                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = serviceid;
            parameters[3].Value = msisdn;
            parameters[4].Value = chargetime;
            parameters[5].Value = paramss;
            parameters[6].Value = mode;
            parameters[7].Value = amount;
            parameters[8].Value = prefix;
            parameters[9].Value = cmd;
            parameters[10].Value = transaction;
            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }
        /// <summary>
        /// Calls MPS_PKG.PROCESS_GET_CONTENT with nine inputs. It takes no charge time, command or
        /// transaction argument, and trangId sits in slot 4, where the SMS methods put chargetime.
        /// </summary>
        public static DataSet ProcessGetContent(
            String username, String password, String serviceid, String msisdn,
             String trangId, String paramss, String mode, String amount, String prefix)
        {
            string proces_name;
            // Unlike most of the other names in this class, this literal has no trailing space
            // after the procedure name.
            proces_name = "MPS_PKG.PROCESS_GET_CONTENT";
            OracleParameter[] parameters = {
                                            new OracleParameter("v_username", OracleDbType.NVarchar2),
                                            new OracleParameter("v_password", OracleDbType.NVarchar2),
                                            new OracleParameter("v_serviceid", OracleDbType.NVarchar2),
                                            new OracleParameter("v_msisdn", OracleDbType.NVarchar2),
                                            new OracleParameter("v_trangId", OracleDbType.NVarchar2),
                                            new OracleParameter("v_paramss", OracleDbType.NVarchar2),
                                            new OracleParameter("v_mode", OracleDbType.NVarchar2),
                                            new OracleParameter("v_amount", OracleDbType.NVarchar2),
                                            new OracleParameter("v_prefix", OracleDbType.NVarchar2),

                                           new OracleParameter("P_RESULT ", OracleDbType.RefCursor, ParameterDirection.Output)};
            parameters[0].Value = username;
            parameters[1].Value = password;
            parameters[2].Value = serviceid;
            parameters[3].Value = msisdn;
            // trangId goes to v_trangId at index 4, which leaves the output cursor at index 9, the
            // last position of this shorter array.
            parameters[4].Value = trangId;
            parameters[5].Value = paramss;
            parameters[6].Value = mode;
            parameters[7].Value = amount;
            parameters[8].Value = prefix;
            // As in the other methods, the DataSet from getDataFromProcedure is returned as is,
            // with no check of its tables or rows here.
            return DataAccess.getDataFromProcedure(proces_name, "", parameters);
        }
    }




}
