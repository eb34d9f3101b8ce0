/*
 * Defines the JSON shape of one record and of a page of such records, which Newtonsoft.Json maps
 * through the JsonProperty keys. Every field is a string, so dates, the percent value and counts
 * arrive as text, and the caller must parse them before doing arithmetic. The list type derives
 * from Response and carries the records as an array alongside three paging values.
 */
using CommonObj.model;
using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{

    public class ngamObj
    {

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("serviceId")]
        public string serviceId { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("fromDate")]
        public string fromDate { get; set; }

        [JsonProperty("toDate")]
        public string toDate { get; set; }

        [JsonProperty("percent")]
        public string percent { get; set; }

        [JsonProperty("addType")]
        public string addType { get; set; }

        [JsonProperty("sysdate")]
        public string sysdate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class ngamObjList : Response
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }

        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        [JsonProperty("totalPage")]
        public string totalPage { get; set; }

        /// <summary>
        /// The serializer uses the attribute key, not the property name list. If that key is absent
        /// from the payload, the array stays null rather than empty.
        /// </summary>
        [JsonProperty("usersObjList")]
        public ngamObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
