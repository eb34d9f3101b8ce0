/*
 * Report reply with a status, a message and per-date lksReportTotalObj rows under listOfDate.
 * Unlike most of the other models, it has no Serializable attribute.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    public class lksReportTotalList
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("listOfDate")]
        public lksReportTotalObj[] listOfDate { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
