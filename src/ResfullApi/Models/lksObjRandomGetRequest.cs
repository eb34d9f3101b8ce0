/*
 * Query body with randomId, status and date, matching the three inputs of
 * lksDataAccess.LKS_RANDOM_GET_BY_DATE, where randomId becomes v_id.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjRandomGetRequest
    {
        [JsonProperty("randomId")]
        public string randomId { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("date")]
        public string date { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

    }
}
