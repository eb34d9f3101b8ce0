using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersObjProfileList
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái xử lý
        [JsonProperty("message")]
        public string message { get; set; }//Mô tả lỗi
        [JsonProperty("rowsOnPage")]
        public string rowsOnPage { get; set; }//số bản ghi /trang
        [JsonProperty("seqPage")]
        public string seqPage { get; set; }//Trang đang tìm
        [JsonProperty("totalPage")]
        public string totalPage { get; set; }//Tổng số trang
        [JsonProperty("listProfile")]
        public usersObjProfile[] listProfile { get; set; }//Mảng danh sách chi tiết Profile
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
