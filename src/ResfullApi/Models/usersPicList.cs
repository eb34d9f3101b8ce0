using Newtonsoft.Json;


namespace ResfullApi.Models
{
    public class usersPicList
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái
        [JsonProperty("message")]
        public string message { get; set; }//Thông điệp trả về
        [JsonProperty("listPic")]
        public usersPic[] listPic { get; set; }//Mảng danh sách hình
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
