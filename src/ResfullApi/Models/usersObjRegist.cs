using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersObjRegist
    {

        [JsonProperty("msisdn")]
        public string msisdn { get; set; }//Số điện thoại
        [JsonProperty("users")]
        public string users { get; set; }//Users
        [JsonProperty("pass")]
        public string pass { get; set; }//Passwod
        [JsonProperty("passnew")]
        public string passnew { get; set; }//Passwordnew
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }//Service ID
        [JsonProperty("command")]
        public string command { get; set; }//Lệnh (cá nhận/ bố mẹ)
        [JsonProperty("channel")]
        public string channel { get; set; }//Kênh (SMS/APP)
        [JsonProperty("role")]
        public string role { get; set; }//Quyền hạn(đăng ký 1 / đăng ký 2 / đại lý..)
        [JsonProperty("token")]
        public string token { get; set; }//Mã Token

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
