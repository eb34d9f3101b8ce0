/*
 * Status and message plus an array of lksObjRandom draws under listRandom. ToString serializes the
 * nested draws along with the wrapper.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjRandomGetResponse
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("listRandom")]
        public lksObjRandom[] listRandom { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

    }
}
