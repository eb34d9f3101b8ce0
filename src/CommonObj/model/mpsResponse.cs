/*
 * Carries one response as plain string fields that Newtonsoft.Json maps to and from the JSON keys
 * named in each JsonProperty attribute, and turns the whole object back into JSON text through
 * ToString.
 */
using Newtonsoft.Json;

namespace CommonObj.model
{
    public class mpsResponse
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("requestID")]
        public string requestID { get; set; }

        [JsonProperty("responseCode")]
        public string responseCode { get; set; }

        [JsonProperty("msisdn")]
        public string msisdn { get; set; }

        [JsonProperty("cmd")]
        public string cmd { get; set; }

        /// <summary>
        /// Kept as a string, so the amount stays exactly as the text carried it and is never parsed
        /// as a number here.
        /// </summary>
        [JsonProperty("money")]
        public string money { get; set; }

        [JsonProperty("source")]
        public string source { get; set; }

        [JsonProperty("otpType")]
        public string otpType { get; set; }

        /// <summary>
        /// Uses default serializer settings, so unset properties are written with null values.
        /// </summary>
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
