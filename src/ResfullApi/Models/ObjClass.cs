using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;


namespace ResfullApi.Models
{
    public class subServiceCodeList
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("listSubServiceCode")]
        public subServiceCodeObj[] listSubServiceCode { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    [Serializable]
    public class subServiceObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("code")]
        public string code { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("country")]
        public string country { get; set; }
        [JsonProperty("shortCode")]
        public string shortCode { get; set; }
        [JsonProperty("prefix")]
        public string prefix { get; set; }
    }
    public class subServiceList
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("listSubService")]
        public subServiceObj[] listSubService { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    [Serializable]
    public class svNews
    {
        [JsonProperty("ID")]
        public string ID { get; set; }
        [JsonProperty("PARENT_ID")]
        public string PARENT_ID { get; set; }
        [JsonProperty("SV_ID")]
        public string SV_ID { get; set; }
        [JsonProperty("CODE")]
        public string CODE { get; set; }
        [JsonProperty("NAME")]
        public string NAME { get; set; }
        [JsonProperty("NAME_GLOBAL")]
        public string NAME_GLOBAL { get; set; }
        [JsonProperty("NAME_GLOBAL1")]
        public string NAME_GLOBAL1 { get; set; }
        [JsonProperty("NAME_GLOBAL2")]
        public string NAME_GLOBAL2 { get; set; }
        [JsonProperty("NAME_LOCAL")]
        public string NAME_LOCAL { get; set; }
        [JsonProperty("DESCRIPTION")]
        public string DESCRIPTION { get; set; }
        [JsonProperty("DESCRIPTION_GLOBAL")]
        public string DESCRIPTION_GLOBAL { get; set; }
        [JsonProperty("DESCRIPTION_GLOBAL1")]
        public string DESCRIPTION_GLOBAL1 { get; set; }
        [JsonProperty("DESCRIPTION_GLOBAL2")]
        public string DESCRIPTION_GLOBAL2 { get; set; }
        [JsonProperty("DESCRIPTION_LOCAL")]
        public string DESCRIPTION_LOCAL { get; set; }
        [JsonProperty("INTRODUCTION")]
        public string INTRODUCTION { get; set; }
        [JsonProperty("INTRODUCTION_GLOBAL")]
        public string INTRODUCTION_GLOBAL { get; set; }
        [JsonProperty("INTRODUCTION_GLOBAL1")]
        public string INTRODUCTION_GLOBAL1 { get; set; }
        [JsonProperty("INTRODUCTION_GLOBAL2")]
        public string INTRODUCTION_GLOBAL2 { get; set; }
        [JsonProperty("INTRODUCTION_LOCAL")]
        public string INTRODUCTION_LOCAL { get; set; }
        [JsonProperty("ICON")]
        public string ICON { get; set; }
        [JsonProperty("LOGO")]
        public string LOGO { get; set; }
        [JsonProperty("CONTENT")]
        public string CONTENT { get; set; }
        [JsonProperty("CONTENT_GLOBAL")]
        public string CONTENT_GLOBAL { get; set; }
        [JsonProperty("CONTENT_GLOBAL1")]
        public string CONTENT_GLOBAL1 { get; set; }
        [JsonProperty("CONTENT_GLOBAL2")]
        public string CONTENT_GLOBAL2 { get; set; }
        [JsonProperty("CONTENT_TYPE")]
        public string CONTENT_TYPE { get; set; }
        [JsonProperty("CREATED_DATE")]
        public string CREATED_DATE { get; set; }
        [JsonProperty("UPDATE_DATE")]
        public string UPDATE_DATE { get; set; }
        [JsonProperty("PROVINCE_ID")]
        public string PROVINCE_ID { get; set; }
        [JsonProperty("TOPIC_ID")]
        public string TOPIC_ID { get; set; }
        [JsonProperty("FROM_DATE")]
        public string FROM_DATE { get; set; }
        [JsonProperty("TO_DATE")]
        public string TO_DATE { get; set; }
        [JsonProperty("IS_SHOW")]
        public string IS_SHOW { get; set; }
        [JsonProperty("TYPE")]
        public string TYPE { get; set; }
        [JsonProperty("STATUS")]
        public string STATUS { get; set; }
        [JsonProperty("NOTE")]
        public string NOTE { get; set; }
        [JsonProperty("LEVEL")]
        public string LEVEL { get; set; }
        [JsonProperty("IS_READ")]
        public string IS_READ { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class svNewsList
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }
        [JsonProperty("totalSub")]
        public string totalSub { get; set; }
        [JsonProperty("totalNotRead")]
        public string totalNotRead { get; set; }
        [JsonProperty("listNews")]
        public svNews[] listNews { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class systemDataAccess
    {
        public systemDataAccess()
        {

        }
        public static DataSet SYS_GET_SERVICE_BY_ID(String v_SV_ID)
        {

            string v_result = "";
            string v_Stored_Procedure = "api_pkg.SYS_GET_SERVICE_BY_ID";
            OracleParameter[] arrPara = new OracleParameter[] {
              new OracleParameter("v_sv_id", OracleDbType.Varchar2),
              new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output) };

            arrPara[0].Value = v_SV_ID;
            return DataAccess.getDataFromProcedure(v_Stored_Procedure, v_result, arrPara);
        }
        public static DataSet SYS_UPDATE_LOG_CHARGE(String msisdn,String sv_id,String money,String cmd_code,String cmd_msg,String err_code,String err_msg,String isRenew)
        {
            string v_result = "";
            string v_Stored_Procedure = "api_pkg.SYS_UPDATE_LOG_CHARGE";
            OracleParameter[] arrPara = new OracleParameter[] {
              new OracleParameter("v_msisdn", OracleDbType.Varchar2),
              new OracleParameter("v_sv_id", OracleDbType.Varchar2),
              new OracleParameter("v_money", OracleDbType.Varchar2),
              new OracleParameter("v_cmd_code", OracleDbType.Varchar2),
              new OracleParameter("v_cmd_msg", OracleDbType.Varchar2),
              new OracleParameter("v_err_code", OracleDbType.Varchar2),
              new OracleParameter("v_err_msg", OracleDbType.Varchar2),
              new OracleParameter("v_isrenew", OracleDbType.Varchar2),
              new OracleParameter("P_RESULT", OracleDbType.RefCursor, System.Data.ParameterDirection.Output) };

            arrPara[0].Value = msisdn;
            arrPara[1].Value = sv_id;
            arrPara[2].Value = money;
            arrPara[3].Value = cmd_code;
            arrPara[4].Value = cmd_msg;
            arrPara[5].Value = err_code;
            arrPara[6].Value = err_msg;
            arrPara[7].Value = isRenew;
            return DataAccess.getDataFromProcedure(v_Stored_Procedure, v_result, arrPara);
        }
    }

    [Serializable]
    public class systemObjChargeRequest
    {
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("serviceId")]
        public string serviceId { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("isRenew")]
        public string isRenew { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    [Serializable]
    public class usersChat
    {
        [JsonProperty("seq")]
        public string seq { get; set; }
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("createdDate")]
        public string createdDate { get; set; }
        [JsonProperty("lastUpdateDate")]
        public string lastUpdateDate { get; set; }
        [JsonProperty("youId")]
        public string youId { get; set; }
        [JsonProperty("youName")]
        public string youName { get; set; }
        [JsonProperty("youUsers")]
        public string youUsers { get; set; }
        [JsonProperty("youPictrure")]
        public string youPictrure { get; set; }
        [JsonProperty("frendId")]
        public string frendId { get; set; }
        [JsonProperty("frendName")]
        public string frendName { get; set; }
        [JsonProperty("frendUsers")]
        public string frendUsers { get; set; }
        [JsonProperty("frendPicture")]
        public string frendPicture { get; set; }
        [JsonProperty("totalNotCheck")]
        public string totalNotCheck { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class usersChatList
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }
        [JsonProperty("listUsersChat")]
        public usersChat[] listUsersChat { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class usersChatSend
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("chatId")]
        public string chatId { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    [Serializable]
    public class usersChatDetail
    {
        [JsonProperty("seq")]
        public string seq { get; set; }
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("chatId")]
        public string chatId { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("isCheck")]
        public string isCheck { get; set; }
        [JsonProperty("createdDate")]
        public string createdDate { get; set; }
        [JsonProperty("userIdSend")]
        public string userIdSend { get; set; }
        [JsonProperty("fullNamSend")]
        public string fullNamSend { get; set; }
        [JsonProperty("userIdReceived")]
        public string userIdReceived { get; set; }
        [JsonProperty("fullNamReceived")]
        public string fullNamReceived { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class usersChatDetailList
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }
        [JsonProperty("listUsersChatDetail")]
        public usersChatDetail[] listUsersChatDetail { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
