/*
 * Holds a token record with its user, msisdn, role, channel, type and creation date, all as
 * strings; ToString renders it as JSON.
 */
using Newtonsoft.Json;

namespace CommonObj.model
{
    public class tokenObj
    {
        [JsonProperty("token")]
        public string token { get; set; }
        [JsonProperty("users")]
        public string users { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("role")]
        public string role { get; set; }
        [JsonProperty("channel")]
        public string channel { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }
        /// <summary>
        /// createDate is text, not a DateTime, so its format is whatever the producer wrote.
        /// </summary>
        [JsonProperty("createDate")]
        public string createDate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
