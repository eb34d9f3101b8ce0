/*
 * Request body naming a user and a service, both strings, exchanged as JSON.
 */
using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersObjStatusRequest
    {
        [JsonProperty("users")]
        public string users { get; set; }//Users
        /// <summary>
        /// JSON key serviceId binds to the lowercase serviceid property.
        /// </summary>
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }//Service ID

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
