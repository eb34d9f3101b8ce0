using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class prizeOfTermList : ResCommnon
    {

        [JsonProperty("listPrize")]
        public prizeOfTerm[] listPrize { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
