/*
 * Response body with a status and message, bet and random ids under listBetId and listRandomId,
 * and bet_coin and cash_coin values. The list fields are single strings, not arrays.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjBetResponse
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("listBetId")]
        public string listBetId { get; set; }

        [JsonProperty("listRandomId")]
        public string listRandomId { get; set; }

        [JsonProperty("bet_coin")]
        public string bet_coin { get; set; }

        [JsonProperty("cash_coin")]
        public string cash_coin { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
