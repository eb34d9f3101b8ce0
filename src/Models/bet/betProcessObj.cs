using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
	public class betProcessObj
	{
		[JsonProperty("seq")]
		public String seq {get;set;}
		[JsonProperty("ip")]
		public String ip {get;set;}	
		[JsonProperty("port")]
		public String port {get;set;}
		[JsonProperty("timeout")]
		public String timeout {get;set;}
		
		public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
	public class betProcessObjList
	{
		[JsonProperty("listBetProcess")]
		public betProcessObj[] listBetProcess {get;set;}	
 
		public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }		
	}
}
