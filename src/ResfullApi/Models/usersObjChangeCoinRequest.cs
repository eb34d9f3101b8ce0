/*
 * Request body with a user ID, service ID and money amount, all strings, read and written as JSON.
 */
using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersObjChangeCoinRequest
    {

        [JsonProperty("userId")]
        public string userId { get; set; }//Users ID
        /// <summary>
        /// The C# name is serviceid; the JSON key stays serviceId.
        /// </summary>
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }//Service ID
        [JsonProperty("money")]
        public string money { get; set; }//Số lượng tiền

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
