/*
 * Request body with users, serviceId and totalDay, the same three values that
 * lksDataAccess.LKS_BET_GET_TOTAL takes. totalDay is a string, so no range check happens here.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjGetBetTotalRequest
    {
        [JsonProperty("users")]
        public string users { get; set; }

        [JsonProperty("serviceId")]
        public string serviceid { get; set; }

        [JsonProperty("totalDay")]
        public string totalDay { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
