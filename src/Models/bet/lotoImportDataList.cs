using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoImportDataList
    {

        [JsonProperty("exportId")]
        public string exportId { get; set; }

        [JsonProperty("data")]
        public lotoImportData[] data { get; set; }
       
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
