/*
 * Response envelope with a status, a message and an array of province entries, exchanged as JSON.
 */
using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersProviceList
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái
        [JsonProperty("message")]
        public string message { get; set; }//Thông điệp trả về
        /// <summary>
        /// Stays null when the JSON lacks this key, since nothing initializes it.
        /// </summary>
        [JsonProperty("listProvice")]
        public usersProvice[] listProvice { get; set; }//Mảng tỉnh thành
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
