using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lkpwResultHis
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("randomId")]
        public string randomId { get; set; }
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("result")]
        public string result { get; set; }
        [JsonProperty("usersName")]
        public string usersName { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("action")]
        public string action { get; set; }
        [JsonProperty("note")]
        public string note { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
