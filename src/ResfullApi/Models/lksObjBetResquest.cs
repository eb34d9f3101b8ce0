/*
 * Request body whose five string fields (users, serviceId, listNumber, money, times) match the
 * inputs of lksDataAccess.LKS_BET. The JSON key serviceId binds to the lower-case serviceid
 * property.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjBetResquest
    {
        [JsonProperty("users")]
        public string users { get; set; }

        [JsonProperty("serviceId")]
        public string serviceid { get; set; }

        [JsonProperty("listNumber")]
        public string listNumber { get; set; }

        [JsonProperty("money")]
        public string money { get; set; }

        [JsonProperty("times")]
        public string times { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
