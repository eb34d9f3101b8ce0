using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class cmsTotalByTermList : ResCommnon
    {

        [JsonProperty("list")]
        public cmsTotalByTerm[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
