/*
 * Plain data classes for JSON requests and responses, written with Newtonsoft.Json. Each declared
 * property carries [JsonProperty], which keeps the C# name as the JSON key unless a name is given,
 * as with serviceid written as "serviceId". Most classes override ToString to return their own
 * JSON. The list wrappers subList, playTopList and playWinList pair a status and a message with an
 * array of item objects. Every property declared here apart from those arrays is a string,
 * including dates, amounts and scores, so formatting happens before values are assigned.
 */
using Newtonsoft.Json;
using System;

namespace ResfullApi.Models
{
    /// <summary>
    /// [Serializable] marks the type for .NET runtime serialization; the JSON shape comes from the
    /// JsonProperty attributes.
    /// </summary>
    [Serializable]
    public class subObj
    {
        [JsonProperty]
        public string msisdn { get; set; }
        [JsonProperty]
        public string registerDate { get; set; }
        [JsonProperty]
        public string cancelDate { get; set; }
        [JsonProperty]
        public string chargeDate { get; set; }
        [JsonProperty]
        public string serviceCode { get; set; }
        [JsonProperty]
        public string serviceName { get; set; }
        [JsonProperty]
        public string serviceId { get; set; }
        [JsonProperty]
        public string subserviceId{ get; set; }
        [JsonProperty]
        public string isactive { get; set; }
        [JsonProperty]
        public string registerChannel { get; set; }
        [JsonProperty]
        public string cancelChannel { get; set; }
        /// <summary>
        /// Uses default serializer settings, so properties that are null are written as null rather
        /// than left out.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class subList
    {
        [JsonProperty]
        public string status { get; set; }
        [JsonProperty]
        public string message { get; set; }
        /// <summary>
        /// A null array serializes as "list":null, not as an empty array.
        /// </summary>
        [JsonProperty]
        public subObj[] list { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    //playgame
    [Serializable]
    public class subObjCheckStatus
    {
        [JsonProperty]
        public string msisdn { get; set; }
        /// <summary>
        /// The attribute sets the output key to "serviceId"; when reading, Newtonsoft falls back to
        /// a case-insensitive match, so "serviceid" in incoming JSON also fills this property.
        /// </summary>
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    /// <summary>
    /// Extends responseObjUtil, so its JSON holds any serializable members of that base class
    /// alongside word, description, playId and playKey.
    /// </summary>
    [Serializable]
    public class subCheckPlayGame: responseObjUtil
    {
        [JsonProperty]
        public string word { get; set; }
        [JsonProperty]
        public string description { get; set; }
        [JsonProperty]
        public string playId { get; set; }
        [JsonProperty]
        public string playKey { get; set; }
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    //sub
    public class subObjRegist
    {
        [JsonProperty]
        public string msisdn { get; set; }
        [JsonProperty]
        public string type{ get; set; }
        [JsonProperty]
        public string channel { get; set; }
        [JsonProperty]
        public string package{ get; set; }

        /// <summary>
        /// Same renaming as on subObjCheckStatus: the key is written as "serviceId", and input
        /// matching ignores case.
        /// </summary>
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }
       
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    /// <summary>
    /// playTop does not override ToString, so calling it directly returns the type name; it is
    /// serialized as an element of playTopList.listTop.
    /// </summary>
    public class playTop
    {
        [JsonProperty]
        public string msisdn { get; set; }
        [JsonProperty]
        public string totalScore { get; set; }
        [JsonProperty]
        public string totalTime { get; set; }
    }
    public class playTopList
    {
        [JsonProperty]
        public string status { get; set; }
        [JsonProperty]
        public string message { get; set; }
        [JsonProperty]
        public playTop[] listTop { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Like playTop it has no ToString override and is serialized as an element of
    /// playWinList.list; its transaction amount and fee are strings, with no numeric format applied
    /// here.
    /// </summary>
    public class playWin
    {
        [JsonProperty]
        public string msisdn { get; set; }
        [JsonProperty]
        public string date { get; set; }
        [JsonProperty]
        public string  status { get; set; }
        [JsonProperty]
        public string  errCode { get; set; }
        [JsonProperty]
        public string errMsg { get; set; }
        [JsonProperty]
        public string money { get; set; }
        [JsonProperty]
        public string transCode { get; set; }
        [JsonProperty]
        public string transDate { get; set; }
        [JsonProperty]
        public string transAmount { get; set; }
        [JsonProperty]
        public string transFee{ get; set; }
        [JsonProperty]
        public string serviceId { get; set; }
    }
    public class playWinList
    {
        [JsonProperty]
        public string status { get; set; }
        [JsonProperty]
        public string message { get; set; }
        [JsonProperty]
        public playWin[] list { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    //sendMt
    [Serializable]
    public class subObjSendMt
    {
        [JsonProperty]
        public string msisdn { get; set; }
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }
        [JsonProperty]
        public string message { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    //topup
    [Serializable]
    public class subObjTopup
    {
        [JsonProperty]
        public string msisdn { get; set; }
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }
        [JsonProperty]
        public string money { get; set; }
        [JsonProperty]
        public string message { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    //subServiceCode
    [Serializable]
    public class subServiceCodeObj
    {
        [JsonProperty]
        public string subServiceCode { get; set; }
        [JsonProperty]
        public string subServiceName { get; set; }
        /// <summary>
        /// The JSON key is dateRigister, spelled exactly like the property, so clients must use
        /// that spelling.
        /// </summary>
        [JsonProperty]
        public string dateRigister { get; set; }
        [JsonProperty]
        public string channelRegister { get; set; }
    }
}
