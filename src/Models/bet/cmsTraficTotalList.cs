using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class cmsTraficTotalList: ResCommnon
    {
        [JsonProperty("list")]
        public cmsTraficTotal[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
