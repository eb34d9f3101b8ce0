using Newtonsoft.Json;
using CommonObj.model;
using CommonObj.enums;
namespace ApiProcess.Models.balance
{
    public class shortCodeObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class shortCodeList: Response
    {
        public shortCodeObj[] list { get; set; }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }

}
