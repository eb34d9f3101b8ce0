using Newtonsoft.Json;

namespace ResfullApi.Models.edu
{
    public class CATEGORY
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("CODE")]
        public string CODE { get; set; }

        [JsonProperty("NAME")]
        public string NAME { get; set; }

        [JsonProperty("DESCRIPTION")]
        public string DESCRIPTION { get; set; }

        [JsonProperty("INTRODUCTION")]
        public string INTRODUCTION { get; set; }

        [JsonProperty("ICON_PATH")]
        public string ICON_PATH { get; set; }

        [JsonProperty("LOGO_PAHT")]
        public string LOGO_PAHT { get; set; }

        [JsonProperty("SERVICE_ID")]
        public string SERVICE_ID { get; set; }

        [JsonProperty("LIST_COURSE")]
        public COURSE[] LIST_COURSE { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class LESSONOFCATEGORY
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("LIST_CATEGORY")]
        public CATEGORY[] LIST_CATEGORY { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
