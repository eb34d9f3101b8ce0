using Newtonsoft.Json;


namespace ResfullApi.Models
{
    public class usersGiftSendList
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái
        [JsonProperty("message")]
        public string message { get; set; }//Thông điệp trả về
        public string rowsOnPage { get; set; }//Số bản ghi trên trang
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }//Trang hiện tại
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }//Tổng số trang
        [JsonProperty("listGiftSend")]
        public usersGiftSend[] listGiftSend { get; set; }//Mảng danh sách quà tặng gửi
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
