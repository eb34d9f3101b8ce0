/*
 * Wraps a status and message with an array of VOCABULARY entries, mapped to JSON keys.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models.edu
{
    public class VOCABULARY_LIST
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("LIST_VOCABULARY")]
        public VOCABULARY[] LIST_VOCABULARY { get; set; }

        /// <summary>
        /// Serializes the nested entries too, giving one JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

}
