using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class betRes3GMsisdn:ResCommnon
    {
        [JsonProperty("msisdn")]
        public String msisdn { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
