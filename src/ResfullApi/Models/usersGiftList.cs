using Newtonsoft.Json;

namespace ResfullApi.Models
{
    public class usersGiftList
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái
        [JsonProperty("message")]
        public string message { get; set; }//Thông điệp trả về
        [JsonProperty("listGift")]
        public usersGift[] listGift { get; set; }//Mảng danh sách quà tặng
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
