using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoTraficTotal : ResCommnon
    {

        [JsonProperty("uniqueUsers")]
        public string uniqueUsers { get; set; }

        [JsonProperty("totalTicket")]
        public string totalTicket { get; set; }

        [JsonProperty("totalMoney")]
        public string totalMoney { get; set; }

        [JsonProperty("totalTicketWin")]
        public string totalTicketWin { get; set; }

        [JsonProperty("totalMoneyWin")]
        public string totalMoneyWin { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
