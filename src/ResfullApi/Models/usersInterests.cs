using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersInterests
    {
        [JsonProperty("id")]
        public string id { get; set; }//Mã ID bản ghi
        [JsonProperty("code")]
        public string code { get; set; }//Mã sở thích
        [JsonProperty("name")]
        public string name { get; set; }//Tên sở thích
        [JsonProperty("picture")]
        public string picture { get; set; }//Hình mô tả sở thích
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
