using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersGift
    {
        [JsonProperty("id")]
        public string id { get; set; }//Mã ID bản ghi
        [JsonProperty("code")]
        public string code { get; set; }//Mã quà tăng
        [JsonProperty("name")]
        public string name { get; set; }//Tên quà tặng
        [JsonProperty("chargMoney")]
        public string chargMoney { get; set; }//Mã thanh toán
        [JsonProperty("chargeCode")]
        public string chargeCode { get; set; }//Phí giao dịch quy đổi bên chuỗi
        [JsonProperty("coin")]
        public string coin { get; set; }//Phí giao dịch
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
