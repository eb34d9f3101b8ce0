using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{
    public class balanceObj
    {

        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("code")]
        public string code { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("min")]
        public string min { get; set; }
        [JsonProperty("max")]
        public string max { get; set; }
        [JsonProperty("isActive")]
        public string isActive { get; set; }
        [JsonProperty("note")]
        public string note { get; set; }
        [JsonProperty("usersCreated")]
        public string usersCreated { get; set; }
        [JsonProperty("dateCreated")]
        public string dateCreated { get; set; }
        [JsonProperty("usersUpdate")]
        public string usersUpdate { get; set; }
        [JsonProperty("dateUpdate")]
        public string dateUpdate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
