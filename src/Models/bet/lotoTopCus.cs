using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoTopCus : lotoCus
    {
        [JsonProperty("seq")]
        public string seq { get; set; }

        [JsonProperty("money")]
        public string money { get; set; }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
