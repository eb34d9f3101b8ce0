/*
 * Holds one bet record as a flat set of string properties, each mapped to an explicit JSON key
 * through Newtonsoft attributes. It is the element type of lksObjGetBetResponse.listBet. Besides
 * the bet fields, it carries the linked random draw's id, status and dates, plus a set of user
 * profile fields, so one object can describe a bet together with its draw and bettor. All values,
 * amounts and dates included, are strings, so no number or date format is enforced here.
 */
using System;
using Newtonsoft.Json;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjBet
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("userId")]
        public string userId { get; set; }

        [JsonProperty("listNumber")]
        public string listNumber { get; set; }

        [JsonProperty("listNumberSort")]
        public string listNumberSort { get; set; }

        [JsonProperty("randomResult")]
        public string randomResult { get; set; }

        [JsonProperty("dateBet")]
        public string dateBet { get; set; }

        [JsonProperty("typeBet")]
        public string typeBet { get; set; }

        [JsonProperty("moneyBet")]
        public string moneyBet { get; set; }

        [JsonProperty("moneyWin")]
        public string moneyWin { get; set; }

        [JsonProperty("randomId")]
        public string randomId { get; set; }

        [JsonProperty("randomStatus")]
        public string randomStatus { get; set; }

        [JsonProperty("randomStartDate")]
        public string randomStartDate { get; set; }

        [JsonProperty("randomEndDate")]
        public string randomEndDate { get; set; }

        [JsonProperty("randomSysDate")]
        public string randomSysDate { get; set; }

        [JsonProperty("users")]
        public string users { get; set; }

        /// <summary>
        /// The C# name is the lower-case serviceid, while the JSON key is serviceId. The attribute,
        /// not the property name, decides the wire name, so renaming the property leaves the JSON
        /// unchanged.
        /// </summary>
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }

        [JsonProperty("fullName")]
        public string fullName { get; set; }

        [JsonProperty("sex")]
        public string sex { get; set; }

        [JsonProperty("address")]
        public string address { get; set; }

        [JsonProperty("provinceId")]
        public string provinceId { get; set; }

        [JsonProperty("cardNumber")]
        public string cardNumber { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("company")]
        public string company { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("picture")]
        public string picture { get; set; }

        [JsonProperty("sexNeed")]
        public string sexNeed { get; set; }

        [JsonProperty("birthday")]
        public string birthday { get; set; }

        [JsonProperty("height")]
        public string height { get; set; }

        [JsonProperty("weight")]
        public string weight { get; set; }

        [JsonProperty("work")]
        public string work { get; set; }

        /// <summary>
        /// Serializes the whole object with default Newtonsoft settings, so unset properties appear
        /// as null in the output.
        /// </summary>
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
