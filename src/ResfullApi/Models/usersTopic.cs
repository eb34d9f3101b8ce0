using Newtonsoft.Json;
using System;

namespace ResfullApi.Models
{
    [Serializable]
    public class usersTopic
    {
        [JsonProperty("id")]
        public string id { get; set; }//Mã ID bản ghi
        [JsonProperty("code")]
        public string code { get; set; }//Mã chủ đề
        [JsonProperty("name")]
        public string name { get; set; }//Tên chủ đề
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
