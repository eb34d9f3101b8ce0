/*
 * Defines two record types and their paged wrappers for Newtonsoft.Json. One record type holds
 * add-type entries that carry a serviceId; the other holds services with their texts and messages.
 * Each wrapper derives from Response, carries three paging values, and reads its rows from a key
 * named after the wrapper's element list. All members are strings, including flags, dates and
 * priorities, so the caller must parse them before comparing. ToString on any of the four types
 * emits the object as JSON.
 */
using CommonObj.model;
using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{

    #region service add
    public class serviceAddObj
    {

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("addType")]
        public string addType { get; set; }

        [JsonProperty("numberDisplay")]
        public string numberDisplay { get; set; }

        /// <summary>
        /// priority is text, so ordering entries by it compares characters unless it is parsed
        /// first: "2" sorts after "10".
        /// </summary>
        [JsonProperty("priority")]
        public string priority { get; set; }

        [JsonProperty("serviceId")]
        public string serviceId { get; set; }

        [JsonProperty("note")]
        public string note { get; set; }

        [JsonProperty("usersCreated")]
        public string usersCreated { get; set; }

        [JsonProperty("dateCreated")]
        public string dateCreated { get; set; }

        [JsonProperty("usersUpdate")]
        public string usersUpdate { get; set; }

        [JsonProperty("dateUpdate")]
        public string dateUpdate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class serviceAddObjList : Response
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }

        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        [JsonProperty("totalPage")]
        public string totalPage { get; set; }

        /// <summary>
        /// Read from the serviceAddObjList key. When that key is missing, list stays null, not
        /// empty.
        /// </summary>
        [JsonProperty("serviceAddObjList")]
        public serviceAddObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    #endregion

    #region service

    public class serviceObj
    {

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("shortCode")]
        public string shortCode { get; set; }

        [JsonProperty("command")]
        public string command { get; set; }

        /// <summary>
        /// contentEn, contentFr and contentLc are three parallel texts, and choosing which one to
        /// show is left to the caller.
        /// </summary>
        [JsonProperty("contentEn")]
        public string contentEn { get; set; }

        [JsonProperty("contentFr")]
        public string contentFr { get; set; }

        [JsonProperty("contentLc")]
        public string contentLc { get; set; }

        [JsonProperty("note")]
        public string note { get; set; }

        [JsonProperty("companyId")]
        public string companyId { get; set; }

        [JsonProperty("usersCreated")]
        public string usersCreated { get; set; }

        [JsonProperty("dateCreated")]
        public string dateCreated { get; set; }

        [JsonProperty("usersUpdate")]
        public string usersUpdate { get; set; }

        [JsonProperty("dateUpdate")]
        public string dateUpdate { get; set; }

        [JsonProperty("msgRegisterSuccess")]
        public string msgRegisterSuccess { get; set; }

        /// <summary>
        /// The JSON key is msgRegisterFlase exactly as spelled, so a payload must use that spelling
        /// for the value to be read.
        /// </summary>
        [JsonProperty("msgRegisterFlase")]
        public string msgRegisterFlase { get; set; }

        [JsonProperty("msgConfirm")]
        public string msgConfirm { get; set; }

        /// <summary>
        /// isActive and isMyService are strings rather than bools, so any test on them is a string
        /// comparison against whatever text the payload sends.
        /// </summary>
        [JsonProperty("isActive")]
        public string isActive { get; set; }

        [JsonProperty("isMyService")]
        public string isMyService { get; set; }
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class serviceObjList : Response
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }

        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        [JsonProperty("totalPage")]
        public string totalPage { get; set; }

        /// <summary>
        /// Read from the serviceObjList key. With no such key the array stays null, so loops over
        /// list need a null check.
        /// </summary>
        [JsonProperty("serviceObjList")]
        public serviceObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    #endregion
}
