/*
 * Handles a POST search for happyCall records: it reads filter fields from a JSON body, passes
 * them to happyDataAccess.SearchCode, and copies the first returned table into a happyCallList
 * response. The response carries a status code, "0" when rows were found, "1" when none were, and
 * "-1" when any exception is thrown. The request, the database call and the response are all
 * logged through the static log4net logger.
 */
using System;
using System.Data;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    /// <summary>
    /// With the [controller] and [action] tokens, this action is reached at POST
    /// api/happyCall/searchCode/data.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public class happyCall : ControllerBase
    {
        IMemoryCache memoryCache;
        public happyCall(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }
        private static readonly ILog logger = LogManager.GetLogger(typeof(happyCall));
        [HttpPost]
        public IActionResult searchCode([FromBody] object sendData)
        {
            ResfullApi.Models.happyCallList models = new ResfullApi.Models.happyCallList();
            models.status = "-1";
            models.message = "Err unknow";
            try
            {

                // A missing key gives a null token, and Convert.ToString turns that into an empty
                // string. Malformed JSON makes JObject.Parse throw, which ends in the catch block
                // with status "-1".
                string v_User = Convert.ToString(JObject.Parse(sendData.ToString())["users"]);
                string v_funcType = Convert.ToString(JObject.Parse(sendData.ToString())["serviceId"]);
                string v_Code = Convert.ToString(JObject.Parse(sendData.ToString())["code"]);
                string v_fromDate = Convert.ToString(JObject.Parse(sendData.ToString())["fromDate"]);
                string v_toDate = Convert.ToString(JObject.Parse(sendData.ToString())["toDate"]);
                string v_winType = Convert.ToString(JObject.Parse(sendData.ToString())["winType"]);

                // Empty users, code and winType are replaced by "-1". serviceId and the two dates
                // are passed on as given, even when empty.
                if (string.IsNullOrEmpty(v_User))
                    v_User = "-1";

                if (string.IsNullOrEmpty(v_Code))
                    v_Code = "-1";

                if (string.IsNullOrEmpty(v_winType))
                    v_winType = "-1";
                     
                logger.Info("New request income searchCode Happy :" + sendData);

                DataSet result = ResfullApi.Models.happyDataAccess.SearchCode(v_User, v_funcType, v_Code, v_fromDate, v_toDate, v_winType);
                logger.Info("Call database SearchCode success:");

                // The non-short-circuit & evaluates both sides, so a null result throws on
                // result.Tables and is reported as status "-1" by the catch block.
                if (result != null & result.Tables[0].Rows.Count > 0)
                {
                    models.status = "0";
                    models.message = "Success";
                    // The array is sized to the row count and filled by row index.
                    models.listHappCall = new ResfullApi.Models.happyCall[result.Tables[0].Rows.Count];
                    for (int index = 0; index < result.Tables[0].Rows.Count; index++)
                    {
                        ResfullApi.Models.happyCall data = new ResfullApi.Models.happyCall();
                        data.id = result.Tables[0].Rows[index]["id"].ToString();
                        data.msisdn = result.Tables[0].Rows[index]["msisdn"].ToString();
                        data.code = result.Tables[0].Rows[index]["code"].ToString();
                        // The sysdate field comes from the vsysdate column, and type comes from
                        // CMD.
                        data.sysdate = result.Tables[0].Rows[index]["vsysdate"].ToString();
                        data.isSub = result.Tables[0].Rows[index]["IS_SUB"].ToString();
                        data.isWin = result.Tables[0].Rows[index]["IS_WIN"].ToString();
                        data.type = result.Tables[0].Rows[index]["CMD"].ToString();
                        models.listHappCall[index] = data;
                    }
                }
                else
                {
                    models.status = "1";
                    models.message = "No data";
                }
            }
            catch (Exception ex)
            {
                models.status = "-1";
                models.message = "Err unknow";
                 // The exception is logged, but the caller still gets HTTP 200 with status "-1".
                 logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + models.ToString());
            // Every outcome returns 200 OK, so callers must check status to tell success from
            // failure.
            return Ok(models);
        }

    }
}
