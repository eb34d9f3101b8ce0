/*
 * Query body carrying users, serviceId, status, top and date as strings, which match five of the
 * six inputs of lksDataAccess.LKS_BET_GET_LIST. top and date are text, not numbers or dates.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjGetBetRequest
    {
        [JsonProperty("users")]
        public string users { get; set; }

        [JsonProperty("serviceId")]
        public string serviceid { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("top")]
        public string top { get; set; }

        [JsonProperty("date")]
        public string date { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
