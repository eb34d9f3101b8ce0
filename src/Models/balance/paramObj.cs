/*
 * Describes a parameter record and a page of such records for Newtonsoft.Json. Each record has a
 * code, its values, a status, a group and six numbered display fields. All members are strings
 * exactly as received. ToString on either type turns the object back into JSON and writes unset
 * members as null.
 */
using CommonObj.model;
using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{

    public class paramObj
    {

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("values")]
        public string values { get; set; }

        [JsonProperty("note")]
        public string note { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("codeGroup")]
        public string codeGroup { get; set; }

        /// <summary>
        /// display0 to display5 are separate string properties, so any code that loops over the
        /// display slots has to name each property one by one.
        /// </summary>
        [JsonProperty("display0")]
        public string display0 { get; set; }

        [JsonProperty("display1")]
        public string display1 { get; set; }

        [JsonProperty("display2")]
        public string display2 { get; set; }

        [JsonProperty("display3")]
        public string display3 { get; set; }

        [JsonProperty("display4")]
        public string display4 { get; set; }

        [JsonProperty("display5")]
        public string display5 { get; set; }

        [JsonProperty("gameId")]
        public string gameId { get; set; }

        [JsonProperty("channel")]
        public string channel { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class paramObjList : Response
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }

        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        [JsonProperty("totalPage")]
        public string totalPage { get; set; }

        /// <summary>
        /// Filled from the paramObjList key. A payload with an empty JSON array gives a zero-length
        /// array, while a missing key leaves list null.
        /// </summary>
        [JsonProperty("paramObjList")]
        public paramObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
