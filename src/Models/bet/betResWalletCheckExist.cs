using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class betResWalletCheckExist : ResCommnon
    {
        [JsonProperty("createdDate")]
        public String createdDate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }


    public class betResWalletCus
    {
        [JsonProperty("Idsn")]
        public String Idsn { get; set; }
        [JsonProperty("Name")]
        public String Name { get; set; }
        [JsonProperty("IdNo")]
        public String IdNo { get; set; }
        [JsonProperty("IdType")]
        public String IdType { get; set; }
        [JsonProperty("Address")]
        public String Address { get; set; }
        [JsonProperty("Gender")]
        public String Gender { get; set; }
        [JsonProperty("DoB")]
        public String DoB { get; set; }
        [JsonProperty("Balance")]
        public String Balance { get; set; }
        [JsonProperty("ActiveDate")]
        public String ActiveDate { get; set; }
        [JsonProperty("RefId")]
        public String RefId { get; set; }
        [JsonProperty("CustomerCode")]
        public String CustomerCode { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class betResWalletCusExten:ResCommnon
    {
        [JsonProperty("custormer")]
        public betResWalletCus custormer { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class betResWalletCusV2
    {
        [JsonProperty("actStatus")]
        public String actStatus { get; set; }
        [JsonProperty("address")]
        public String address { get; set; }
        [JsonProperty("birthDate")]
        public String birthDate { get; set; }
        [JsonProperty("district")]
        public String district { get; set; }
        [JsonProperty("gender")]
        public String gender { get; set; }
        [JsonProperty("idNo")]
        public String idNo { get; set; }
        [JsonProperty("idType")]
        public String idType { get; set; }
        [JsonProperty("imageName1")]
        public String imageName1 { get; set; }
        [JsonProperty("imageName2")]
        public String imageName2 { get; set; }
        [JsonProperty("imageName3")]
        public String imageName3 { get; set; }
        [JsonProperty("imagePath")]
        public String imagePath { get; set; }
        [JsonProperty("isdn")]
        public String isdn { get; set; }
        [JsonProperty("language")]
        public String language { get; set; }
        [JsonProperty("precinct")]
        public String precinct { get; set; }
        [JsonProperty("province")]
        public String province { get; set; }
        [JsonProperty("subId")]
        public String subId { get; set; }
        [JsonProperty("subName")]
        public String subName { get; set; }
        [JsonProperty("isConfirm")]
        public String isConfirm { get; set; }      

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class betResWalletCusExtenV2:ResCommnon
    {
        [JsonProperty("custormer")]
        public betResWalletCusV2 custormer { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
