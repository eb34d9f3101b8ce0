using System.Collections.Generic;
using Newtonsoft.Json;
using CommonObj.model;

namespace CommonObj.lotoModel
{
    public class buyTicketResponse : Response
    {
        [JsonProperty("termObj")]
        public CommonObj.model.termObj termObj { get; set; }
        [JsonProperty("requestId")]
        public string requestId { get; set; }
        [JsonProperty("transId")]
        public string transId { get; set; }
        [JsonProperty("isPromotion")]
        public string isPromotion { get; set; }
        [JsonProperty("totalMoney")]
        public string totalMoney { get; set; }
        [JsonProperty("totalMoneyPromotion")]
        public string totalMoneyPromotion { get; set; }
        [JsonProperty("totalMoneyPayment")]
        public string totalMoneyPayment { get; set; }
        [JsonProperty("promotionId")]
        public string promotionId { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class buyTicketObj
    {
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("token")]
        public string token { get; set; }
        [JsonProperty("channel")]
        public string channel { get; set; }
        [JsonProperty("language")]
        public string language { get; set; }
        [JsonProperty("gameId")]
        public string gameId { get; set; }
        [JsonProperty("requestId")]
        public string requestId { get; set; }
        [JsonProperty("promotionCode")]
        public string promotionCode { get; set; }
        [JsonProperty("ticket")]
        public ApiProcess.Models.bet.lotoTicket[] ticket { get; set; }
        [JsonProperty("buyTicketResponse")]
        public buyTicketResponse buyTicketResponse { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class confirmTiketResponse : Response
    {
        [JsonProperty("requestId")]
        public string requestId { get; set; }
        [JsonProperty("transId")]
        public string transId { get; set; }
        [JsonProperty("orderId")]
        public string orderId { get; set; }
        [JsonProperty("listTiketId")]
        public string listTiketId { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class searchTicketResponse : Response
    {
        [JsonProperty("requestId")]
        public string requestId { get; set; }
        [JsonProperty("transId")]
        public string transId { get; set; }
        [JsonProperty("termObj")]
        public CommonObj.model.termObj termObj { get; set; }
        [JsonProperty("rowOnPage")]
        public string rowOnPage { get; set; }
        [JsonProperty("totalRow")]
        public string totalRow { get; set; }
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class searchTicketResult : Response
    {
        [JsonProperty("listTicket")]
        public List<string> listTicket { get; set; }
        [JsonProperty("searchInfo")]
        public searchTicketResponse searchInfo { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class getListTicketResponse : Response
    {
        [JsonProperty("requestId")]
        public string requestId { get; set; }
        [JsonProperty("termObj")]
        public CommonObj.model.termObj termObj { get; set; }
        [JsonProperty("ticket")]
        public string[] ticket { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class termNotDraw
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("createDate")]
        public string createDate { get; set; }
        [JsonProperty("startDate")]
        public string startDate { get; set; }
        [JsonProperty("endDate")]
        public string endDate { get; set; }
        [JsonProperty("randomDate")]
        public string randomDate { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("g1")]
        public string g1 { get; set; }
        [JsonProperty("g2")]
        public string g2 { get; set; }
        [JsonProperty("g3")]
        public string g3 { get; set; }
        [JsonProperty("g4")]
        public string g4 { get; set; }
        [JsonProperty("g5")]
        public string g5 { get; set; }
        [JsonProperty("g6")]
        public string g6 { get; set; }
        [JsonProperty("g7")]
        public string g7 { get; set; }
        [JsonProperty("g1Draw")]
        public string g1Draw { get; set; }
        [JsonProperty("g2Draw")]
        public string g2Draw { get; set; }
        [JsonProperty("g3Draw")]
        public string g3Draw { get; set; }
        [JsonProperty("g4Draw")]
        public string g4Draw { get; set; }
        [JsonProperty("g5Draw")]
        public string g5Draw { get; set; }
        [JsonProperty("g6Draw")]
        public string g6Draw { get; set; }
        [JsonProperty("g7Draw")]
        public string g7Draw { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class detailTicketObj
    {
        [JsonProperty("stt")]
        public string stt { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("channel")]
        public string channel { get; set; }
        [JsonProperty("dateBuy")]
        public string dateBuy { get; set; }
        [JsonProperty("mt")]
        public string mt { get; set; }
        [JsonProperty("pack")]
        public string pack { get; set; }
        [JsonProperty("packId")]
        public string packId { get; set; }
        [JsonProperty("packMoney")]
        public string packMoney { get; set; }
        [JsonProperty("termId")]
        public string termId { get; set; }
        [JsonProperty("termDateStart")]
        public string termDateStart { get; set; }
        [JsonProperty("termDateEnd")]
        public string termDateEnd { get; set; }
        [JsonProperty("termDateRandom")]
        public string termDateRandom { get; set; }
        [JsonProperty("ticket")]
        public string ticket { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class detailPrizeObj
    {
        [JsonProperty("stt")]
        public string stt { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("channel")]
        public string channel { get; set; }
        [JsonProperty("dateBuy")]
        public string dateBuy { get; set; }
        [JsonProperty("mt")]
        public string mt { get; set; }
        [JsonProperty("pack")]
        public string pack { get; set; }
        [JsonProperty("packId")]
        public string packId { get; set; }
        [JsonProperty("termId")]
        public string termId { get; set; }
        [JsonProperty("termDateStart")]
        public string termDateStart { get; set; }
        [JsonProperty("termDateEnd")]
        public string termDateEnd { get; set; }
        [JsonProperty("termDateRandom")]
        public string termDateRandom { get; set; }
        [JsonProperty("ticket")]
        public string ticket { get; set; }
        [JsonProperty("prizeCode")]
        public string prizeCode { get; set; }
        [JsonProperty("prizeName")]
        public string prizeName { get; set; }
        [JsonProperty("prizeMoney")]
        public string prizeMoney { get; set; }
        [JsonProperty("reuslt")]
        public string reuslt { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("evoucher")]
        public string evoucher { get; set; }
        [JsonProperty("expireDate")]
        public string expireDate { get; set; }
        [JsonProperty("dateSendEvoucher")]
        public string dateSendEvoucher { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class detailEvoucherObj
    {
        [JsonProperty("stt")]
        public string stt { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("evoucher")]
        public string evoucher { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("createDate")]
        public string createDate { get; set; }
        [JsonProperty("expireDate")]
        public string expireDate { get; set; }
        [JsonProperty("sendDate")]
        public string sendDate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class evoucherObj
    {
        [JsonProperty("serial")]
        public string serial { get; set; }
        [JsonProperty("evoucher")]
        public string evoucher { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("expireDate")]
        public string expireDate { get; set; }
        [JsonProperty("createDate")]
        public string createDate { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class uploadEvoucherObj
    {
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("code")]
        public string code { get; set; }
        [JsonProperty("users")]
        public string users { get; set; }
        [JsonProperty("totalRow")]
        public string totalRow { get; set; }
        [JsonProperty("totalMoney")]
        public string totalMoney { get; set; }
        [JsonProperty("list")]
        public List<evoucherObj> list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class convertMoneyObj
    {
        [JsonProperty("seq")]
        public string seq { get; set; }
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("serviceId")]
        public string serviceId { get; set; }
        [JsonProperty("acountSend")]
        public string acountSend { get; set; }
        [JsonProperty("acountRecieve")]
        public string acountRecieve { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("reqeustId")]
        public string reqeustId { get; set; }
        [JsonProperty("responseId")]
        public string responseId { get; set; }
        [JsonProperty("timeRequest")]
        public string timeRequest { get; set; }
        [JsonProperty("timeTopup")]
        public string timeTopup { get; set; }
        [JsonProperty("errCode")]
        public string errCode { get; set; }
        [JsonProperty("errMsg")]
        public string errMsg { get; set; }
        [JsonProperty("channelRequest")]
        public string channelRequest { get; set; }
        [JsonProperty("channelPayment")]
        public string channelPayment { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class convertMoneyResponseObj : Response
    {
        [JsonProperty("paymentCode")]
        public string paymentCode { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class mtObj
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("channel")]
        public string channel { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("sendTime")]
        public string sendTime { get; set; }
        [JsonProperty("receiveTime")]
        public string receiveTime { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class reSearchDetailBetObj
    {
        [JsonProperty("ticketId")]
        public string ticketId { get; set; }
        [JsonProperty("ticketCode")]
        public string ticketCode { get; set; }
        [JsonProperty("msisdn")]
        public string msisdn { get; set; }
        [JsonProperty("channel")]
        public string channel { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("moneyWin")]
        public string moneyWin { get; set; }
        [JsonProperty("result")]
        public string result { get; set; }
        [JsonProperty("buyTime")]
        public string buyTime { get; set; }
        [JsonProperty("drawTime")]
        public string drawTime { get; set; }
        [JsonProperty("game")]
        public string game { get; set; }
        [JsonProperty("lottery")]
        public string lottery { get; set; }
        [JsonProperty("isEvening")]
        public string isEvening { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class rpTotalByDayObj
    {
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("moneyWin")]
        public string moneyWin { get; set; }
        [JsonProperty("player")]
        public string player { get; set; }
        [JsonProperty("palyerWin")]
        public string palyerWin { get; set; }
        [JsonProperty("ticket")]
        public string ticket { get; set; }
        [JsonProperty("ticketWin")]
        public string ticketWin { get; set; }
        [JsonProperty("benefit")]
        public string benefit { get; set; }
        [JsonProperty("sharing")]
        public string sharing { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class rpTotalByDayConvetMoneyObj
    {
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("total")]
        public string total { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("totalSuccess")]
        public string totalSuccess { get; set; }
        [JsonProperty("moneySuccess")]
        public string moneySuccess { get; set; }
        [JsonProperty("totalPending")]
        public string totalPending { get; set; }
        [JsonProperty("moneyPending")]
        public string moneyPending { get; set; }
        [JsonProperty("totalRevert")]
        public string totalRevert { get; set; }
        [JsonProperty("moneyRevert")]
        public string moneyRevert { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class rpTotalByDayPrizeBoletObj
    {
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }
        [JsonProperty("moneyWin")]
        public string moneyWin { get; set; }
        [JsonProperty("player")]
        public string player { get; set; }
        [JsonProperty("palyerWin")]
        public string palyerWin { get; set; }
        [JsonProperty("ticket")]
        public string ticket { get; set; }
        [JsonProperty("ticketWin")]
        public string ticketWin { get; set; }
        [JsonProperty("ticketWinLot1")]
        public string ticketWinLot1 { get; set; }
        [JsonProperty("moneyWinLot1")]
        public string moneyWinLot1 { get; set; }
        [JsonProperty("ticketWinLot2")]
        public string ticketWinLot2 { get; set; }
        [JsonProperty("moneyWinLot2")]
        public string moneyWinLot2 { get; set; }
        [JsonProperty("ticketWinLot3")]
        public string ticketWinLot3 { get; set; }
        [JsonProperty("moneyWinLot3")]
        public string moneyWinLot3 { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class totalEvoucherObj
    {
        [JsonProperty("stt")]
        public string stt { get; set; }
        [JsonProperty("total")]
        public string total { get; set; }
        [JsonProperty("money")]
        public string money { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class totalPrizeObj
    {
        [JsonProperty("stt")]
        public string stt { get; set; }
        [JsonProperty("prizeName")]
        public string prizeName { get; set; }
        [JsonProperty("totalTicket")]
        public string totalTicket { get; set; }
        [JsonProperty("totalPlayer")]
        public string totalPlayer { get; set; }
        [JsonProperty("totalMoney")]
        public string totalMoney { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class totalRevenueObj
    {
        [JsonProperty("stt")]
        public string stt { get; set; }
        [JsonProperty("date")]
        public string date { get; set; }
        [JsonProperty("totalTrans")]
        public string totalTrans { get; set; }
        [JsonProperty("totalUser")]
        public string totalUser { get; set; }
        [JsonProperty("totalTicket")]
        public string totalTicket { get; set; }
        [JsonProperty("totalMoney")]
        public string totalMoney { get; set; }
        [JsonProperty("totalWin")]
        public string totalWin { get; set; }
        [JsonProperty("moneyWin")]
        public string moneyWin { get; set; }
        [JsonProperty("profit")]
        public string profit { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class listTermNotDraw : Response
    {
        [JsonProperty("list")]
        public termNotDraw[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class detailTicketList : Response
    {
        [JsonProperty("list")]
        public detailTicketObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class detailPrizeList : Response
    {
        [JsonProperty("list")]
        public detailPrizeObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class detailEvoucherList : Response
    {
        [JsonProperty("list")]
        public detailEvoucherObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class convertMoneyListObj : Response
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }
        [JsonProperty("totalRow")]
        public string totalRow { get; set; }
        [JsonProperty("list")]
        public convertMoneyObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class mtList : Response
    {
        [JsonProperty("list")]
        public mtObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class reSearchDetailBetListObj : Response
    {
        [JsonProperty("list")]
        public reSearchDetailBetObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class rpTotalByDayListObj : Response
    {
        [JsonProperty("list")]
        public rpTotalByDayObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class rpTotalByDayConvetMoneyListObj : Response
    {
        [JsonProperty("list")]
        public rpTotalByDayConvetMoneyObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class rpTotalByDayPrizwBoletListObj : Response
    {
        [JsonProperty("list")]
        public rpTotalByDayPrizeBoletObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class totalEvoucherList : Response
    {
        [JsonProperty("list")]
        public totalEvoucherObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class totalPrizeList : Response
    {
        [JsonProperty("list")]
        public totalPrizeObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class totalRevenueList : Response
    {
        [JsonProperty("list")]
        public totalRevenueObj[] list { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
