using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class cmsRevenue
	{
		[JsonProperty("date")]
       public String date {get;set;}
		[JsonProperty("gameId")]
       public String gameId {get;set;}	
		[JsonProperty("totalUser")]
       public String totalUser {get;set;}	
		[JsonProperty("totalTicket")]
       public String totalTicket {get;set;}	
		[JsonProperty("totalMoney")]
       public String totalMoney {get;set;}	
		[JsonProperty("totalTicketWin")]
       public String totalTicketWin {get;set;}	
		[JsonProperty("totalMoneyWin")]
       public String totalMoneyWin {get;set;}	
		[JsonProperty("rate")]
       public String rate {get;set;}	
		
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
	public class cmsRevenueList:ResCommnon
	{
		[JsonProperty("rowsOnPage")]
		public String rowsOnPage {get;set;}
		[JsonProperty("seqPage")]
		public String seqPage {get;set;}
		[JsonProperty("totalPage")]
		public String totalPage {get;set;}
		[JsonProperty("totalRow")]
		public String totalRow {get;set;}
		
		[JsonProperty("listRevenue")]
		public cmsRevenue[] listRevenue {get;set;}	
		 
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
