using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoDataObj
    {
        [JsonProperty("users")]
        public string users { get; set; }

        [JsonProperty("pin")]
        public string pin { get; set; }

        [JsonProperty("otp")]
        public string otp { get; set; }

        [JsonProperty("ip")]
        public string ip { get; set; }

        [JsonProperty("paramCode")]
        public string paramCode { get; set; }

        [JsonProperty("paramCodeGroup")]
        public string paramCodeGroup { get; set; }

        [JsonProperty("ticket")]
        public lotoTicket[] ticket { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class lotoTicket
    {
        [JsonProperty("number")]
        public string number { get; set; }

        [JsonProperty("money")]
        public string money { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class lotoDataRequestObj
    {
        [JsonProperty("gameId")]
        public string gameId { get; set; }
        [JsonProperty("HeaderIpRemote")]
        public string HeaderIpRemote { get; set; }
        [JsonProperty("HeaderIsdn")]
        public string HeaderIsdn { get; set; }
        [JsonProperty("requestId")]
        public string requestId { get; set; }

        [JsonProperty("channel")]
        public string channel { get; set; }
        [JsonProperty("language")]
        public string language { get; set; }

        [JsonProperty("cmd")]
        public string cmd { get; set; }

        [JsonProperty("serviceId")]
        public string serviceId { get; set; }

        [JsonProperty("key")]
        public string key { get; set; }

        [JsonProperty("data")]
        public lotoDataObj data { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
