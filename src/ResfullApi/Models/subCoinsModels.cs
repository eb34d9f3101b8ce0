/*
 * JSON shapes for coin data. subCoins is one coin-exchange option and coinsHis is one purchase
 * record. subCoinsList and coinsHisList carry arrays of them and add status and message from
 * responseObjUtil.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    public class subCoins
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("codeCoins")]
        public string codeCoins { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class subCoinsList : responseObjUtil
    {
        /// <summary>
        /// Serialized under the key listChangeCoin.
        /// </summary>
        [JsonProperty("listChangeCoin")]
        public subCoins[] listChangeCoin { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class coinsHis
    {
        [JsonProperty("users")]
        public string users { get; set; }
        [JsonProperty("buyDate")]
        public string buyDate { get; set; }
        /// <summary>
        /// money and coins are strings, so amounts are not parsed or summed here; an amount of 1500
        /// arrives as "1500".
        /// </summary>
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("coins")]
        public string coins { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class coinsHisList : responseObjUtil
    {
        /// <summary>
        /// Serialized under the key listHisCoin; a null array is written as null.
        /// </summary>
        [JsonProperty("listHisCoin")]
        public coinsHis[] listHisCoin { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
