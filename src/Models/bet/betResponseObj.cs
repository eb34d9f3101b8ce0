using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class betResponseObj : ResCommnon
    {
        [JsonProperty("serviceId")]
        public String serviceId { get; set; }
        [JsonProperty("randomId")]
        public String randomId { get; set; }
        [JsonProperty("totalMoney")]
        public String totalMoney { get; set; }
        [JsonProperty("requestIdUi")]
        public String requestIdUi { get; set; }
        [JsonProperty("requestIdApi")]
        public String requestIdApi { get; set; }
        [JsonProperty("tranId")]
        public String tranId { get; set; }
        [JsonProperty("billCode")]
        public String billCode { get; set; }
        [JsonProperty("tranCode")]
        public String tranCode { get; set; }
        [JsonProperty("payContent")]
        public String payContent { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
