/*
 * One date row of a total report, with totals for bets, won and not-won bets, and coin and money
 * figures for wins, buys and changes. Each value is a string under its JSON key. It is the element
 * type of lksReportTotalList.listOfDate.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksReportTotalObj
    {
        [JsonProperty("date")]
        public string date { get; set; }

        [JsonProperty("totalBet")]
        public string totalBet { get; set; }

        [JsonProperty("totalBetWin")]
        public string totalBetWin { get; set; }

        /// <summary>
        /// totalBetNotWin is stored on its own; since all three values are plain strings, nothing
        /// here ties it to totalBet minus totalBetWin.
        /// </summary>
        [JsonProperty("totalBetNotWin")]
        public string totalBetNotWin { get; set; }

        [JsonProperty("totalCoins")]
        public string totalCoins { get; set; }

        [JsonProperty("totalCoinsWin")]
        public string totalCoinsWin { get; set; }

        [JsonProperty("totalMoneyBuy")]
        public string totalMoneyBuy { get; set; }

        [JsonProperty("totalCoinsBuy")]
        public string totalCoinsBuy { get; set; }

        [JsonProperty("totalMoneyChange")]
        public string totalMoneyChange { get; set; }

        [JsonProperty("totalCoinsChange")]
        public string totalCoinsChange { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
