/*
 * Carries a response code and message as strings; ToString serializes the object to JSON under the
 * camel-case keys given by its JsonProperty attributes.
 */
using Newtonsoft.Json;

namespace CommonObj.model
{
    public class Response
    {
        [JsonProperty("responseCode")]
        public string responseCode { get; set; }
        [JsonProperty("responseMessage")]
        public string responseMessage { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
