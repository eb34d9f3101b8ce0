/*
 * Carries an error code and message pair and writes it back as JSON under the errCode and
 * errMessage keys.
 */
using Newtonsoft.Json;

namespace ApiProcess.Models.balance
{

    public class ResCommnon
    {
        [JsonProperty("errCode")]
        public string errCode { get; set; }
        [JsonProperty("errMessage")]
        public string errMessage { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Newtonsoft.Json uses this parameterless constructor when reading JSON, then fills both
        /// properties from the payload.
        /// </summary>
        public ResCommnon()
        {

        }

        /// <summary>
        /// Builds a response in code; the first argument becomes errCode and the second becomes
        /// errMessage.
        /// </summary>
        public ResCommnon(string _responseCode, string _responseMessage)
        {
            errCode = _responseCode;
            errMessage = _responseMessage;
        }
    }
}
