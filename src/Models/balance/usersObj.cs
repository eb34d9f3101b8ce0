/*
 * Models a user account record and a paged list of them for Newtonsoft.Json. Each record holds a
 * role, a country code, a lock state and a failure count. Fields stay strings as received. The
 * wrapper derives from Response and reads its rows from the usersObjList key.
 */
using CommonObj.model;
using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{

    public class usersObj
    {

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("userName")]
        public string userName { get; set; }

        [JsonProperty("pasword")]
        public string pasword { get; set; }

        [JsonProperty("role")]
        public string role { get; set; }

        [JsonProperty("contryCode")]
        public string contryCode { get; set; }

        [JsonProperty("isLock")]
        public string isLock { get; set; }

        /// <summary>
        /// totalFalse and timeLock are plain text. Nothing here counts failures or sets a lock, so
        /// any lock rule lives with the caller.
        /// </summary>
        [JsonProperty("totalFalse")]
        public string totalFalse { get; set; }

        [JsonProperty("timeLock")]
        public string timeLock { get; set; }

        [JsonProperty("note")]
        public string note { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class usersObjList : Response
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }

        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        [JsonProperty("totalPage")]
        public string totalPage { get; set; }

        /// <summary>
        /// The key is usersObjList rather than list. A missing key leaves the array null, while an
        /// empty JSON array gives zero entries.
        /// </summary>
        [JsonProperty("usersObjList")]
        public usersObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }


}
