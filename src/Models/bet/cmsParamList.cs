using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class cmsParam
	{
		 [JsonProperty("id")]
       public 	String id {get;set;}
		[JsonProperty("code")]
       public String code {get;set;}	
		[JsonProperty("values")]
       public String values {get;set;}	
		[JsonProperty("note")]
       public String note {get;set;}	
		[JsonProperty("status")]
       public String status {get;set;}	
		[JsonProperty("codeGroup")]
       public String codeGroup {get;set;}	
		[JsonProperty("display0")]
       public String display0 {get;set;}	
		[JsonProperty("display1")]
       public String display1 {get;set;}	
		[JsonProperty("display2")]
       public String display2 {get;set;}	
		[JsonProperty("display3")]
       public String display3 {get;set;}	
		[JsonProperty("display4")]
       public String display4 {get;set;}	
		[JsonProperty("display5")]
       public String display5 {get;set;}	
		[JsonProperty("gameId")]
       public String gameId {get;set;}	
		[JsonProperty("channel")]
       public String channel {get;set;}	
		
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
	public class cmsParamList:ResCommnon
	{
		[JsonProperty("listParam")]
		public cmsParam[] listParam {get;set;}	
		 
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
	}
}
