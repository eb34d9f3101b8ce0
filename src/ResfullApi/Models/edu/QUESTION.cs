using System;
using Newtonsoft.Json;

namespace ResfullApi.Models.edu
{
    [Serializable]
    public class QUESTION
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("NAME")]
        public string NAME { get; set; }

        [JsonProperty("DESCRIPTION")]
        public string DESCRIPTION { get; set; }

        [JsonProperty("ICON_PATH")]
        public string ICON_PATH { get; set; }

        [JsonProperty("CONTENT")]
        public string CONTENT { get; set; }

        [JsonProperty("CONTENT_TYPE")]
        public string CONTENT_TYPE { get; set; }

        [JsonProperty("QUESTION_TYPE")]
        public string QUESTION_TYPE { get; set; }

        [JsonProperty("ANSWER_TRUE")]
        public string ANSWER_TRUE { get; set; }

        [JsonProperty("ANSWER1")]
        public string ANSWER1 { get; set; }

        [JsonProperty("ANSWER2")]
        public string ANSWER2 { get; set; }

        [JsonProperty("ANSWER3")]
        public string ANSWER3 { get; set; }

        [JsonProperty("ANSWER4")]
        public string ANSWER4 { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class QUESTION_LIST
    {
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("LIST_QUESTION")]
        public QUESTION[] LIST_QUESTION { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class ANSWER
    {
        [JsonProperty("QUESTION_ID")]
        public string QUESTION_ID { get; set; }

        [JsonProperty("ANSWER")]
        public string ANSWERS { get; set; }

        [JsonProperty("RESULT")]
        public string RESULT { get; set; }

        [JsonProperty("TIME")]
        public string TIME { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }


    }

}
