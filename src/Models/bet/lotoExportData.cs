using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoExportData
    {
        [JsonProperty("seq")]
        public string seq { get; set; }
        [JsonProperty("winnerId")]
        public string winnerId { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("gameId")]
        public string gameId { get; set; }
        [JsonProperty("randomId")]
        public string randomId { get; set; }
        [JsonProperty("betId")]
        public string betId { get; set; }
        [JsonProperty("isPayOnline")]
        public string isPayOnline { get; set; }
        [JsonProperty("isPay")]
        public string isPay { get; set; }
        [JsonProperty("winnerCode")]
        public string winnerCode { get; set; }
        [JsonProperty("winnerName")]
        public string winnerName { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        
       
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
