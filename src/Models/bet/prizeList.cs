using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class prizeObj
	{
		[JsonProperty("id")]
		public String id {get;set;}
		[JsonProperty("name")]
		public String name {get;set;}	
		[JsonProperty("code")]
		public String code {get;set;}	
		[JsonProperty("money")]
		public String money {get;set;}	
 
		public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
	public class prizeList:ResCommnon
	{
		[JsonProperty("list")]
		public prizeObj[] list {get;set;}	
 
		public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
