using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class cmsSearchMsisdn
	{
		[JsonProperty("subId")]
       public String subId {get;set;}
		[JsonProperty("msg")]
       public String msg {get;set;}	
		[JsonProperty("msisdn")]
       public String msisdn {get;set;}	
		[JsonProperty("lastLogin")]
       public String lastLogin {get;set;}	
		[JsonProperty("createDate")]
       public String createDate {get;set;}	
		[JsonProperty("note")]
       public String note {get;set;}	
		[JsonProperty("status")]
       public String status {get;set;}	
		[JsonProperty("lockDate")]
       public String lockDate {get;set;}	
		
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
	public class cmsSearchMsisdnList:ResCommnon
	{
		[JsonProperty("listSeachMsisdn")]
		public cmsSearchMsisdn[] listSeachMsisdn {get;set;}	
		 
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
