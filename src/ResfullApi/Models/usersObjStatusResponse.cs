using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersObjStatusResponse
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái xử lý
        [JsonProperty("message")]
        public string message { get; set; }//Mô tả lỗi
        [JsonProperty("id")]
        public string id { get; set; }//Id bản ghi
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }//Số điện thoại
        [JsonProperty("users")]
        public string users { get; set; }//Users
        [JsonProperty("pass")]
        public string pass { get; set; }//Passwod
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }//Service ID
        [JsonProperty("dateregist")]
        public string dateregist { get; set; }//Ngày đăng ký
        [JsonProperty("isactive")]
        public string isactive { get; set; }//Trạng thái active
        [JsonProperty("channel")]
        public string channel { get; set; }//Channel
        [JsonProperty("bet_coin")]
        public string bet_coin { get; set; }//Coin gameplay
        [JsonProperty("cash_coin")]
        public string cash_coin { get; set; }//Coin cash
        [JsonProperty("role")]
        public string role { get; set; }//Quyền
        [JsonProperty("ranking")]
        public string ranking { get; set; }//Xếp hạng
        [JsonProperty("language")]
        public string language { get; set; }//Ngôn ngữ
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
