/*
 * Wraps three stored procedures in news_pkg that create, edit and read SMS news records, and
 * defines the JSON shapes that carry those records. Each data-access method builds an Oracle
 * parameter array of NVarchar2 string inputs followed by an output ref cursor named P_RESULT. It
 * then passes the procedure name and the array to DataAccess.getDataFromProcedure and returns that
 * call's DataSet. The model classes map their C# property names to JSON keys through Newtonsoft
 * attributes, and each ToString returns the object's JSON form.
 */
using System;
using System.Data;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;


namespace ResfullApi.Models
{
    /// <summary>
    /// Holds no state, and its constructor does nothing, so callers use the static methods
    /// directly.
    /// </summary>
    public class newsSmsDataAccess
    {
        public newsSmsDataAccess()
        {
        }

        /// <summary>
        /// thêm mới 1 tin nhắn thong bao
        /// </summary>
        /// <param name="v_title">tiêu đề</param>
        /// <param name="v_serviceId">số điện thoại gửi từ dịch vụ nào</param>
        /// <param name="v_content">nội dung</param>
        /// <param name="v_datesend">ngày gửi: sys.date</param>
        /// <returns></returns>
        public static DataSet sms_news_insert(
           string v_title,
           string v_serviceId,
           string v_content,
           string v_datesend
            )
        {
            string strStore = "";
            strStore = @"news_pkg.sms_news_insert";
            // Inputs are declared in the order their values are assigned below. P_RESULT comes
            // last and is output-only, so it is given no value here.
            OracleParameter[] param = {      
                            new OracleParameter("v_title", OracleDbType.NVarchar2),
                            new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                            new OracleParameter("v_content", OracleDbType.NVarchar2),
                             new OracleParameter("v_datesend", OracleDbType.NVarchar2),
                            new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
                                      };
            // Values are set by array index, so adding or reordering a parameter in the array
            // above means shifting these indices too. The send date travels as plain text rather
            // than an Oracle date type, so any formatting is left to the caller.
            param[0].Value = v_title;
            param[1].Value = v_serviceId;
            param[2].Value = v_content;
            param[3].Value = v_datesend;


            // Returns whatever DataSet DataAccess.getDataFromProcedure produces for this procedure
            // and parameter set, with an empty string as its second argument.
            return DataAccess.getDataFromProcedure(strStore, "", param);
        }


        /// <summary>
        /// sửa thông tin 1 tin nhắn
        /// </summary>
        /// <param name="v_id"></param>
        /// <param name="v_title">tiêu đề</param>
        /// <param name="v_serviceId">số điện thoại gửi từ dịch vụ nào</param>
        /// <param name="v_content">nội dung</param>
        /// <param name="v_datesend">thời gian gửi</param>
        /// <param name="v_type">loại gửi: 1- bổ sung nội dung, 0-reset</param>
        /// <returns></returns>
        public static DataSet sms_news_update(
           string v_id,
           string v_title,
           string v_serviceId,
           string v_content,
           string v_datesend,
          string v_type
            )
        {
            string strStore = "";
            strStore = @"news_pkg.sms_news_update";
            // Six string inputs precede the cursor here, with v_id in first place, so the cursor
            // sits at index 6.
            OracleParameter[] param = {     
                            new OracleParameter("v_id", OracleDbType.NVarchar2),                   
                            new OracleParameter("v_title", OracleDbType.NVarchar2),
                            new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                            new OracleParameter("v_content", OracleDbType.NVarchar2),
                             new OracleParameter("v_datesend", OracleDbType.NVarchar2),
                              new OracleParameter("v_type", OracleDbType.NVarchar2),
                            new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
                                      };
            // Indices 0 to 5 run from v_id to v_type. For example, v_type is index 5, directly
            // before the output cursor.
            param[0].Value = v_id;
            param[1].Value = v_title;
            param[2].Value = v_serviceId;
            param[3].Value = v_content;
            param[4].Value = v_datesend;
            param[5].Value = v_type;
  

            return DataAccess.getDataFromProcedure(strStore, "", param);
        }

        /// <summary>
        /// lấy thông tin 1 tin nhắn
        /// </summary>
        /// <param name="v_serviceId">số điện thoại gửi từ dịch vụ nào</param>
        /// <param name="v_status">0 - chưa gửi, 1 - đã gửi, 2 - chờ xóa</param>
        /// <param name="v_date">truyền sysdate</param>
        /// <param name="v_id">id tin nhắn</param>
        /// <param name="top">truyền null</param>
        /// <returns></returns>
        public static DataSet sms_news_get(
            string v_serviceId,
            string v_status,
            string v_date,
            string v_id,
            string top
            )
        {
            string strStore = "";
            strStore = @"news_pkg.sms_news_get";
            // The C# argument top is bound to the Oracle parameter named v_top, not to a parameter
            // named top.
            OracleParameter[] param = {
                            new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                            new OracleParameter("v_status", OracleDbType.NVarchar2),
                            new OracleParameter("v_date", OracleDbType.NVarchar2),
                            new OracleParameter("v_id", OracleDbType.NVarchar2),
                            new OracleParameter("v_top", OracleDbType.NVarchar2),
                            new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
                                      };
            param[0].Value = v_serviceId;
            param[1].Value = v_status;
            param[2].Value = v_date;
            param[3].Value = v_id;
            // top is placed at index 4, the last input before P_RESULT.
            param[4].Value = top;

            return DataAccess.getDataFromProcedure(strStore, "", param);
        }
    }

    /// <summary>
    /// One SMS news row as exchanged in JSON, with every field held as a string.
    /// </summary>
    [Serializable]
    public class newsSmsObj
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        /// <summary>
        /// The JsonProperty attribute makes serviceid read and write under the key "serviceId", so
        /// the C# casing differs from the JSON casing.
        /// </summary>
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }

        [JsonProperty("content")]
        public string content { get; set; }

        [JsonProperty("dateSend")]
        public string dateSend { get; set; }


        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("sysdate")]
        public string sysdate { get; set; }

        /// <summary>
        /// Serializes the whole object with JsonConvert, so the output includes every property, the
        /// message content among them.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Envelope pairing a status and message with an array of rows. If listNewsSms is never
    /// assigned, it stays null.
    /// </summary>
    [Serializable]
    public class newsSmsObjGetResponse
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("listNewsSms")]
        public newsSmsObj[] listNewsSms { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Carries the four inputs of sms_news_insert plus top, and has no id or status.
    /// </summary>
    [Serializable]
    public class newsSmsObjRequest
    {
        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("serviceId")]
        public string serviceid { get; set; }

        [JsonProperty("content")]
        public string content { get; set; }

        [JsonProperty("dateSend")]
        public string dateSend { get; set; }

        /// <summary>
        /// sms_news_insert has no matching argument for this field. Of the methods here, only
        /// sms_news_get takes a top argument.
        /// </summary>
        [JsonProperty("top")]
        public string top { get; set; }

        public override string ToString()
        {
            // Returns the JSON form with the same key names used for deserialization.
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Mirrors the six inputs of sms_news_update one for one, in the same order.
    /// </summary>
    [Serializable]
    public class newsSmsObjUpdateRequest
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("serviceId")]
        public string serviceid { get; set; }

        [JsonProperty("content")]
        public string content { get; set; }

        [JsonProperty("dateSend")]
        public string dateSend { get; set; }

        /// <summary>
        /// Supplies the value that sms_news_update sends as v_type.
        /// </summary>
        [JsonProperty("type")]
        public string type { get; set; }

        public override string ToString()
        {
            // Returns the JSON form of the update request.
            return JsonConvert.SerializeObject(this);
        }
    }

}
