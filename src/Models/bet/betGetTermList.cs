using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class betGetTermList:ResCommnon
    {
        [JsonProperty("rowsOnPage")]
        public String rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public String seqPage { get; set; }
        [JsonProperty("totalPage")]
        public String totalPage { get; set; }
        [JsonProperty("totalRow")]
        public String totalRow { get; set; }
        [JsonProperty("gameId")]
        public String gameId { get; set; }
     
        [JsonProperty("listTerm")]
        public betGetTerm[] listTerm { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class betGetTerm
    {
        [JsonProperty("seq")]
        public String seq { get; set; }
        [JsonProperty("id")]
        public String id { get; set; }
        [JsonProperty("status")]
        public String status { get; set; }
        [JsonProperty("date_start")]
        public String date_start { get; set; }
        [JsonProperty("date_end")]
        public String date_end { get; set; }
        [JsonProperty("date_random")]
        public String date_random { get; set; }

        [JsonProperty("money_winner")]
        public String money_winner { get; set; }
        [JsonProperty("gameId")]
        public String gameId { get; set; }
        [JsonProperty("result")]
        public String result { get; set; }
        [JsonProperty("split")]
        public String split { get; set; }
        [JsonProperty("countDownSeconds")]
        public String countDownSeconds { get; set; }
        [JsonProperty("isEvening")]
        public String isEvening { get; set; }

        [JsonProperty("numberGame")]
        public String numberGame { get; set; }
        [JsonProperty("win4Game")]
        public String win4Game { get; set; }
        [JsonProperty("bolet")]
        public String bolet { get; set; }
        [JsonProperty("mariaj")]
        public String mariaj { get; set; }
        [JsonProperty("lotto3")]
        public String lotto3 { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
