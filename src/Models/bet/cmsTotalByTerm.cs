using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class cmsTotalByTerm
    {
        [JsonProperty("randomId")]
        public string randomId { get; set; }
        [JsonProperty("startDate")]
        public string startDate { get; set; }
        [JsonProperty("endDate")]
        public string endDate { get; set; }
        [JsonProperty("result")]
        public string result { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("moneyWin")]
        public string moneyWin { get; set; }
        [JsonProperty("rate")]
        public string rate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
