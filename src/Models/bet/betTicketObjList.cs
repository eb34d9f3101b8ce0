using System;
using Newtonsoft.Json;
namespace ApiProcess.Models.bet
{
    public class betTicketObj
    {
        [JsonProperty("seq")]
        public String seq { get; set; }
        [JsonProperty("id")]
        public String id { get; set; }
        [JsonProperty("money")]
        public String money { get; set; }
        [JsonProperty("code")]
        public String code { get; set; }
        [JsonProperty("createDate")]
        public String createDate { get; set; }
        [JsonProperty("termId")]
        public String termId { get; set; }

        [JsonProperty("status")]
        public String status { get; set; }
        [JsonProperty("paymentCode")]
        public String paymentCode { get; set; }
        [JsonProperty("paymentMessage")]
        public String paymentMessage { get; set; }
        [JsonProperty("split")]
        public String split { get; set; }
        [JsonProperty("billCode")]
        public String billCode { get; set; }

        [JsonProperty("channel")]
        public String channel { get; set; }
        [JsonProperty("channelPayment")]
        public String channelPayment { get; set; }
        [JsonProperty("termStartDate")]
        public String termStartDate { get; set; }
        [JsonProperty("termEndDate")]
        public String termEndDate { get; set; }
        [JsonProperty("termRandomDate")]
        public String termRandomDate { get; set; }
        [JsonProperty("termResult")]
        public String termResult { get; set; }
        [JsonProperty("isEvening")]
        public String isEvening { get; set; }
        [JsonProperty("moneyWin")]
        public String moneyWin { get; set; }
        [JsonProperty("gameId")]
        public String gameId { get; set; }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class betTicketObjList : ResCommnon
    {
        [JsonProperty("rowsOnPage")]
        public String rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public String seqPage { get; set; }
        [JsonProperty("totalPage")]
        public String totalPage { get; set; }
        [JsonProperty("listTicket")]
        public betTicketObj[] listTicket { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class betTicketWinObj
    {
        [JsonProperty("seq")]
        public String seq { get; set; }
        [JsonProperty("msisdn")]
        public String msisdn { get; set; }
        [JsonProperty("tiket")]
        public String tiket { get; set; }
        [JsonProperty("ticketDate")]
        public String ticketDate { get; set; }
        
        [JsonProperty("ticketMoney")]
        public String ticketMoney { get; set; }
        [JsonProperty("winnerCode")]
        public String winnerCode { get; set; }
        [JsonProperty("winnerDetail")]
        public String winnerDetail { get; set; }
        [JsonProperty("randomId")]
        public String randomId { get; set; }
        [JsonProperty("termDateStart")]
        public String termDateStart { get; set; }
        [JsonProperty("termDateEnd")]
        public String termDateEnd { get; set; }
        [JsonProperty("termDateRandom")]
        public String termDateRandom { get; set; }
        

        [JsonProperty("eCreateDate")]
        public String eCreateDate { get; set; }
        [JsonProperty("eExpireDate")]
        public String eExpireDate { get; set; }
        [JsonProperty("evoucher")]
        public String evoucher { get; set; }
        [JsonProperty("emoney")]
        public String emoney { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class betTicketWinObjList : ResCommnon
    {
        [JsonProperty("rowsOnPage")]
        public String rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public String seqPage { get; set; }
        [JsonProperty("totalPage")]
        public String totalPage { get; set; }
        [JsonProperty("totalRow")]
        public String totalRow { get; set; }
        [JsonProperty("list")]
        public betTicketWinObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
