using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoBlackGet
    {
        [JsonProperty("seq")]
        public string seq { get; set; }
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("users")]
        public string users { get; set; }
        [JsonProperty("isLock")]
        public string isLock { get; set; }
        [JsonProperty("note")]
        public string note { get; set; }
        
       
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
