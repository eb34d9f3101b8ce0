/*
 * JSON shapes for happy-call codes. A happyCall holds one code record as strings, and
 * happyCallList wraps an array of them along with the status and message inherited from
 * responseObjUtil.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    public class happyCall
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("code")]
        public string code { get; set; }
        [JsonProperty("sysdate")]
        public string sysdate { get; set; }
        /// <summary>
        /// isSub and isWin are strings, so their flag values are whatever the source wrote.
        /// </summary>
        [JsonProperty("isSub")]
        public string isSub { get; set; }
        [JsonProperty("isWin")]
        public string isWin { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class happyCallList : responseObjUtil
    {
        /// <summary>
        /// The array serializes under the key listHappCall, spelled exactly so; a null array is
        /// written as null.
        /// </summary>
        [JsonProperty("listHappCall")]
        public happyCall[] listHappCall { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
