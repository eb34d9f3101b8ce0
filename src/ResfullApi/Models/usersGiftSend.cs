using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersGiftSend
    {
        [JsonProperty("seq")]
        public string seq { get; set; }//Mã ID bản ghi gửi QT
        [JsonProperty("giftSendId")]
        public string giftSendId { get; set; }//Mã ID gửi quà tặng
        [JsonProperty("usersSendId")]
        public string usersSendId { get; set; }//Users của người gửi
        [JsonProperty("usersSendName")]
        public string usersSendName { get; set; }//Tên hiển thị người gửi
        [JsonProperty("usersRecevedId")]
        public string usersRecevedId { get; set; }//Users của người nhận
        [JsonProperty("usersRecevedName")]
        public string usersRecevedName { get; set; }//Tên người nhận
        [JsonProperty("dateSend")]
        public string dateSend { get; set; }//Ngày gửi
        [JsonProperty("giftId")]
        public string giftId { get; set; }//Mã ID bản ghi quà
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
