using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersObjProfile
    {
        [JsonProperty("status")]
        public string status { get; set; }//Trạng thái xử lý
        [JsonProperty("message")]
        public string message { get; set; }//Mô tả lỗi
        [JsonProperty("id")]
        public string id { get; set; }//Mã ID bản ghi
        [JsonProperty("usersId")]
        public string usersId { get; set; }//Users người dùng
        [JsonProperty("users")]
        public string users { get; set; }//Users người dùng
        [JsonProperty("serviceId")]
        public string serviceid { get; set; }//Service ID
        [JsonProperty("fullName")]
        public string fullName { get; set; }//Họ tên
        [JsonProperty("sex")]
        public string sex { get; set; }//Giới tính
        [JsonProperty("address")]
        public string address { get; set; }//Địa chỉ cụ thể
        [JsonProperty("provinceId")]
        public string provinceId { get; set; }//tỉnh/thành
        [JsonProperty("cardNumber")]
        public string cardNumber { get; set; }//Số CMND
        [JsonProperty("email")]
        public string email { get; set; }//Email
        [JsonProperty("company")]
        public string company { get; set; }//Công ty, trường học
        [JsonProperty("description")]
        public string description { get; set; }//Mô tả
        [JsonProperty("picture")]
        public string picture { get; set; }//Hình đại diện
        [JsonProperty("sexNeed")]
        public string sexNeed { get; set; }//Giới tính tìm kiếm
        [JsonProperty("birthday")]
        public string birthday { get; set; }//Ngày sinh
        [JsonProperty("height")]
        public string height { get; set; }//Chiều cao
        [JsonProperty("weight")]
        public string weight { get; set; }//Cân nặng
        [JsonProperty("work")]
        public string work { get; set; }//Nghề nghiệp
        [JsonProperty("isLike")]
        public string isLike { get; set; }//Đã like/favorite
        [JsonProperty("totalLike")]
        public string totalLike { get; set; }//Tổng lượt like
        [JsonProperty("totalPic")]
        public string totalPic { get; set; }//Tổng số hình gallery
        [JsonProperty("totalView")]
        public string totalView { get; set; }//Tổng lượt xem
        [JsonProperty("lookingFor")]
        public string lookingFor { get; set; }//Với mục đích
        [JsonProperty("listInterests")]
        public usersInterests[] listInterests { get; set; }//Mảng danh sách sở thích
        [JsonProperty("listGift")]
        public usersGift[] listGift { get; set; }//Mảng danh sách quà tặng
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
