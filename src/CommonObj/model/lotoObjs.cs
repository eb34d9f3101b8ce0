/*
 * Two JSON data holders: one for a game term with its start, end and random dates and a status,
 * and one for a blacklist entry that ties a msisdn to a type and a serviceId. Each ToString gives
 * the object as JSON using the JsonProperty names.
 */
using Newtonsoft.Json;

namespace CommonObj.model
{
    public class termObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("gameId")]
        public string gameId { get; set; }
        /// <summary>
        /// All three dates are plain strings, so no format is parsed or checked here; a caller gets
        /// back exactly the text that was set.
        /// </summary>
        [JsonProperty("startDate")]
        public string startDate { get; set; }
        [JsonProperty("endDate")]
        public string endDate { get; set; }
        [JsonProperty("randomDate")]
        public string randomDate { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class blacklistObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }
        [JsonProperty("serviceId")]
        public string serviceId { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
