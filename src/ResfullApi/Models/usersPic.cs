using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersPic
    {
        [JsonProperty("id")]
        public string id { get; set; }//Mã ID bản ghi
        [JsonProperty("usersId")]
        public string usersId { get; set; }// Users của hình
        [JsonProperty("url")]
        public string url { get; set; }//Đường dẫn file hình
        [JsonProperty("createdDate")]
        public string createdDate { get; set; }//Ngày tạo
        [JsonProperty("note")]
        public string note { get; set; }//Note hình
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
