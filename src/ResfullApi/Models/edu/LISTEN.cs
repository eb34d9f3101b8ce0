using System;
using Newtonsoft.Json;

namespace ResfullApi.Models.edu
{
    [Serializable]
    public class LISTEN
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("NAME")]
        public string NAME { get; set; }

        [JsonProperty("DESCRIPTION")]
        public string DESCRIPTION { get; set; }

        [JsonProperty("INTRODUCTION_GLOBAL")]
        public string INTRODUCTION_GLOBAL { get; set; }

        [JsonProperty("INTRODUCTION_LOCAL")]
        public string INTRODUCTION_LOCAL { get; set; }

        [JsonProperty("PICTURE")]
        public string PICTURE { get; set; }

        [JsonProperty("CONTENT")]
        public string CONTENT { get; set; }

        [JsonProperty("CONTENT_TYPE")]
        public string CONTENT_TYPE { get; set; }

        [JsonProperty("LESSON_ID")]
        public string LESSON_ID { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class LISTEN_LIST
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("LIST_LISTEN")]
        public LISTEN[] LIST_LISTEN { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
