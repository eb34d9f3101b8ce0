using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersProvice
    {
        [JsonProperty("id")]
        public string id { get; set; }//Mã ID bản ghi
        [JsonProperty("code")]
        public string code { get; set; }//Mã tỉnh thành
        [JsonProperty("name")]
        public string name { get; set; }//Tên tỉnh thành
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
