/*
 * Carries a shorter response with just status, message and request id. When written out, the
 * request id key is spelled requestId, which differs in case from the requestID key in
 * mpsResponse.
 */
using Newtonsoft.Json;

namespace CommonObj.model
{
    public class mpsResponseEx
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("requestId")]
        public string requestId { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
