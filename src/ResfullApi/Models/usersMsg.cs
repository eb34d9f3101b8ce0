using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersMsgList
    {
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }//Số bản ghi trên 1 trang    
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }//Trang hiện tại
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }//Sổ trang    
        [JsonProperty("totalRow")]
        public string totalRow { get; set; }//Tổng số bản ghi
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái trả về
        [JsonProperty("message")]
        public string message { get; set; }//Mô tả trả về         
        [JsonProperty("listMesage")]
        public usersMsgObj[] listMesage { get; set; }//Mảng danh sách tin nhắn
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    [Serializable]
    public class usersMsgObj
    {
        [JsonProperty("id")]
        public string id { get; set; }//Mã ID bản ghi
        [JsonProperty("usersFrom")]
        public string usersFrom { get; set; }//Users người gửi
        [JsonProperty("userFromId")]
        public string userFromId { get; set; }//ID người gửi
        [JsonProperty("usersFromName")]
        public string usersFromName { get; set; }//Tên người gửi
        [JsonProperty("usersTo")]
        public string usersTo { get; set; }//Users người nhận
        [JsonProperty("usersToId")]
        public string usersToId { get; set; }//ID người nhận
        [JsonProperty("usersToName")]
        public string usersToName { get; set; }//Tên người nhận
        [JsonProperty("serviceId")]
        public string serviceId { get; set; }//Mã dịch vụ
        [JsonProperty("message")]
        public string message { get; set; }//Nội dung
        [JsonProperty("dateSend")]
        public string dateSend { get; set; }//Thời gian gửi
        [JsonProperty("isCheck")]
        public string isCheck { get; set; }//Loại message(System, user)
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    
}
