using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class prizeOfTerm
    {

        [JsonProperty("result")]
        public string result { get; set; }

        [JsonProperty("prizeName")]
        public string prizeName { get; set; }

        [JsonProperty("prizeDisplay")]
        public string prizeDisplay { get; set; }

        [JsonProperty("prizeMoney")]
        public string prizeMoney { get; set; }

        [JsonProperty("prizeTotal")]
        public string prizeTotal { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
