using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class cmsTicketWinList : ResCommnon
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }

        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        [JsonProperty("totalPage")]
        public string totalPage { get; set; }

        [JsonProperty("totalRow")]
        public string totalRow { get; set; }

        [JsonProperty("listTicketWin")]
        public cmsTicketWin[] listTicketWin { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
