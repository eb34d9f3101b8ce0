/*
 * Carries a status and message together with an array of lksObjGetBetTotal entries under
 * listTotalBet. ToString emits the whole structure, nested entries included, as one JSON string.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjGetBetTotalResponse
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("listTotalBet")]
        public lksObjGetBetTotal[] listTotalBet { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
