using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class betResWalletAcount : ResCommnon
    {
        [JsonProperty("Status")]
        public String Status { get; set; }
        [JsonProperty("Balance")]
        public String Balance { get; set; }
        [JsonProperty("CommissionBalance")]
        public String CommissionBalance { get; set; }
        [JsonProperty("ChannelCode")]
        public String ChannelCode { get; set; }
        [JsonProperty("RegisterDate")]
        public String RegisterDate { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
