using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class cmsTraficDetailList: ResCommnon
    {

        [JsonProperty("list")]
        public cmsTraficDetail[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
