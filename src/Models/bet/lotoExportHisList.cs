using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class lotoExportHisList : ResCommnon
    {

        [JsonProperty("listLotoExportHis")]
        public lotoExportHis[] listLotoExportHis { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
