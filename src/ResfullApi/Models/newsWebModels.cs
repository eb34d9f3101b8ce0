/*
 * JSON shapes for web news and lottery results. They cover request bodies for creating and
 * updating a news item, the stored item and its list response, and a date-range request with its
 * list of daily lottery numbers. The list responses inherit status and message from
 * responseObjUtil. Every ToString serializes with the JsonProperty names.
 */
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    public class newsWebObjRequest
    {
        [JsonProperty("title")]
        public string title { get; set; }
        /// <summary>
        /// The C# property is serviceid but the JSON key is serviceId, so deserialization fills it
        /// from serviceId; the same mapping holds in the update request and in newsWebObj.
        /// </summary>
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }
        [JsonProperty("content")]
        public string content { get; set; }
        [JsonProperty("description")]
        public string description { get; set; }
        [JsonProperty("urlPicture")]
        public string urlPicture { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class newsWebObjUpdateRequest
    {
        /// <summary>
        /// Unlike the create request, the update request also carries the id of the item to change
        /// and a type field.
        /// </summary>
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }
        [JsonProperty("content")]
        public string content { get; set; }
        [JsonProperty("description")]
        public string description { get; set; }
        [JsonProperty("urlPicture")]
        public string urlPicture { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class newsWebObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("content")]
        public string content { get; set; }
        [JsonProperty("description")]
        public string description { get; set; }
        [JsonProperty("urlPicture")]
        public string urlPicture { get; set; }
        /// <summary>
        /// sysdate is a string, so its date format is set by whoever fills it.
        /// </summary>
        [JsonProperty("sysdate")]
        public string sysdate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class newsWebObjGetResponse : responseObjUtil
    {
        /// <summary>
        /// The subclass ToString also writes the inherited status and message, because
        /// SerializeObject includes base-class properties.
        /// </summary>
        [JsonProperty("listNewsWeb")]
        public newsWebObj[] listNewsWeb { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class newsWebLotteryRequest
    {
        /// <summary>
        /// Both dates are raw strings, and their format is not checked in this class.
        /// </summary>
        [JsonProperty("fromDate")]
        public string fromDate { get; set; }
        [JsonProperty("toDate")]
        public string toDate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class newsWebLotteryObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("sysdate")]
        public string sysdate { get; set; }
        /// <summary>
        /// The morning and evening numbers and the win4 values are kept as text, so leading zeros
        /// survive serialization.
        /// </summary>
        [JsonProperty("numberMorning")]
        public string numberMorning { get; set; }
        [JsonProperty("numberEvening")]
        public string numberEvening { get; set; }
        [JsonProperty("win4Morning")]
        public string win4Morning { get; set; }
        [JsonProperty("win4Evening")]
        public string win4Evening { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class newsWebLotteryResponse : responseObjUtil
    {
        [JsonProperty("listLottery")]
        public newsWebLotteryObj[] listLottery { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
