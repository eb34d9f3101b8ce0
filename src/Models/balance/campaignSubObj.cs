using Newtonsoft.Json;
using CommonObj.model;
using CommonObj.enums;
namespace ApiProcess.Models.balance
{
    public class campaignSubObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("campaignId")]
        public string campaignId { get; set; }
        [JsonProperty("subId")]
        public string subId { get; set; }
        [JsonProperty("isDelete")]
        public string isDelete { get; set; }
        [JsonProperty("note")]
        public string note { get; set; }
        [JsonProperty("usersCreated")]
        public string usersCreated { get; set; }
        [JsonProperty("dateCreated")]
        public string dateCreated { get; set; }
        [JsonProperty("usersUpdate")]
        public string usersUpdate { get; set; }
        [JsonProperty("dateUpdate")]
        public string dateUpdate { get; set; }
        [JsonProperty("listSubObj")]
        public listSubObj listSubObj { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
