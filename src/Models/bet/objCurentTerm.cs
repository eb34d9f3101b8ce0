using Newtonsoft.Json;

namespace ApiProcess.Models.bet
{
    public class objCurentTerm : ResCommnon
    {
        [JsonProperty("curentTerm")]
        public objTerm curentTerm { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class objTerm
    {
        [JsonProperty("termId")]
        public string termId { get; set; }
        [JsonProperty("dateStart")]
        public string dateStart { get; set; }
        [JsonProperty("dateEnd")]
        public string dateEnd { get; set; }
        [JsonProperty("dateRandom")]
        public string dateRandom { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }

    }


}
