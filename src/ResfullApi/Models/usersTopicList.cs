using Newtonsoft.Json;


namespace ResfullApi.Models
{
    public class usersTopicList
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái
        [JsonProperty("message")]
        public string message { get; set; }//Thông điệp trả về
        [JsonProperty("listTopic")]
        public usersTopic[] listTopic { get; set; }//Mảng chủ đề câu hỏi
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
