/*
 * Handles a gift-sending POST by parsing the JSON body and logging the raw request. It replies
 * with a status object, and failures are reported inside that object rather than through an HTTP
 * error code.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using System.Text.Json;
using System.Net.Sockets;

namespace ApiProcess.Controllers
{
    public class dating : ControllerBase
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(dating));
        [HttpPost]
        public IActionResult sendGift([FromBody] Object sendData)
        {
            ResfullApi.Models.responseObjUtil result = new ResfullApi.Models.responseObjUtil();
            // The defaults assume failure, so an exception before the success assignment leaves
            // status "-1" and the default message.
            result.status = "-1";
            result.message = "Err unknow";
            try
            {
                // A null body, or one that is not a JSON object, throws here and lands in the
                // catch.
                JObject jsonData = JObject.Parse(sendData.ToString());
                // A missing key gives a null token, which Convert.ToString turns into an empty
                // string.
                var users = Convert.ToString(jsonData["users"]);
                var serviceId = Convert.ToString(jsonData["serviceId"]);
                var userReceived = Convert.ToString(jsonData["usersReceived"]);
                var giftId = Convert.ToString(jsonData["giftId"]);
                logger.Info("New request income usersChatDelete :" + sendData.ToString());

                result.status = "0";
                result.message = "success";
            }
            catch (Exception ex)
            {
                result.status = "-1";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + result.ToString());
            // The HTTP status is 200 either way, so callers must check result.status.
            return Ok(result);
        }
    }
}
