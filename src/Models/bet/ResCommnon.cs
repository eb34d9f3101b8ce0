using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class ResCommnon
    {
        [JsonProperty("responseCode")]
        public String responseCode { get; set; }
        [JsonProperty("responseMessage")]
        public String responseMessage { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public ResCommnon()
        {

        }

        public ResCommnon(string _responseCode, string _responseMessage)
        {
            this.responseCode = _responseCode;
            this.responseMessage = _responseMessage;
        }
    }
}
