/*
 * Wraps Oracle stored procedures for users, chat, messages, pictures, likes, gifts, coins, tokens
 * and blacklists behind static methods that return a DataSet. Each DataSet-returning method builds
 * an OracleParameter array. String inputs come first in a fixed order, and one REF CURSOR output
 * comes last. The array goes with a package-qualified procedure name to
 * DataAccess.getDataFromProcedure, which yields the DataSet. The two InsertBulk methods open a
 * pooled connection themselves and use ODP.NET array binding inside a ReadCommitted transaction,
 * so a procedure runs once per row in a single call. The class has no fields, so calls share no
 * state and need no order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models
{
    /// <summary>
    /// Holds only static methods, each mapping one C# call to one database procedure, so callers
    /// never build OracleParameter objects themselves.
    /// </summary>
    public class usersDataAccess
    {
        /// <summary>
        /// Empty constructor; every other member is static, so an instance is never needed to reach
        /// them.
        /// </summary>
        public usersDataAccess()
        {

        }

        /// <summary>
        /// Sends eight string arguments, in the order declared, to api_pkg.USERS_API_DK_HUY and
        /// returns whatever DataSet getDataFromProcedure builds from the procedure's cursor.
        /// </summary>
        public static DataSet USERS_API_DK_HUY(string v_msisdn, string v_users, string  v_pass, string v_passnew, string n_serviceid, string v_command, string v_channel, string v_role)
        {
            String spName = "";
            spName = "api_pkg.USERS_API_DK_HUY";
            // The size is inputs plus one for the cursor: 8+1 gives slots 0–7 for inputs and slot
            // 8 for P_RESULT. Adding an input means raising the count and moving the cursor to the
            // new last index, or the final assignment throws IndexOutOfRangeException.
            OracleParameter[] sqlParams = new OracleParameter[8+1];
            sqlParams[0] = new OracleParameter("v_msisdn", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_msisdn;
            sqlParams[1] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[1].Value = v_users;
            sqlParams[2] = new OracleParameter("v_pass", OracleDbType.NVarchar2);
            sqlParams[2].Value = v_pass;
            sqlParams[3] = new OracleParameter("v_passnew", OracleDbType.NVarchar2);
            sqlParams[3].Value = v_passnew;
            // The service id is bound as NVarchar2 text like every other input here; no numeric
            // conversion happens in C#.
            sqlParams[4] = new OracleParameter("n_serviceid", OracleDbType.NVarchar2);
            sqlParams[4].Value = n_serviceid;
            sqlParams[5] = new OracleParameter("v_command", OracleDbType.NVarchar2);
            sqlParams[5].Value = v_command;
            sqlParams[6] = new OracleParameter("v_channel", OracleDbType.NVarchar2);
            sqlParams[6].Value = v_channel;
            sqlParams[7] = new OracleParameter("v_role", OracleDbType.NVarchar2);
            sqlParams[7].Value = v_role;
            // The REF CURSOR output slot is where the procedure's rows come back. It sits in the
            // same array as the inputs, so the helper receives the whole set, including this slot.
            sqlParams[8] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }


        /// <summary>
        /// Two inputs, users then service id, go to api_pkg.USERS_GET_STATUS. The size 2+1 puts the
        /// cursor at index 2.
        /// </summary>
        public static DataSet USERS_GET_STATUS(string v_users, string n_serviceid)
        {
            String spName = "";
            spName = "api_pkg.USERS_GET_STATUS";
            OracleParameter[] sqlParams = new OracleParameter[2+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_users;
            sqlParams[1] = new OracleParameter("n_serviceid", OracleDbType.NVarchar2);
            sqlParams[1].Value = n_serviceid;
            sqlParams[2] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// Calls MPS_PKG.SEARCH_SUB rather than an api_pkg procedure. It is also the only method in
        /// this class whose second helper argument is not the empty string.
        /// </summary>
        public static DataSet SERVICE_SEARCH_DETAIL(string serviceId, string msisdn, string role)
        {
            String spName = "MPS_PKG.SEARCH_SUB";
            OracleParameter[] sqlParams = new OracleParameter[3+1];
            // The procedure parameter is named vtype, yet it receives the serviceId argument. Keep
            // this pairing if either side is renamed.
            sqlParams[0] = new OracleParameter("vtype", OracleDbType.NVarchar2);
            sqlParams[0].Value = serviceId;
            sqlParams[1] = new OracleParameter("vmsisdn", OracleDbType.NVarchar2);
            sqlParams[1].Value = msisdn;
            sqlParams[2] = new OracleParameter("vrole", OracleDbType.NVarchar2);
            sqlParams[2].Value = role;
            // The output cursor here is named returnds, not P_RESULT as in the other methods.
            sqlParams[3] = new OracleParameter("returnds", OracleDbType.RefCursor, ParameterDirection.Output);
            // Passes "HR_Content" as the second argument to getDataFromProcedure, whereas every
            // other call in this class passes "".
            return DataAccess.getDataFromProcedure(spName, "HR_Content", sqlParams);

        }

        /// <summary>
        /// Seventeen profile fields, all as strings, go to api_pkg.USERS_UPDATE_PROFILE. The
        /// argument order and the slot order match one to one, so slot i holds the i-th argument.
        /// </summary>
        public static DataSet USERS_UPDATE_PROFILE(string users, string fullName, string sex, string address, string province, string cardNumber, string email, string company, string description, string picture, string sexNeed, string birthday, string height, string weight, string work, string serviceid, string lookingFor)
        {
            String spName = "";
            spName = "api_pkg.USERS_UPDATE_PROFILE";
            // With 17+1 slots, indices 0–16 are inputs and index 17 is the cursor. Inserting a
            // field in the middle shifts every later index, including the cursor's.
            OracleParameter[] sqlParams = new OracleParameter[17+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_fullName", OracleDbType.NVarchar2);
            sqlParams[1].Value = fullName;
            sqlParams[2] = new OracleParameter("v_sex", OracleDbType.NVarchar2);
            sqlParams[2].Value = sex;
            sqlParams[3] = new OracleParameter("v_address", OracleDbType.NVarchar2);
            sqlParams[3].Value = address;
            sqlParams[4] = new OracleParameter("v_province", OracleDbType.NVarchar2);
            sqlParams[4].Value = province;
            sqlParams[5] = new OracleParameter("v_cardNumber", OracleDbType.NVarchar2);
            sqlParams[5].Value = cardNumber;
            sqlParams[6] = new OracleParameter("v_email", OracleDbType.NVarchar2);
            sqlParams[6].Value = email;
            sqlParams[7] = new OracleParameter("v_company", OracleDbType.NVarchar2);
            sqlParams[7].Value = company;
            sqlParams[8] = new OracleParameter("v_description", OracleDbType.NVarchar2);
            sqlParams[8].Value = description;
            sqlParams[9] = new OracleParameter("v_picture", OracleDbType.NVarchar2);
            sqlParams[9].Value = picture;
            sqlParams[10] = new OracleParameter("v_sexNeed", OracleDbType.NVarchar2);
            sqlParams[10].Value = sexNeed;
            // Birthday, height and weight are bound as NVarchar2 strings. Whatever format the
            // caller supplies reaches the procedure unparsed.
            sqlParams[11] = new OracleParameter("v_birthday", OracleDbType.NVarchar2);
            sqlParams[11].Value = birthday;
            sqlParams[12] = new OracleParameter("v_height", OracleDbType.NVarchar2);
            sqlParams[12].Value = height;
            sqlParams[13] = new OracleParameter("v_weight", OracleDbType.NVarchar2);
            sqlParams[13].Value = weight;
            sqlParams[14] = new OracleParameter("v_work", OracleDbType.NVarchar2);
            sqlParams[14].Value = work;
            sqlParams[15] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[15].Value = serviceid;
            sqlParams[16] = new OracleParameter("v_lookingFor", OracleDbType.NVarchar2);
            sqlParams[16].Value = lookingFor;
            // The cursor is at index 17, the last slot of the 18-element array.
            sqlParams[17] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Fetches a profile through api_pkg.USERS_GET_PROFILE using the caller, the service and a
        /// queried user id.
        /// </summary>
        public static DataSet USERS_GET_PROFILE(string users, string serviceid, string uidQuery)
        {
            String spName = "";
            spName = "api_pkg.USERS_GET_PROFILE";
            OracleParameter[] sqlParams = new OracleParameter[3+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            // The C# argument uidQuery is bound under the name v_usersQuery.
            sqlParams[2] = new OracleParameter("v_usersQuery", OracleDbType.NVarchar2);
            sqlParams[2].Value = uidQuery;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Ten search filters and paging values go as strings to api_pkg.USERS_SEARCHE_PROFILE.
        /// Ages and page numbers are not checked or parsed here.
        /// </summary>
        public static DataSet USERS_SEARCHE_PROFILE(string users, string serviceid, string proviceId, string fromAge, string toAge, string rowsOnPage, string seqPage, string isLike, string type, string v_seek)
        {
            String spName = "";
            spName = "api_pkg.USERS_SEARCHE_PROFILE";
            // 10+1 slots: inputs occupy 0–9 in the order below, and the cursor takes slot 10.
            OracleParameter[] sqlParams = new OracleParameter[10+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_proviceId", OracleDbType.NVarchar2);
            sqlParams[2].Value = proviceId;
            sqlParams[3] = new OracleParameter("v_fromAge", OracleDbType.NVarchar2);
            sqlParams[3].Value = fromAge;
            sqlParams[4] = new OracleParameter("v_toAge", OracleDbType.NVarchar2);
            sqlParams[4].Value = toAge;
            // rowsOnPage is bound under the name v_rowsOnPay, as in the chat and like methods. The
            // string is what reaches the database, so it changes only together with the procedure.
            sqlParams[5] = new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2);
            sqlParams[5].Value = rowsOnPage;
            sqlParams[6] = new OracleParameter("v_seqPage", OracleDbType.NVarchar2);
            sqlParams[6].Value = seqPage;
            sqlParams[7] = new OracleParameter("v_isLike", OracleDbType.NVarchar2);
            sqlParams[7].Value = isLike;
            sqlParams[8] = new OracleParameter("v_type", OracleDbType.NVarchar2);
            sqlParams[8].Value = type;
            sqlParams[9] = new OracleParameter("v_seek", OracleDbType.NVarchar2);
            sqlParams[9].Value = v_seek;
            sqlParams[10] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }
        /// <summary>
        /// Pages a user's chat list through api_pkg.USERS_CHAT_GET. The page size and page index
        /// arrive as strings.
        /// </summary>
        public static DataSet USERS_CHAT_GET(string users, string serviceid, string rowsOnPage, string seqPage)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHAT_GET";
            OracleParameter[] sqlParams = new OracleParameter[4+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2);
            sqlParams[2].Value = rowsOnPage;
            sqlParams[3] = new OracleParameter("v_seqPage", OracleDbType.NVarchar2);
            sqlParams[3].Value = seqPage;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }
        /// <summary>
        /// Same four inputs as USERS_CHAT_GET plus a keyword in slot 4, sent to
        /// api_pkg.USERS_CHAT_SEARCH; the cursor sits in slot 5.
        /// </summary>
        public static DataSet USERS_CHAT_SEARCH(string users, string serviceid, string rowsOnPage, string seqPage, string keyword)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHAT_SEARCH";
            OracleParameter[] sqlParams = new OracleParameter[5+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2);
            sqlParams[2].Value = rowsOnPage;
            sqlParams[3] = new OracleParameter("v_seqPage", OracleDbType.NVarchar2);
            sqlParams[3].Value = seqPage;
            sqlParams[4] = new OracleParameter("v_keyword", OracleDbType.NVarchar2);
            sqlParams[4].Value = keyword;
            sqlParams[5] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }
        /// <summary>
        /// The slot order differs from the other chat calls: chatId comes first and the user and
        /// service come last. The bindings follow the method's own argument order.
        /// </summary>
        public static DataSet USERS_CHAT_DETAIL_GET(string chatId, string rowsOnPage, string seqPage, string users, string serviceId)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHAT_DETAIL_GET";
            OracleParameter[] sqlParams = new OracleParameter[5+1];
            sqlParams[0] = new OracleParameter("v_chatId", OracleDbType.NVarchar2);
            sqlParams[0].Value = chatId;
            sqlParams[1] = new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2);
            sqlParams[1].Value = rowsOnPage;
            sqlParams[2] = new OracleParameter("v_seqPage", OracleDbType.NVarchar2);
            sqlParams[2].Value = seqPage;
            sqlParams[3] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[3].Value = users;
            sqlParams[4] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[4].Value = serviceId;
            sqlParams[5] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }
        /// <summary>
        /// Sends a chat message through api_pkg.USERS_CHAT_SEND_MSG with sender, service, receiver,
        /// text, title and chat id, in that slot order.
        /// </summary>
        public static DataSet USERS_CHAT_SEND_MSG(string users, string serviceid, string users_receved, string msg, string title, string chatId)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHAT_SEND_MSG";
            OracleParameter[] sqlParams = new OracleParameter[6+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_users_receved", OracleDbType.NVarchar2);
            sqlParams[2].Value = users_receved;
            sqlParams[3] = new OracleParameter("v_msg", OracleDbType.NVarchar2);
            sqlParams[3].Value = msg;
            // The title is bound as Clob while the message text in slot 3 is NVarchar2. The types
            // must match what the procedure declares for each slot.
            sqlParams[4] = new OracleParameter("v_title", OracleDbType.Clob);
            sqlParams[4].Value = title;
            sqlParams[5] = new OracleParameter("v_chatId", OracleDbType.NVarchar2);
            sqlParams[5].Value = chatId;
            sqlParams[6] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }
        /// <summary>
        /// Looks up one chat detail by id; the 1+1 array holds the id at 0 and the cursor at 1.
        /// </summary>
        public static DataSet USERS_CHAT_DETAIL_CHECK(string chatDetailId)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHAT_DETAIL_CHECK";
            OracleParameter[] sqlParams = new OracleParameter[1+1];
            sqlParams[0] = new OracleParameter("v_chatDetailId", OracleDbType.NVarchar2);
            sqlParams[0].Value = chatDetailId;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }
        /// <summary>
        /// Deletes by chat id through api_pkg.USERS_CHAT_DEL; any outcome comes back only through
        /// the cursor's DataSet.
        /// </summary>
        public static DataSet USERS_CHAT_DEL(string chatId)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHAT_DEL";
            OracleParameter[] sqlParams = new OracleParameter[1+1];
            sqlParams[0] = new OracleParameter("v_chatId", OracleDbType.NVarchar2);
            sqlParams[0].Value = chatId;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }
        /// <summary>
        /// Same single-id shape as USERS_CHAT_DEL, but it targets a chat detail id and
        /// api_pkg.USERS_CHAT_DETAIL_DEL.
        /// </summary>
        public static DataSet USERS_CHAT_DETAIL_DEL(string chatDetailId)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHAT_DETAIL_DEL";
            OracleParameter[] sqlParams = new OracleParameter[1+1];
            sqlParams[0] = new OracleParameter("v_chatDetailId", OracleDbType.NVarchar2);
            sqlParams[0].Value = chatDetailId;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Sends a message with a local and a global body and title. Both bodies are bound as Clob
        /// and both titles as NVarchar2.
        /// </summary>
        public static DataSet USERS_MSG_SEND(string users, string serviceid, string users_receved, string msg_local, string title, string msg_global, string title_global)
        {
            String spName = "";
            spName = "api_pkg.USERS_MSG_SEND";
            OracleParameter[] sqlParams = new OracleParameter[7+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_users_receved", OracleDbType.NVarchar2);
            sqlParams[2].Value = users_receved;
            // msg_local is bound under the name v_msg as a Clob, which carries text longer than an
            // NVarchar2 parameter accepts.
            sqlParams[3] = new OracleParameter("v_msg", OracleDbType.Clob);
            sqlParams[3].Value = msg_local;
            sqlParams[4] = new OracleParameter("v_title", OracleDbType.NVarchar2);
            sqlParams[4].Value = title;
            sqlParams[5] = new OracleParameter("v_msg_global", OracleDbType.Clob);
            sqlParams[5].Value = msg_global;
            sqlParams[6] = new OracleParameter("v_title_global", OracleDbType.NVarchar2);
            sqlParams[6].Value = title_global;
            sqlParams[7] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Reads messages through api_pkg.USERS_MSG_GET with filters for direction, id, language,
        /// date range and paging. The dates are strings, so their format is set by the caller.
        /// </summary>
        public static DataSet USERS_MSG_GET(string users, string serviceid, string isSend, string messageId, string language, string fromDate, string toDate, string rowsOnPage, string seqPage)
        {
            String spName = "";
            spName = "api_pkg.USERS_MSG_GET";
            OracleParameter[] sqlParams = new OracleParameter[10+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_isSend", OracleDbType.NVarchar2);
            sqlParams[2].Value = isSend;
            sqlParams[3] = new OracleParameter("v_top", OracleDbType.NVarchar2);
            sqlParams[4] = new OracleParameter("v_msgId", OracleDbType.NVarchar2);
            sqlParams[4].Value = messageId;
            sqlParams[5] = new OracleParameter("v_language", OracleDbType.NVarchar2);
            sqlParams[5].Value = language;
            sqlParams[6] = new OracleParameter("v_fromDate", OracleDbType.NVarchar2);
            sqlParams[6].Value = fromDate;
            sqlParams[7] = new OracleParameter("v_toDate", OracleDbType.NVarchar2);
            sqlParams[7].Value = toDate;
            // This method and USERS_GIFT_GET_BUY_USERS bind the page size as v_rowsOnPage;
            // elsewhere it is v_rowsOnPay.
            sqlParams[8] = new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2);
            sqlParams[8].Value = rowsOnPage;
            sqlParams[9] = new OracleParameter("v_seqPage", OracleDbType.NVarchar2);
            sqlParams[9].Value = seqPage;
            sqlParams[10] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }
        /// <summary>
        /// Checks one message by id through api_pkg.USERS_MSG_CHECK, with the id at slot 0 and the
        /// cursor at slot 1.
        /// </summary>
        public static DataSet USERS_MSG_CHECK(string  messageId)
        {
            String spName = "";
            spName = "api_pkg.USERS_MSG_CHECK";
            OracleParameter[] sqlParams = new OracleParameter[1+1];
            sqlParams[0] = new OracleParameter("v_msgId", OracleDbType.NVarchar2);
            sqlParams[0].Value = messageId;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }
        /// <summary>
        /// Adds a picture record made of a URL and a note for a user within a service. No upload
        /// happens here, only the URL string is passed.
        /// </summary>
        public static DataSet USERS_PIC_ADD(string v_users, string serviceId, string v_url, string v_note)
        {
            String spName = "";
            spName = "api_pkg.USERS_PIC_ADD";
            OracleParameter[] sqlParams = new OracleParameter[4+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_url", OracleDbType.NVarchar2);
            sqlParams[2].Value = v_url;
            sqlParams[3] = new OracleParameter("v_note", OracleDbType.NVarchar2);
            sqlParams[3].Value = v_note;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Reads pictures by picture id, user, service and a v_top value, all passed as strings in
        /// that order.
        /// </summary>
        public static DataSet USERS_PIC_GET(string v_picId, string v_users, string v_serviceId, string v_top)
        {
            String spName = "";
            spName = "api_pkg.USERS_PIC_GET";
            OracleParameter[] sqlParams = new OracleParameter[4+1];
            sqlParams[0] = new OracleParameter("v_picId", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_picId;
            sqlParams[1] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[1].Value = v_users;
            sqlParams[2] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[2].Value = v_serviceId;
            sqlParams[3] = new OracleParameter("v_top", OracleDbType.NVarchar2);
            sqlParams[3].Value = v_top;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }
        /// <summary>
        /// Deletes a picture by id only; user and service are not sent with this call.
        /// </summary>
        public static DataSet USERS_PIC_DEL(string v_picId)
        {
            String spName = "";
            spName = "api_pkg.USERS_PIC_DEL";
            OracleParameter[] sqlParams = new OracleParameter[1+1];
            sqlParams[0] = new OracleParameter("v_picId", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_picId;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Records a like between two users through api_pkg.USERS_LIKE_UPDATE, with the isLike flag
        /// passed as text.
        /// </summary>
        public static DataSet USERS_LIKE_UPDATE(string v_users, string serviceId, string v_usersLike, string  v_isLike)
        {
            String spName = "";
            spName = "api_pkg.USERS_LIKE_UPDATE";
            OracleParameter[] sqlParams = new OracleParameter[4+1];
            // The acting user is bound as v_users_send and, in slot 2, the liked user as
            // v_users_receved. The C# names v_users and v_usersLike do not appear on the database
            // side.
            sqlParams[0] = new OracleParameter("v_users_send", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_users_receved", OracleDbType.NVarchar2);
            sqlParams[2].Value = v_usersLike;
            sqlParams[3] = new OracleParameter("v_isLike", OracleDbType.NVarchar2);
            sqlParams[3].Value = v_isLike;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }
        /// <summary>
        /// Records that one user viewed another. It uses the same sender, service and receiver
        /// layout as the like call but without a flag.
        /// </summary>
        public static DataSet USERS_VIEW_UPDATE(string v_users, string serviceId, string users_receved)
        {
            String spName = "";
            spName = "api_pkg.USERS_VIEW_UPDATE";
            OracleParameter[] sqlParams = new OracleParameter[3+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_users_receved", OracleDbType.NVarchar2);
            sqlParams[2].Value = users_receved;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// The method name says GET_LIKE_PROFILE but the procedure called is
        /// api_pkg.USERS_GET_LIKE. The type and paging strings are passed unchanged.
        /// </summary>
        public static DataSet USERS_GET_LIKE_PROFILE(string users, string serviceid, string type, string rowsOnPage, string seqPage)
        {
            String spName = "";
            spName = "api_pkg.USERS_GET_LIKE";
            OracleParameter[] sqlParams = new OracleParameter[5+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_type", OracleDbType.NVarchar2);
            sqlParams[2].Value = type;
            sqlParams[3] = new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2);
            sqlParams[3].Value = rowsOnPage;
            sqlParams[4] = new OracleParameter("v_seqPage", OracleDbType.NVarchar2);
            sqlParams[4].Value = seqPage;
            sqlParams[5] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Stores a user's language choice per service through api_pkg.USERS_UPDATE_LANGUAGE.
        /// </summary>
        public static DataSet USERS_UPDATE_LANGUAGE(string v_users, string serviceId, string v_language)
        {
            String spName = "";
            spName = "api_pkg.USERS_UPDATE_LANGUAGE";
            OracleParameter[] sqlParams = new OracleParameter[3+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_language", OracleDbType.NVarchar2);
            sqlParams[2].Value = v_language;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Lists reference data by language and service through api_pkg.USERS_GET_PROVICE; no user
        /// id is involved.
        /// </summary>
        public static DataSet USERS_GET_PROVICE(string language, string serviceId)
        {
            String spName = "";
            spName = "api_pkg.USERS_GET_PROVICE";
            OracleParameter[] sqlParams = new OracleParameter[2+1];
            sqlParams[0] = new OracleParameter("v_language", OracleDbType.NVarchar2);
            sqlParams[0].Value = language;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }
        /// <summary>
        /// Same language and service layout as USERS_GET_PROVICE, sent to api_pkg.USERS_GET_TOPIC.
        /// </summary>
        public static DataSet USERS_GET_TOPIC(string language, string serviceId)
        {
            String spName = "";
            spName = "api_pkg.USERS_GET_TOPIC";
            OracleParameter[] sqlParams = new OracleParameter[2+1];
            sqlParams[0] = new OracleParameter("v_language", OracleDbType.NVarchar2);
            sqlParams[0].Value = language;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }


        /// <summary>
        /// The method is named ADMIN_USERS_INFO but calls api_pkg.ADMIN_LOGIN, passing the user
        /// name and password as NVarchar2 strings.
        /// </summary>
        public static DataSet ADMIN_USERS_INFO(string v_users, string v_pass)
        {
            string spName = "";
            spName = "api_pkg.ADMIN_LOGIN";
            OracleParameter[] sqlParams = new OracleParameter[2 + 1];
            // The name here is v_user, singular, unlike the v_users used across the rest of the
            // class.
            sqlParams[0] = new OracleParameter("v_user", OracleDbType.NVarchar2);
            sqlParams[0].Value = v_users;
            sqlParams[1] = new OracleParameter("v_pass", OracleDbType.NVarchar2);
            sqlParams[1].Value = v_pass;
            sqlParams[2] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);


        }

        /// <summary>
        /// Sends a role string to api_pkg.ADMIN_GET_ROLE and returns its rows.
        /// </summary>
        public static DataSet ADMIN_USERS_FUNCTION(string role)
        {
            string spName = "";
            spName = "api_pkg.ADMIN_GET_ROLE";
            OracleParameter[] sqlParams = new OracleParameter[1 + 1];
            sqlParams[0] = new OracleParameter("v_role", OracleDbType.NVarchar2);
            sqlParams[0].Value = role;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);


        }

        /// <summary>
        /// Passes sender, service, receiver, gift id and gift type to
        /// api_pkg.USERS_GIFT_GET_SUBSERVICECODE, in that slot order.
        /// </summary>
        public static DataSet USERS_GIFT_GET_SUBSERVICECODE(string users, string serviceId, string users_receved, string giftId, string giftType)
        {
            String spName = "";
            spName = "api_pkg.USERS_GIFT_GET_SUBSERVICECODE";
            OracleParameter[] sqlParams = new OracleParameter[5 + 1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_users_receved", OracleDbType.NVarchar2);
            sqlParams[2].Value = users_receved;
            sqlParams[3] = new OracleParameter("v_giftId", OracleDbType.NVarchar2);
            sqlParams[3].Value = giftId;
            sqlParams[4] = new OracleParameter("v_giftType", OracleDbType.NVarchar2);
            sqlParams[4].Value = giftType;
            sqlParams[5] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);


        }

        /// <summary>
        /// Reads gifts by language, id and service through api_pkg.USERS_GIFT_GET, with the cursor
        /// in slot 3.
        /// </summary>
        public static DataSet USERS_GIFT_GET(string language, string id, string serviceId) { 
            String spName = "";
            spName = "api_pkg.USERS_GIFT_GET";
            OracleParameter[] sqlParams = new OracleParameter[3 + 1];
            sqlParams[0] = new OracleParameter("v_language", OracleDbType.NVarchar2);
            sqlParams[0].Value = language;
            sqlParams[1] = new OracleParameter("v_id", OracleDbType.NVarchar2);
            sqlParams[1].Value = id;
            sqlParams[2] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[2].Value = serviceId;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// Sends a gift from one user to another through api_pkg.USERS_GIFT_SEND. The service is
        /// bound here as v_serviceid, lower-case id, unlike the v_serviceId used in most other
        /// methods.
        /// </summary>
        public static DataSet USERS_GIFT_SEND(string users, string serviceid, string users_receved, string giftid)
        
        {
            String spName = "";
            spName = "api_pkg.USERS_GIFT_SEND";
            OracleParameter[] sqlParams = new OracleParameter[4+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceid", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_users_receved", OracleDbType.NVarchar2);
            sqlParams[2].Value = users_receved;
            sqlParams[3] = new OracleParameter("v_giftId", OracleDbType.NVarchar2);
            sqlParams[3].Value = giftid;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// Pages gift purchases for a user. The page size is bound as v_rowsOnPage and the type
        /// comes last, in slot 4.
        /// </summary>
        public static DataSet USERS_GIFT_GET_BUY_USERS(string users, string serviceid, string rowsOnPage, string seqPage, string type)

        {
            String spName = "";
            spName = "api_pkg.USERS_GIFT_GET_BUY_USERS";
            OracleParameter[] sqlParams = new OracleParameter[5 + 1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceid", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("v_rowsOnPage", OracleDbType.NVarchar2);
            sqlParams[2].Value = rowsOnPage;
            sqlParams[3] = new OracleParameter("v_seqPage", OracleDbType.NVarchar2);
            sqlParams[3].Value = seqPage;
            sqlParams[4] = new OracleParameter("v_type", OracleDbType.NVarchar2);
            sqlParams[4].Value = type;
            sqlParams[5] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }
        /// <summary>
        /// Companion to USERS_GIFT_GET_BUY_USERS that sends only user and service, with no paging
        /// or type.
        /// </summary>
        public static DataSet USERS_GIFT_GET_BUY_TOTAL_USERS(string users, string serviceid)

        {
            String spName = "";
            spName = "api_pkg.USERS_GIFT_GET_BUY_TOTAL_USERS";
            OracleParameter[] sqlParams = new OracleParameter[2 + 1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceid", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceid;
            sqlParams[2] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// Lists interests for a language only; it is the only interest call without a user or
        /// service.
        /// </summary>
        public static DataSet USERS_GET_INTERESTS(string language)
        {
            String spName = "";
            spName = "api_pkg.USERS_GET_INTERESTS";
            OracleParameter[] sqlParams = new OracleParameter[1 + 1];
            sqlParams[0] = new OracleParameter("v_language", OracleDbType.NVarchar2);
            sqlParams[0].Value = language;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }
        /// <summary>
        /// The argument order is language, users, serviceId, but the slots hold users, serviceId,
        /// language. Each value still binds to its own named parameter, so callers pass language
        /// first.
        /// </summary>
        public static DataSet USERS_GET_INTERESTS_BY_USER(string language, string users, string serviceId)
        {
            String spName = "";
            spName = "api_pkg.USERS_GET_INTERESTS_BY_USER";
            OracleParameter[] sqlParams = new OracleParameter[3 + 1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_language", OracleDbType.NVarchar2);
            sqlParams[2].Value = language;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Replaces a user's interests with listInterests, one NVarchar2 string. Any list format
        /// inside it is left to the procedure.
        /// </summary>
        public static DataSet USERS_INTERESTS_UPDATE(string users, string serviceId, string listInterests)
        {
            String spName = "";
            spName = "api_pkg.USERS_INTERESTS_UPDATE";
            OracleParameter[] sqlParams = new OracleParameter[3 + 1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = users;
            sqlParams[1] = new OracleParameter("v_serviceId", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_listInterests", OracleDbType.NVarchar2);
            sqlParams[2].Value = listInterests;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Sends a user id, coin amount, type and transaction code to api_pkg.USERS_UPDATE_COIN.
        /// The amount stays a string, so no arithmetic or sign check happens in C#.
        /// </summary>
        public static DataSet USERS_UPDATE_COIN(string usersId, string coin, string type,string trandCode)
        {
            String spName = "";
            spName = "api_pkg.USERS_UPDATE_COIN";
            OracleParameter[] sqlParams = new OracleParameter[4 + 1];
            sqlParams[0] = new OracleParameter("v_usersId", OracleDbType.NVarchar2);
            sqlParams[0].Value = usersId;
            sqlParams[1] = new OracleParameter("v_coin", OracleDbType.NVarchar2);
            sqlParams[1].Value = coin;
            sqlParams[2] = new OracleParameter("v_type", OracleDbType.NVarchar2);
            sqlParams[2].Value = type;
            // The C# argument trandCode is bound under the name v_tranCode.
            sqlParams[3] = new OracleParameter("v_tranCode", OracleDbType.NVarchar2);
            sqlParams[3].Value = trandCode;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Calls api_pkg.USERS_CHANGE_COIN_MONEY. The usersId argument binds to v_users, and the
        /// money amount is passed as text.
        /// </summary>
        public static DataSet ChangeCoinToMoney(string usersId, string serviceId, string money)
        {
            String spName = "";
            spName = "api_pkg.USERS_CHANGE_COIN_MONEY";
            OracleParameter[] sqlParams = new OracleParameter[3+1];
            sqlParams[0] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[0].Value = usersId;
            sqlParams[1] = new OracleParameter("v_serviceid", OracleDbType.NVarchar2);
            sqlParams[1].Value = serviceId;
            sqlParams[2] = new OracleParameter("v_money", OracleDbType.NVarchar2);
            sqlParams[2].Value = money;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// Runs the stored procedure named by sSQL once per row of dataColumn. dataColumn holds
        /// three column lists, msisdn, blacklist flag and user name, and all rows go in one
        /// array-bound call within one transaction.
        /// </summary>
        public static void InsertBulkBlackData(string sSQL, List<List<string>> dataColumn)
        {
            // Declared outside try so that the finally block can close it.
            OracleConnection oConn = null;
            try
            {

                // Takes a connection from DataAccess.getPoolingConnection and opens it here. This
                // method owns it and closes it in finally.
                oConn = DataAccess.getPoolingConnection();
                oConn.Open();

                // Every row of the array-bound call runs inside this ReadCommitted transaction,
                // and Commit below makes them visible together.
                OracleTransaction tran = oConn.BeginTransaction(IsolationLevel.ReadCommitted);

                using (OracleCommand objCmd = oConn.CreateCommand())
                {

                    // sSQL is used as a procedure name, because CommandType is StoredProcedure. A
                    // SQL statement placed here would not run as text.
                    objCmd.CommandText = sSQL;
                    objCmd.CommandType = CommandType.StoredProcedure;



                    // ArrayBindCount comes from the first column. With three entries, for example,
                    // the procedure runs three times, taking msisdn[i], blackList[i] and
                    // userName[i] for i = 0, 1, 2. The other columns should have as many entries,
                    // and dataColumn needs at least three lists or the indexers throw.
                    objCmd.ArrayBindCount = dataColumn[0].Count;
                    objCmd.Transaction = tran;

                    //Parameters
                    string[] msisdn = dataColumn[0].ToArray();
                    // BindByName is not set, so ODP.NET binds these parameters by position. The
                    // Add calls must follow the procedure's parameter order, whatever the names
                    // say.
                    OracleParameter prm_Phone = new OracleParameter("v_msisdn",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_Phone.Value = msisdn;
                    // For array binding the Size sets the element length. It is taken from
                    // DataAccess.maxLength over this column's values.
                    prm_Phone.Size = DataAccess.maxLength(msisdn);
                    objCmd.Parameters.Add(prm_Phone);

                    // The second column supplies the flag bound as v_isBlaclist; that name is sent
                    // exactly as written.
                    string[] blackList = dataColumn[1].ToArray();
                    OracleParameter prm_blackList = new OracleParameter("v_isBlaclist",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_blackList.Value = blackList;
                    prm_blackList.Size = DataAccess.maxLength(blackList);
                    objCmd.Parameters.Add(prm_blackList);

                    string[] userName = dataColumn[2].ToArray();
                    OracleParameter prm_usersname = new OracleParameter("v_userName",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_usersname.Value = userName;
                    prm_usersname.Size = DataAccess.maxLength(userName);
                    objCmd.Parameters.Add(prm_usersname);

                    // A single ExecuteNonQuery sends all rows. With array binding, no per-row loop
                    // is needed in C#.
                    objCmd.ExecuteNonQuery();

                    // Commit runs only if ExecuteNonQuery returned normally. An exception skips it
                    // and goes to the catch or finally block.
                    tran.Commit();


                }



            }
            catch (OracleException ex)
            {
                // Only OracleException is written to the console. The bare throw rethrows it with
                // its original stack, so callers still see the failure.
                Console.WriteLine(ex.ToString());
                throw;

            }
            finally
            {

                // Runs on success and on failure, returning the connection after the commit or
                // after the exception.
                oConn.Close();

            }

        }

        /// <summary>
        /// Looks up one msisdn through MPS_PKG.BLACKLIST_GET, a package outside api_pkg, using the
        /// usual P_RESULT cursor.
        /// </summary>
        public static DataSet GET_BLACKLIST(string msisdn)
        {
            string spName = "MPS_PKG.BLACKLIST_GET";
            OracleParameter[] sqlParams = new OracleParameter[1 + 1];
            sqlParams[0] = new OracleParameter("v_msisdn", OracleDbType.NVarchar2);
            sqlParams[0].Value = msisdn;
            sqlParams[1] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// Sends the user name, IP, error code, message, channel and type to api_pkg.tokenUpdate.
        /// The C# name TKupdateCheckPin differs from the procedure name.
        /// </summary>
        public static DataSet TKupdateCheckPin(string usersname, string ip, string errCode, string message, string channel, string type)
        {
            String spName = "";
            spName = "api_pkg.tokenUpdate";
            OracleParameter[] sqlParams = new OracleParameter[6 + 1];
            sqlParams[0] = new OracleParameter("v_usersname", OracleDbType.NVarchar2);
            sqlParams[0].Value = usersname;
            sqlParams[1] = new OracleParameter("v_ip", OracleDbType.NVarchar2);
            sqlParams[1].Value = ip;
            sqlParams[2] = new OracleParameter("v_errCode", OracleDbType.NVarchar2);
            sqlParams[2].Value = errCode;
            sqlParams[3] = new OracleParameter("v_message", OracleDbType.NVarchar2);
            sqlParams[3].Value = message;
            sqlParams[4] = new OracleParameter("v_channel", OracleDbType.NVarchar2);
            sqlParams[4].Value = channel;
            sqlParams[5] = new OracleParameter("v_type", OracleDbType.NVarchar2);
            sqlParams[5].Value = type;
            sqlParams[6] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Passes the user name, IP, channel and type to api_pkg.tokenCheckSpamCheckPin, with the
        /// cursor in slot 4.
        /// </summary>
        public static DataSet TKcheckSpamCheckPin(string usersname, string ip, string channel, string type)
        {
            String spName = "";
            spName = "api_pkg.tokenCheckSpamCheckPin";
            OracleParameter[] sqlParams = new OracleParameter[4 + 1];
            sqlParams[0] = new OracleParameter("v_usersname", OracleDbType.NVarchar2);
            sqlParams[0].Value = usersname;
            sqlParams[1] = new OracleParameter("v_ip", OracleDbType.NVarchar2);
            sqlParams[1].Value = ip;
            sqlParams[2] = new OracleParameter("v_channel", OracleDbType.NVarchar2);
            sqlParams[2].Value = channel;
            sqlParams[3] = new OracleParameter("v_type", OracleDbType.NVarchar2);
            sqlParams[3].Value = type;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }


        /// <summary>
        /// Sends the IP, channel and token, in that order, to api_pkg.tokenCheck; no user name is
        /// passed.
        /// </summary>
        public static DataSet TKcheckToken(string ip, string channel, string token)
        {
            String spName = "";
            spName = "api_pkg.tokenCheck";
            OracleParameter[] sqlParams = new OracleParameter[3 + 1];
            sqlParams[0] = new OracleParameter("v_ip", OracleDbType.NVarchar2);
            sqlParams[0].Value = ip;
            sqlParams[1] = new OracleParameter("v_channel", OracleDbType.NVarchar2);
            sqlParams[1].Value = channel;
            sqlParams[2] = new OracleParameter("v_token", OracleDbType.NVarchar2);
            sqlParams[2].Value = token;
            sqlParams[3] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);

        }

        /// <summary>
        /// Reads from BALANCE_PKG.BLACK_GET by msisdn, type, service id and user. The service id is
        /// bound as v_sv_id, matching the bulk insert below.
        /// </summary>
        public static DataSet blackGettList(string msisdn, string type,string svid,string v_users)
        {
            String spName = "";
            spName = "BALANCE_PKG.BLACK_GET";
            OracleParameter[] sqlParams = new OracleParameter[4 + 1];
            sqlParams[0] = new OracleParameter("v_msisdn", OracleDbType.NVarchar2);
            sqlParams[0].Value = msisdn;
            sqlParams[1] = new OracleParameter("v_type", OracleDbType.NVarchar2);
            sqlParams[1].Value = type;
            sqlParams[2] = new OracleParameter("v_sv_id", OracleDbType.NVarchar2);
            sqlParams[2].Value = svid;
            sqlParams[3] = new OracleParameter("v_users", OracleDbType.NVarchar2);
            sqlParams[3].Value = v_users;
            sqlParams[4] = new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output);
            return DataAccess.getDataFromProcedure(spName, "", sqlParams);
        }

        /// <summary>
        /// Same array-binding flow as InsertBulkBlackData, but with five columns: msisdn, type,
        /// service id, action and user. dataColumn therefore needs at least five lists.
        /// </summary>
        public static void InsertBulkBlackList(string sSQL, List<List<string>> dataColumn)
        {
            OracleConnection oConn = null;
            try
            {

                oConn = DataAccess.getPoolingConnection();
                oConn.Open();

                OracleTransaction tran = oConn.BeginTransaction(IsolationLevel.ReadCommitted);

                using (OracleCommand objCmd = oConn.CreateCommand())
                {

                    objCmd.CommandText = sSQL;
                    objCmd.CommandType = CommandType.StoredProcedure;



                    // Row count comes from the msisdn column. With four entries, each of the five
                    // columns should also hold four, so that the procedure runs four times.
                    objCmd.ArrayBindCount = dataColumn[0].Count;
                    objCmd.Transaction = tran;

                    //Parameters
                    string[] msisdn = dataColumn[0].ToArray();
                    // The parameters bind by position because BindByName is not set. The order
                    // v_msisdn, v_type, v_sv_id, v_action, v_users must match the procedure.
                    OracleParameter prm_Phone = new OracleParameter("v_msisdn",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_Phone.Value = msisdn;
                    prm_Phone.Size = DataAccess.maxLength(msisdn);
                    objCmd.Parameters.Add(prm_Phone);

                    string[] blackType = dataColumn[1].ToArray();
                    OracleParameter prm_blackType = new OracleParameter("v_type",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_blackType.Value = blackType;
                    prm_blackType.Size = DataAccess.maxLength(blackType);
                    objCmd.Parameters.Add(prm_blackType);

                    string[] serviceId = dataColumn[2].ToArray();
                    OracleParameter prm_serviceId = new OracleParameter("v_sv_id",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_serviceId.Value = serviceId;
                    prm_serviceId.Size = DataAccess.maxLength(serviceId);
                    objCmd.Parameters.Add(prm_serviceId);

                    // The fourth column becomes v_action for each row, one value per row as with
                    // the other columns.
                    string[] action = dataColumn[3].ToArray();
                    OracleParameter prm_action = new OracleParameter("v_action",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_action.Value = action;
                    prm_action.Size = DataAccess.maxLength(action);
                    objCmd.Parameters.Add(prm_action);

                    string[] users = dataColumn[4].ToArray();
                    OracleParameter prm_users = new OracleParameter("v_users",
                        OracleDbType.NVarchar2, ParameterDirection.Input);
                    prm_users.Value = users;
                    prm_users.Size = DataAccess.maxLength(users);
                    objCmd.Parameters.Add(prm_users);

                    // Sends all rows in one call; if any row fails, Commit below is skipped.
                    objCmd.ExecuteNonQuery();

                    tran.Commit();


                }



            }
            catch (OracleException ex)
            {
                // Logs only Oracle errors, then rethrows without changing the exception.
                Console.WriteLine(ex.ToString());
                throw;

            }
            finally
            {

                // Closes the connection whether the batch committed or threw.
                oConn.Close();

            }

        }
    }
}
