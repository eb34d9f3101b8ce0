using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class moneyPrizeOfTerm:ResCommnon
    {
        [JsonProperty("id")]
        public String id { get; set; }
        [JsonProperty("startDate")]
        public String startDate { get; set; }
        [JsonProperty("endDate")]
        public String endDate { get; set; }
        [JsonProperty("randomDate")]
        public String randomDate { get; set; }
        [JsonProperty("money")]
        public String money { get; set; }
        [JsonProperty("status")]
        public String status { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

}
