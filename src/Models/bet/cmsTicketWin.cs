using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class cmsTicketWin
	{
		[JsonProperty("seq")]
        public String seq {get;set;}
		[JsonProperty("id")]
        public String id {get;set;}	
		[JsonProperty("date")]
        public String date {get;set;}	
		[JsonProperty("msisdn")]
        public String msisdn {get;set;}	
		[JsonProperty("gameId")]
        public String gameId {get;set;}	
		[JsonProperty("randomId")]
        public String randomId {get;set;}	
		[JsonProperty("betId")]
        public String betId {get;set;}	
		[JsonProperty("isPayOnline")]
        public String isPayOnline {get;set;}	
		[JsonProperty("isPay")]
        public String isPay {get;set;}	
		[JsonProperty("winnerCode")]
        public String winnerCode {get;set;}	
		[JsonProperty("winnerName")]
        public String winnerName {get;set;}	
		
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
