/*
 * Wraps a status and message with an array of lksObjBet rows under listBet. A null array
 * serializes as JSON null rather than as an empty list.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjGetBetResponse
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("listBet")]
        public lksObjBet[] listBet { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
