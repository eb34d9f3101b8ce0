/*
 * Holds a status, a message and an array of interests, mapped to JSON keys by the attributes.
 */
using Newtonsoft.Json;


namespace ResfullApi.Models
{
    public class usersInterestsList
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái
        [JsonProperty("message")]
        public string message { get; set; }//Thông điệp trả về
        [JsonProperty("listInterests")]
        public usersInterests[] listInterests { get; set; }//Mảng sở thích
        /// <summary>
        /// Serializes itself to JSON text.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
