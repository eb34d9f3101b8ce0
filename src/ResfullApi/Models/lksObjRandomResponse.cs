/*
 * A single draw at the top level, with id, status, randomStr and start, end and system dates as
 * strings. It matches lksObjRandom key for key but has no status and message wrapper.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjRandomResponse
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("randomStr")]
        public string randomStr { get; set; }

        [JsonProperty("dateStart")]
        public string dateStart { get; set; }

        [JsonProperty("dateEnd")]
        public string dateEnd { get; set; }

        [JsonProperty("sysdate")]
        public string sysdate { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

    }
}
