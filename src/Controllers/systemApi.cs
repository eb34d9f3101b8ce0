/*
 * Handles charge requests: the posted JSON names a service, a subscriber number and an amount. The
 * service's database row supplies the gateway URL, credentials, timeout and command fields. From
 * these a SOAP envelope is built, posted to the gateway, and the XML reply is parsed. The outcome
 * goes to a log-charge stored procedure, and that procedure's status and message row becomes the
 * JSON answer. Every failure is only logged, so the caller always gets HTTP 200 with a status of
 * "-1" unless the log procedure returns a row.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using log4net;
using System.Xml;
using System.Net;
using System.Data;
using System.IO;
using ResfullApi.Models;
namespace ApiProcess.Controllers
{
    /// <summary>
    /// With the route template, the charge action is reached as POST
    /// api/systemApi/systemCharge/data.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public class systemApi : ControllerBase
    {
        private static readonly log4net.ILog logger = LogManager.GetLogger(typeof(systemApi));
        /// <summary>
        /// The body is taken as a raw object and deserialized a second time from its string form,
        /// so any JSON shape gets in and mapping errors surface inside the try.
        /// </summary>
        [HttpPost]
        public IActionResult systemCharge([FromBody] Object sendData)
        {
            // These defaults are what the caller receives whenever any later step throws, finds no
            // service, gets an empty reply or gets no row from the log procedure.
            responseObjUtil response = new responseObjUtil();
            response.status = "-1";
            response.message = "Err unknow";
            try
            {
                var sendDataObj = Newtonsoft.Json.JsonConvert.DeserializeObject<systemObjChargeRequest>(sendData.ToString());
                logger.Info("New request income systemCharge :" + sendDataObj.ToString());
                DataSet ds = systemDataAccess.SYS_GET_SERVICE_BY_ID(sendDataObj.serviceId);


                logger.Info("Call database SYS_GET_SERVICE_BY_ID success:");

                // An unknown serviceId skips the whole charge and returns the default "-1"
                // response.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow obj = ds.Tables[0].Rows[0];
                    String sv_code = obj["sv_code"].ToString();
                    String sv_charg_shortcode = obj["sv_charg_shortcode"].ToString();
                    String sv_command = obj["sv_command"].ToString();
                    String api_path = obj["sv_charg_url"].ToString();
                    String sv_charg_user = obj["sv_charg_user"].ToString();
                    String sv_charg_pass = obj["sv_charg_pass"].ToString();
                    String sv_char_timeout = obj["sv_char_timeout"].ToString();
                    String sv_char_wscode = obj["sv_char_wscode"].ToString();
                    String sv_charg_rawdata = obj["sv_charg_rawdata"].ToString();
                    String sv_charg_gworder = obj["sv_charg_gworder"].ToString();
                    String msisdn = sendDataObj.msisdn;
                    String money = sendDataObj.money;
                    // The request id joins the service code, msisdn and local time, e.g.
                    // "SV1_84900_" followed by the formatted timestamp.
                    String requestid = sv_code + "_" + msisdn + "_" + DateTime.Now.ToString("ddMMyyyyHHmmsss");
                    String send = createdRequest(requestid, msisdn, money, sv_charg_shortcode, sv_command, sv_charg_user, sv_charg_pass, sv_char_wscode, sv_charg_rawdata, sv_charg_gworder);



                    // The envelope is rebuilt with a masked password only for logging, so the real
                    // credential is never written to the log.
                    logger.Info("Request :" + createdRequest(requestid, msisdn, money, sv_charg_shortcode, sv_command, sv_charg_user, "******", sv_char_wscode, sv_charg_rawdata, sv_charg_gworder));
                    // sv_char_timeout becomes HttpWebRequest.Timeout, which is in milliseconds.
                    String result = getContent(api_path, sv_char_timeout, send);

                    logger.Info("Response :" + result);

                    // These placeholders are stored by the log call when the gateway replies with
                    // a non-zero error, because err_code and err_msg are only overwritten on error
                    // "0".
                    String error = "-2000";
                    String description = "cmd err unknow";
                    String return_input = "-1000|unknow";

                    String err_code = "-1000";
                    String err_msg = "unknow";
                    // An empty result, which getContent returns on any HTTP or network failure,
                    // writes no charge log and leaves the default response.
                    if (!String.IsNullOrEmpty(result))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(result);
                        error = doc.GetElementsByTagName("error").Item(0).InnerText;
                        description = doc.GetElementsByTagName("description").Item(0).InnerText;
                        // Only a gateway error of "0" carries a return value worth splitting; any
                        // other code is logged with its description as-is.
                        if (error == "0")
                        {
                            return_input = doc.GetElementsByTagName("return").Item(0).InnerText;
                            // The return text is "code|message", e.g. "0|ok" gives err_code "0"
                            // and err_msg "ok"; without a '|' the second index throws and the
                            // catch keeps the default response.
                            err_code = return_input.Split('|')[0];
                            err_msg = return_input.Split('|')[1];
                            logger.Info("send request id :" + requestid + " err_code: " + err_code + " err_msg: " + err_msg);

                        }

                        /*******Ghi Log******/

                        DataSet log = systemDataAccess.SYS_UPDATE_LOG_CHARGE(sendDataObj.msisdn,
                                                                             sendDataObj.serviceId,
                                                                             sendDataObj.money,
                                                                             error,
                                                                             description,
                                                                             err_code,
                                                                             err_msg,
                                                                             sendDataObj.isRenew
                                                                            );
                        /*******END Ghi Log******/
                        if (log != null && log.Tables[0].Rows.Count > 0)
                        {
                            // The final status and message come from the log procedure, not
                            // straight from the gateway reply.
                            response.status = log.Tables[0].Rows[0]["status"].ToString();
                            response.message = log.Tables[0].Rows[0]["message"].ToString();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions are only logged, so the method still reaches Ok with whatever
                // response fields were set so far.
                logger.Info("Err:" + err.ToString());
            }
            logger.Info("Responase to web: " + response.ToString());
            return Ok(response);
        }



        /// <summary>
        /// Builds the gateway SOAP envelope by plain string joining; values are inserted as given,
        /// and the rawdata argument is not used.
        /// </summary>
        private string createdRequest(string requestid, string msisdn, string money, string shortcode, string command, string user, string pass, string sv_char_wscode, string sv_charg_rawdata, string sv_charg_gworder)
        {
            String xml = "";

            try
            {
                // The pipe-joined input holds a fixed quantity of 1, e.g.
                // "84900|9029|CHG|1|1000|R" for msisdn 84900, shortcode 9029, command CHG, money
                // 1000 and request id R.
                String input = msisdn + "|" + shortcode + "|" + command + "|1|" + money + "|" + requestid;

                xml += "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:web=\"http://webservice.bccsgw.norrodor.com/\">";
                xml += "<soapenv:Header/>";
                xml += "<soapenv:Body>";
                xml += "<web:gwOperation>";
                xml += "<Input>";
                xml += "<username>" + user + "</username>";
                xml += "<password>" + pass + "</password>";
                xml += "<wscode>" + sv_char_wscode + "</wscode>";
                xml += "<param name=\"GWORDER\" value=\"" + sv_charg_gworder + "\"/>";
                xml += "<param name=\"input\" value=\"" + input + "\"/>";
                xml += "<rawData></rawData>";
                xml += "</Input>";
                xml += "</web:gwOperation>";
                xml += "</soapenv:Body>";
                xml += "</soapenv:Envelope>";
            }
            catch (Exception err)
            {
                logger.Info("Err when create request: " + err.ToString());
            }

            return xml;


        }

        /// <summary>
        /// Posts the XML as UTF-8 and returns the whole response body as text, or an empty string
        /// if anything fails.
        /// </summary>
        private string getContent(String api_path ,string timeout, string xml)
        {
            String result = "";
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(api_path);
                byte[] requestData = System.Text.Encoding.UTF8.GetBytes(xml);
                webRequest.ContentType = "text/xml; encoding='utf-8'";
                webRequest.ContentLength = requestData.Length;
                webRequest.Method = "POST";
                // A non-numeric timeout throws here, which lands in the catch and yields an empty
                // result.
                webRequest.Timeout = Convert.ToInt32(timeout);
                var requestStream = webRequest.GetRequestStream();
                requestStream.Write(requestData, 0, requestData.Length);
                requestStream.Close();
                // A non-2xx status makes GetResponse throw a WebException, so error bodies are
                // never returned, only logged.
                var httpResponse = (HttpWebResponse)webRequest.GetResponse();
                var httpStream = httpResponse.GetResponseStream();
                result = new StreamReader(httpStream).ReadToEnd();
            }
            catch (Exception err)
            {
                logger.Info("Err when post: " + err.ToString());
            }

            return result;
        }
    }
}
