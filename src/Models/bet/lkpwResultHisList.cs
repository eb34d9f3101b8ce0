using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lkpwResultHisList : ResCommnon
    {

        [JsonProperty("listHis")]
        public lkpwResultHis[] listHis { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
