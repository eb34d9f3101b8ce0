/*
 * Request body holding only randomId, the single input that lksDataAccess.LKS_RANDOM_GET takes as
 * v_id.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace ResfullApi.Models
{
    [Serializable]
    public class lksObjRandomRequest
    {
        [JsonProperty("randomId")]
        public string randomId { get; set; }

        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

    }
}
