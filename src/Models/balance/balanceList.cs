using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{
    public class balanceList : CommonObj.model.Response
    {

        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }

        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        [JsonProperty("totalPage")]
        public string totalPage { get; set; }

        [JsonProperty("balanceList")]
        public balanceObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
