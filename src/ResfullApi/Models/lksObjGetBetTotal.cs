/*
 * One per-date entry holding the date and the betWin and betLost values as strings. It is the
 * element type of lksObjGetBetTotalResponse.listTotalBet.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjGetBetTotal
    {
        [JsonProperty("date")]
        public string date { get; set; }

        [JsonProperty("betWin")]
        public string betWin { get; set; }

        [JsonProperty("betLost")]
        public string betLost { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
