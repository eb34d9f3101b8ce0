using Newtonsoft.Json;
using System;


namespace ResfullApi.Models
{
    [Serializable]
    public class usersObjCoin
    {

       
        [JsonProperty("userId")]
        public string userId { get; set; }
        [JsonProperty("coin")]
        public string coin { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }//0:back (TH trừ tiền lỗi)- 1: dương (nạp), 2: âm (trừ phí) - 3-trả thưởng tặng quà
        [JsonProperty("tranCode")]
        public string tranCode { get; set; }//Mã giao dịch

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
