using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
	public class betResCheckPin
	{
		[JsonProperty("responseCode")]
		public String responseCode {get;set;}
		[JsonProperty("responseMessage")]
		public String responseMessage {get;set;}	
		[JsonProperty("token")]
		public String token {get;set;}	
        public betResCheckPin()
        {

        }
        public betResCheckPin(string _responseCode, string _responseMessage,string _token)
        {
            this.responseCode = _responseCode;
            this.responseMessage = _responseMessage;
            this.token = _token;
        }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
