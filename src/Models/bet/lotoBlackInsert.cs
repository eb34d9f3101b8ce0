using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoBlackInsert
    {

        [JsonProperty("msisdn")]
        public string msisdn { get; set; }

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
