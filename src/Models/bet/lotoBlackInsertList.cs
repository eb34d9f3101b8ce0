using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoBlackInsertList
    {

        [JsonProperty("users")]
        public string users { get; set; }

        [JsonProperty("data")]
        public lotoBlackInsert[] data { get; set; }
       
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
