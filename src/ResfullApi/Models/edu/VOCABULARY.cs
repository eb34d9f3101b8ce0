/*
 * Maps one vocabulary entry to and from JSON, where every field is a plain string keyed by its
 * exact upper-case name. Name, description and introduction each come as a GLOBAL and LOCAL pair
 * with separate keys, and the entry links back to a lesson through LESSON_ID.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models.edu

{
    /// <summary>
    /// Marks the type for .NET runtime serialization; the JSON key names come from the JsonProperty
    /// attributes instead.
    /// </summary>
    [System.Serializable]
    public class VOCABULARY
    {
        [JsonProperty("ID")]
        public string ID { get; set; }
        [JsonProperty("NAME_GLOBAL")]
        public string NAME_GLOBAL { get; set; }
        [JsonProperty("NAME_LOCAL")]
        public string NAME_LOCAL { get; set; }
        [JsonProperty("DESCRIPTION_GLOBAL")]
        public string DESCRIPTION_GLOBAL { get; set; }
        [JsonProperty("DESCRIPTION_LOCAL")]
        public string DESCRIPTION_LOCAL { get; set; }
        [JsonProperty("INTRODUCTION_GLOBAL")]
        public string INTRODUCTION_GLOBAL { get; set; }
        [JsonProperty("INTRODUCTION_LOCAL")]
        public string INTRODUCTION_LOCAL { get; set; }
        [JsonProperty("CONTENT")]
        public string CONTENT { get; set; }
        [JsonProperty("CONTENT_TYPE")]
        public string CONTENT_TYPE { get; set; }
        [JsonProperty("EXAMPLE")]
        public string EXAMPLE { get; set; }
        [JsonProperty("SPELL")]
        public string SPELL { get; set; }
        [JsonProperty("PICTURE")]
        public string PICTURE { get; set; }
        /// <summary>
        /// Holds the lesson identifier as a string, like the LESSON_ID key in ANSWER_RESULT.
        /// </summary>
        [JsonProperty("LESSON_ID")]
        public string LESSON_ID { get; set; }
        /// <summary>
        /// Returns the whole entry as JSON, including null fields.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
