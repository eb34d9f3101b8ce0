using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
	public class betMoneyObj
	{
		[JsonProperty("id")]
		public String id {get;set;}
		[JsonProperty("code")]
		public String code {get;set;}	
		[JsonProperty("money")]
		public String money {get;set;}	
 
		public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
	public class betMoneyObjList:ResCommnon
	{
		[JsonProperty("gameId")]
		public String gameId {get;set;}
		[JsonProperty("listMoney")]
		public betMoneyObj[] listMoney {get;set;}	
		
		public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
