using System.Collections.Generic;
using Newtonsoft.Json;
using CommonObj.model;
using CommonObj.enums;
namespace ApiProcess.Models.balance
{
    public class campaignSubObjList: Response
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }
        [JsonProperty("list")]
        public List<campaignSubObj> list { get; set; }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
