using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoExportHis
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("users")]
        public string users { get; set; }
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("note")]
        public string note { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("exportId")]
        public string exportId { get; set; }
        [JsonProperty("action")]
        public string action { get; set; }
        
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
