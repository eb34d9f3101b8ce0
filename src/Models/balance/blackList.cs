using Newtonsoft.Json;
using CommonObj.model;
using CommonObj.enums;
namespace ApiProcess.Models.balance
{
    public class blackListGetList
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }
        [JsonProperty("serviceId")]
        public string serviceId { get; set; }
        [JsonProperty("campaignId")]
        public string campaignId { get; set; }
        [JsonProperty("sysdate")]
        public string sysdate { get; set; }
        [JsonProperty("users")]
        public string users { get; set; }
        [JsonProperty("campaignName")]
        public string campaignName { get; set; }
        [JsonProperty("isActive")]
        public string isActive { get; set; }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class blackListGetListArr : Response
    {
        [JsonProperty("list")]
        public blackListGetList[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class blackListObj
    {
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("action")]
        public string action { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class blackImportDataList
    {
        [JsonProperty("type")]
        public string type { get; set; }

        [JsonProperty("serviceId")]
        public string serviceId { get; set; }

        [JsonProperty("campaignId")]
        public string campaignId { get; set; }

        [JsonProperty("users")]
        public string users { get; set; }

        [JsonProperty("data")]
        public blackListObj[] data { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
