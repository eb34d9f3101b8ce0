using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class cmsTicketInfo
	{
		[JsonProperty("seq")]
        public String seq {get;set;}
		[JsonProperty("id")]
        public String id {get;set;}	
		[JsonProperty("billCode")]
        public String billCode {get;set;}	
		[JsonProperty("subId")]
        public String subId {get;set;}	
		[JsonProperty("users")]
        public String users {get;set;}	
		[JsonProperty("date")]
        public String date {get;set;}	
		[JsonProperty("money")]
        public String money {get;set;}	
		[JsonProperty("gameId")]
        public String gameId {get;set;}	
		[JsonProperty("ticket")]
        public String ticket {get;set;}	
		[JsonProperty("note")]
        public String note {get;set;}	
		[JsonProperty("randomId")]
        public String randomId {get;set;}	
		
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
	public class cmsTicketInfoList:ResCommnon
	{
		[JsonProperty("rowsOnPage")]
		public String rowsOnPage {get;set;}
		[JsonProperty("seqPage")]
		public String seqPage {get;set;}
		[JsonProperty("totalPage")]
		public String totalPage {get;set;}
		[JsonProperty("totalRow")]
		public String totalRow {get;set;}
		
		[JsonProperty("listTicketInfo")]
		public cmsTicketInfo[] listTicketInfo {get;set;}	
		 
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
