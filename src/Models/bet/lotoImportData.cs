using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoImportData
    {
        [JsonProperty("winnerId")]
        public string winnerId { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("randomId")]
        public string randomId { get; set; }
        [JsonProperty("betId")]
        public string betId { get; set; }
        [JsonProperty("winnerCode")]
        public string winnerCode { get; set; }
        
       
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
