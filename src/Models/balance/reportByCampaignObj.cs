/*
 * Holds campaign report rows and their wrapper lists, all read and written by Newtonsoft.Json. The
 * first pair gives one row per campaign with totals for views, activations, successes and
 * failures. The second pair splits views and activations into two columns each. Both wrappers
 * derive from Response and read their rows from a key named list. Counts are strings, so "12" and
 * "30" must be parsed to 12 and 30 before they can be added to 42.
 */
using CommonObj.model;
using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{

    #region common

    public class reportByCampaign
    {

        /// <summary>
        /// seq is text like the other fields, so sorting rows on it compares characters: "10"
        /// orders before "9" unless it is parsed to a number first.
        /// </summary>
        [JsonProperty("seq")]
        public string seq { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("priority")]
        public string priority { get; set; }

        [JsonProperty("ruleAdd")]
        public string ruleAdd { get; set; }

        [JsonProperty("addType")]
        public string addType { get; set; }

        [JsonProperty("createDate")]
        public string createDate { get; set; }

        [JsonProperty("fromDate")]
        public string fromDate { get; set; }

        [JsonProperty("toDate")]
        public string toDate { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("serviceCode")]
        public string serviceCode { get; set; }

        [JsonProperty("serviceName")]
        public string serviceName { get; set; }

        [JsonProperty("totalView")]
        public string totalView { get; set; }

        [JsonProperty("activation")]
        public string activation { get; set; }

        [JsonProperty("success")]
        public string success { get; set; }

        [JsonProperty("fail")]
        public string fail { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class reportByCampaignList : Response
    {
        [JsonProperty("list")]
        public reportByCampaign[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    #endregion

    #region common

    public class reportTotalByCampaign
    {

        [JsonProperty("seq")]
        public string seq { get; set; }

        [JsonProperty("campaignId")]
        public string campaignId { get; set; }

        [JsonProperty("campaignName")]
        public string campaignName { get; set; }

        [JsonProperty("priority")]
        public string priority { get; set; }

        [JsonProperty("campaignType")]
        public string campaignType { get; set; }

        [JsonProperty("serviceType")]
        public string serviceType { get; set; }

        [JsonProperty("serviceName")]
        public string serviceName { get; set; }

        /// <summary>
        /// totalView1 and totalView2 are two separate values in the same row. Nothing here combines
        /// them, so any overall view count is left to the caller.
        /// </summary>
        [JsonProperty("totalView1")]
        public string totalView1 { get; set; }

        [JsonProperty("totalView2")]
        public string totalView2 { get; set; }

        [JsonProperty("activation1")]
        public string activation1 { get; set; }

        [JsonProperty("activation2")]
        public string activation2 { get; set; }

        [JsonProperty("success")]
        public string success { get; set; }

        [JsonProperty("fail")]
        public string fail { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class reportTotalByCampaignList : Response
    {
        /// <summary>
        /// Unlike the array in reportByCampaignList, this is a List, so callers can add rows after
        /// deserializing. A payload without the list key leaves it null.
        /// </summary>
        [JsonProperty("list")]
        public System.Collections.Generic.List<reportTotalByCampaign> list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    #endregion
}
