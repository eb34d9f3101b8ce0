/*
 * Base response with status and message, plus a login response that adds a role, a token and an
 * array of adminFunctionObj entries, each naming a role's function with its link and note.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    public class responseObjUtil
    {
        /// <summary>
        /// Subclasses across the models inherit these two fields, so every list response carries
        /// status and message at its top level.
        /// </summary>
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class adminFunctionObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("role")]
        public string role { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("link")]
        public string link { get; set; }
        [JsonProperty("note")]
        public string note { get; set; }
    }

    public class responseObjLogin : responseObjUtil
    {
        [JsonProperty("role")]
        public string role { get; set; }
        [JsonProperty("token")]
        public string token { get; set; }
        /// <summary>
        /// Serialized under the key function; a null array is written as null.
        /// </summary>
        [JsonProperty("function")]
        public adminFunctionObj[] function { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
