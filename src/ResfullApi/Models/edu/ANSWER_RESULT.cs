/*
 * Models an answer submission as JSON, with user, service and lesson identifiers plus an array of
 * ANSWER entries.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models.edu

{
    public class ANSWER_RESULT
    {
        [JsonProperty("users")]
        public string users { get; set; }
        [JsonProperty("serviceId")]
        public string serviceId { get; set; }
        [JsonProperty("LESSON_ID")]
        public string LESSON_ID { get; set; }

        [JsonProperty("ANSWER_LIST")]
        public ANSWER[] ANSWER_LIST { get; set; }

        /// <summary>
        /// Serializes every public property back to JSON, so string conversion and logging show the
        /// same shape as the payload.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

}
