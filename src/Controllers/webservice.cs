/*
 * Exposes one HTTP POST endpoint per action. Each endpoint takes an XML body, reads named fields
 * from it, passes them to webserviceDataAccess (or, for resultRequest, to a shared queue) and
 * answers with a hand-built SOAP envelope whose return element carries a status string. Every
 * action follows the same path: log the request with the password masked, re-parse the body as an
 * XmlDocument, read the first element for each tag name, call the data layer and build the reply
 * from the returned DataSet. Any exception inside an action's try block is logged at debug level
 * and swallowed, so the caller still gets an envelope holding that action's default value. The
 * PREFIX setting from the webConfig section is read on every request and handed to most of the
 * data-layer calls.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using static ResfullApi.Models.Common;
using System.Xml.Linq;
using Microsoft.Extensions.Caching.Memory;
using ResfullApi.Models;
using static ResfullApi.Models.webserviceDataAccess;
using System.Data;
using ApiProcess.Process;
using System.Xml;

namespace ApiProcess.Controllers
{
    /// <summary>
    /// Each action gets its own URL from the template, for example subRequest is served at
    /// api/webservice/subRequest/data.
    /// </summary>
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public class webservice : ControllerBase
    {
        /// <summary>
        /// One static logger is shared by all requests. Request bodies go out at Info level with
        /// the password masked, while errors and full response envelopes go out at Debug level.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(webservice));

        /// <summary>
        /// Builds the loggable form of a request body by copying it and replacing the text of every
        /// descendant element whose local name is password with three asterisks.
        /// </summary>
        private static string MaskPassword(XElement xml)
        {
            // The copy keeps the caller's XElement untouched, since the unmasked original is
            // parsed again afterwards to read the real password.
            XElement copy = new XElement(xml);
            // Matching on LocalName rather than the full name also masks a password element that
            // carries a namespace, such as one inside a SOAP body.
            foreach (XElement element in copy.Descendants().Where(x => x.Name.LocalName == "password"))
            {
                element.Value = "***";
            }
            return copy.ToString();
        }

        /// <summary>
        /// Forwards a subscription request to ProcessSub and returns the first cell of the first
        /// result row. It falls back to "0|success" when no row comes back or any step throws.
        /// </summary>
        [HttpPost]
        public IActionResult subRequest([FromBody] XElement xml1)
        {
            // The serialized body is parsed again below with XmlDocument. The XElement itself is
            // only used for masked logging.
            String xmlStr = xml1.ToString();
            logger.Info("Request subRequest from MPS:" + MaskPassword(xml1));
            String response = "";
            // This default is what the caller receives when the DataSet is null or empty, and also
            // when parsing or the data call throws.
            String returnVal = "0|success";
            try
            {
                // Read inside the try so that a failing settings lookup is caught like any other
                // error and still yields the default reply.
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");


                XmlDocument tblFrm = new XmlDocument();
                // GetElementsByTagName matches the qualified name, so an element written with a
                // namespace prefix such as ns:username would not be found by the lookups below.
                tblFrm.LoadXml(xmlStr);

                // When a tag is missing, the [0] lookup yields null and reading InnerText throws.
                // The catch block then logs it and the default "0|success" is returned. All ten
                // tags are therefore required.
                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                string serviceid = tblFrm.GetElementsByTagName("serviceid")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                string chargetime = tblFrm.GetElementsByTagName("chargetime")[0].InnerText;
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;

                string mode = tblFrm.GetElementsByTagName("mode")[0].InnerText;
                string amount = tblFrm.GetElementsByTagName("amount")[0].InnerText;
                string command = tblFrm.GetElementsByTagName("command")[0].InnerText;
                string transaction = tblFrm.GetElementsByTagName("transaction")[0].InnerText;
                // The argument order matters here: prefix comes before transaction, which differs
                // from the order used by ProcessSubUssd and ProcessKeyWord.
                DataSet DSet = webserviceDataAccess.ProcessSub(user, pass, serviceid, isdn, chargetime, param, mode, amount, command, prefix, transaction);
                // Tables[0] throws when the DataSet has no tables. That case lands in the catch
                // block and keeps the default value.
                if (DSet != null && DSet.Tables[0].Rows.Count > 0)
                {
                    // Only the first column of the first row is used. A database null converts to
                    // an empty string, which is then sent as an empty return element.
                    returnVal = DSet.Tables[0].Rows[0][0].ToString();
                }
                logger.Debug("Process Request from MPS suceess");
            }
            catch (Exception ex)
            {
                // Errors are only logged. The method falls through to build the normal envelope,
                // so HTTP status 200 is returned either way.
                logger.Debug("Process sub err: " + ex.ToString());
            }
            // returnVal is inserted as-is between the return tags. For example, a first cell of
            // "1|invalid" produces <return>1|invalid</return> inside subRequestResponse.
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<subRequestResponse xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</subRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            // Content(string) carries no content type of its own, so the header set here is what
            // the response declares.
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }

        /// <summary>
        /// Same flow as subRequest, reading the same ten tags, but the fields go to
        /// ProcessCheckBuy1Time. The reply also uses the subRequestResponse element name.
        /// </summary>
        [HttpPost]
        public IActionResult subCheckBuy1Time([FromBody] XElement xml1)
        {
            String xmlStr = xml1.ToString();
            logger.Info("Request subCheckBuy1Time to MPS:" + MaskPassword(xml1));
            String response = "";
            String returnVal = "0|success";
            try
            {
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");


                XmlDocument tblFrm = new XmlDocument();
                tblFrm.LoadXml(xmlStr);

                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                string serviceid = tblFrm.GetElementsByTagName("serviceid")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                string chargetime = tblFrm.GetElementsByTagName("chargetime")[0].InnerText;
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;

                string mode = tblFrm.GetElementsByTagName("mode")[0].InnerText;
                string amount = tblFrm.GetElementsByTagName("amount")[0].InnerText;
                string command = tblFrm.GetElementsByTagName("command")[0].InnerText;
                string transaction = tblFrm.GetElementsByTagName("transaction")[0].InnerText;
                // The argument order matches the ProcessSub call, with prefix before transaction.
                DataSet DSet = webserviceDataAccess.ProcessCheckBuy1Time(user, pass, serviceid, isdn, chargetime, param, mode, amount, command, prefix, transaction);
                // An empty or null result leaves "0|success", exactly as in subRequest.
                if (DSet != null && DSet.Tables[0].Rows.Count > 0)
                {
                    returnVal = DSet.Tables[0].Rows[0][0].ToString();
                }
                logger.Debug("Process Request from MPS suceess");
            }
            catch (Exception ex)
            {
                logger.Debug("Process sub err: " + ex.ToString());
            }
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<subRequestResponse xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</subRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }


        /// <summary>
        /// Handles the USSD variant. Its tag names differ from the other actions, and it returns
        /// "0" whether the data call returns rows, returns none or throws.
        /// </summary>
        [HttpPost]
        public IActionResult subUssdRequest([FromBody] XElement xml1)
        {
            String xmlStr = xml1.ToString();
            logger.Info("Request subUssdRequest from MPS:" + MaskPassword(xml1));
            String response = "";
            String returnVal = "0";
            try
            {
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");

                XmlDocument tblFrm = new XmlDocument();
                tblFrm.LoadXml(xmlStr);

                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                // The service identifier is read from servicename, not serviceid, so a body
                // carrying only serviceid fails here and still gets "0".
                string serviceid = tblFrm.GetElementsByTagName("servicename")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                string chargetime = tblFrm.GetElementsByTagName("chargetime")[0].InnerText;
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;

                string mode = tblFrm.GetElementsByTagName("mode")[0].InnerText;
                string amount = tblFrm.GetElementsByTagName("amount")[0].InnerText;
                // command and transaction are filled from transactionId and other_and_more. These
                // two values then take the command and transaction parameter slots of
                // ProcessSubUssd.
                string command = tblFrm.GetElementsByTagName("transactionId")[0].InnerText;
                string transaction = tblFrm.GetElementsByTagName("other_and_more")[0].InnerText;
                // Here transaction is passed before prefix, the reverse of the ProcessSub call.
                DataSet DSet = webserviceDataAccess.ProcessSubUssd(user, pass, serviceid, isdn, chargetime, param, mode, amount, command, transaction, prefix);
                if (DSet != null && DSet.Tables[0].Rows.Count > 0)
                {
                    // The row content is not read. Whether rows come back or not, returnVal stays
                    // "0".
                    returnVal = "0";
                }
                logger.Debug("Process Request from MPS suceess");
            }
            catch (Exception ex)
            {
                logger.Debug("Process sub err: " + ex.ToString());
            }
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<subRequestResponse xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</subRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }
        /// <summary>
        /// Reads the ten charge fields into a chargeObj and places it on the shared
        /// Variable.chargerObj queue instead of calling the database directly, then replies right
        /// away.
        /// </summary>
        [HttpPost]
        public IActionResult resultRequest([FromBody] XElement xml1)
        {
            String xmlStr = xml1.ToString();
            logger.Info("Request resultRequest from MPS:" + MaskPassword(xml1));
            String response = "";
            String returnVal = "0|success";
            try
            {
                // The prefix is stored on the queued object, so whatever consumes the queue gets
                // the value that was in effect when the request arrived.
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");
                if (xmlStr == null)
                    logger.Debug("Request charge from MPS is null");
                XmlDocument tblFrm = new XmlDocument();
                tblFrm.LoadXml(xmlStr);

                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                string serviceid = tblFrm.GetElementsByTagName("serviceid")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                string chargetime = tblFrm.GetElementsByTagName("chargetime")[0].InnerText;
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;

                string mode = tblFrm.GetElementsByTagName("mode")[0].InnerText;
                string amount = tblFrm.GetElementsByTagName("amount")[0].InnerText;
                string command = tblFrm.GetElementsByTagName("command")[0].InnerText;
                string transaction = tblFrm.GetElementsByTagName("transaction")[0].InnerText;
                // params is stored in the paramss member and command in cmd. The remaining members
                // take the same names as the tags.
                chargeObj charge = new chargeObj();
                charge.username = user;
                charge.password = pass;
                charge.serviceid = serviceid;
                charge.msisdn = isdn;
                charge.chargetime = chargetime;
                charge.paramss = param;
                charge.mode = mode;
                charge.amount = amount;
                charge.cmd = command;
                charge.transaction = transaction;
                charge.prefix = prefix;
                // Enqueue only hands the object over. The reply below does not wait for the charge
                // to be processed, so it cannot report the charge's outcome.
                Variable.chargerObj.Enqueue(charge);
                logger.Debug("Input queu success");
            }
            catch (Exception ex)
            {
                logger.Debug("Process charge err: " + ex.ToString());
            }
            // Set after the try/catch, so "0" is returned even when parsing or enqueuing failed.
            // The "0|success" initial value is never sent.
            returnVal = "0";
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<subRequestResponse xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</subRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }
        /// <summary>
        /// Forwards a keyword request to ProcessKeyWord, reading the same ten tags as subRequest,
        /// and returns the first result cell or "0|success".
        /// </summary>
        [HttpPost]
        public IActionResult proKeyWord([FromBody] XElement xml1)
        {
            String xmlStr = xml1.ToString();
            logger.Info("Request proKeyWord from MPS:" + MaskPassword(xml1));
            String response = "";
            String returnVal = "0|success";
            try
            {
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");
                if (xmlStr == null)
                    logger.Debug("Request proKeyWord from MPS is null");
                XmlDocument tblFrm = new XmlDocument();
                tblFrm.LoadXml(xmlStr);

                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                string serviceid = tblFrm.GetElementsByTagName("serviceid")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                string chargetime = tblFrm.GetElementsByTagName("chargetime")[0].InnerText;
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;

                string mode = tblFrm.GetElementsByTagName("mode")[0].InnerText;
                string amount = tblFrm.GetElementsByTagName("amount")[0].InnerText;
                string command = tblFrm.GetElementsByTagName("command")[0].InnerText;
                string transaction = tblFrm.GetElementsByTagName("transaction")[0].InnerText;
                // In this call prefix sits before command and transaction, a different position
                // from ProcessSub, so the order must follow ProcessKeyWord's signature.
                DataSet DSet = webserviceDataAccess.ProcessKeyWord(user, pass, serviceid, isdn, chargetime, param, mode, amount, prefix, command, transaction);
                if (DSet != null && DSet.Tables[0].Rows.Count > 0)
                {
                    returnVal = DSet.Tables[0].Rows[0][0].ToString();
                }
                logger.Debug("Process Charge from MPS suceess");
            }
            catch (Exception ex)
            {
                logger.Debug("Process charge err: " + ex.ToString());
            }
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<subRequestResponse xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</subRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }
        /// <summary>
        /// Requests content for a subscriber through ProcessGetContent and replies inside a
        /// contentRequestResponse element, unlike the other actions.
        /// </summary>
        [HttpPost]
        public IActionResult contentRequest([FromBody] XElement xml1)
        {
            String xmlStr = xml1.ToString();
            logger.Info("Request contentRequest from MPS:" + MaskPassword(xml1));
            String response = "";
            // The default is an empty string, so a failure or an empty result produces an empty
            // return element rather than a success code.
            String returnVal = "";
            try
            {
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");

                XmlDocument tblFrm = new XmlDocument();
                tblFrm.LoadXml(xmlStr);

                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                string subServiceId = tblFrm.GetElementsByTagName("serviceid")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                // Only eight tags are read here. There is no chargetime or command, and the
                // transaction id comes from transid instead of transaction.
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;
                // The mode and amount tags are passed on as type and status, in that order after
                // param.
                string type = tblFrm.GetElementsByTagName("mode")[0].InnerText;
                string status = tblFrm.GetElementsByTagName("amount")[0].InnerText;
                string transid = tblFrm.GetElementsByTagName("transid")[0].InnerText;
                // transid is passed as the fifth argument, right after isdn, and prefix is passed
                // last.
                DataSet DSet = webserviceDataAccess.ProcessGetContent(user, pass, subServiceId, isdn, transid, param, type, status, prefix);
                if (DSet != null && DSet.Tables[0].Rows.Count > 0)
                {
                    // The columns are read by name, so a result table without a status or msg
                    // column throws. The catch then leaves returnVal empty.
                    var result = DSet.Tables[0].Rows[0]["status"].ToString();
                    var message = DSet.Tables[0].Rows[0]["msg"].ToString();
                    // A null or empty msg gives "0". A msg of "Welcome" gives "0|Welcome".
                    if (string.IsNullOrEmpty(message))
                        returnVal = "0";
                    else
                        returnVal = "0|" + message;
                }
                logger.Debug("Process Charge from MPS suceess");
            }
            catch (Exception ex)
            {
                logger.Debug("Process charge err: " + ex.ToString());
            }
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<contentRequestResponse  xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</contentRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }

        /// <summary>
        /// Sends subServiceId, msisdn and params along with the credentials to changeZodiacNew, and
        /// returns the first result cell or "0|success".
        /// </summary>
        [HttpPost]
        public IActionResult changeZodiacNew([FromBody] XElement xml1)
        {
            String xmlStr = xml1.ToString();
            logger.Info("Request changeZodiacNew from MPS:" + MaskPassword(xml1));
            String response = "";
            String returnVal = "0|success";
            try
            {
                // The prefix is read here but not passed to changeZodiacNew, which takes only five
                // arguments.
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");


                XmlDocument tblFrm = new XmlDocument();
                tblFrm.LoadXml(xmlStr);

                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                // The service tag here is subServiceId, unlike serviceid or servicename in the
                // other actions. A body without it fails and keeps the default.
                string subServiceId = tblFrm.GetElementsByTagName("subServiceId")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;

                DataSet DSet = webserviceDataAccess.changeZodiacNew(user, pass, subServiceId, isdn, param);
                if (DSet != null && DSet.Tables[0].Rows.Count > 0)
                {
                    returnVal = DSet.Tables[0].Rows[0][0].ToString();
                }
                logger.Debug("Process Request change changeZodiacNew suceess");
            }
            catch (Exception ex)
            {
                logger.Debug("Process change Zodiac err: " + ex.ToString());
            }
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<subRequestResponse xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</subRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }

        /// <summary>
        /// Same as changeZodiacNew, but it calls webserviceDataAccess.changeZodiac with the same
        /// five fields.
        /// </summary>
        [HttpPost]
        public IActionResult changeZodiac([FromBody] XElement xml1)
        {
            String xmlStr = xml1.ToString();
            logger.Info("Request changeZodiac from MPS:" + MaskPassword(xml1));
            String response = "";
            String returnVal = "0|success";
            try
            {
                string prefix = GetValuesAppSetting("webConfig", "PREFIX");


                XmlDocument tblFrm = new XmlDocument();
                tblFrm.LoadXml(xmlStr);

                string user = tblFrm.GetElementsByTagName("username")[0].InnerText;
                string pass = tblFrm.GetElementsByTagName("password")[0].InnerText;
                string subServiceId = tblFrm.GetElementsByTagName("subServiceId")[0].InnerText;
                string isdn = tblFrm.GetElementsByTagName("msisdn")[0].InnerText;
                string param = tblFrm.GetElementsByTagName("params")[0].InnerText;

                DataSet DSet = webserviceDataAccess.changeZodiac(user, pass, subServiceId, isdn, param);
                if (DSet != null && DSet.Tables[0].Rows.Count > 0)
                {
                    // The first cell is sent unchanged. A null DataSet or no rows leaves
                    // "0|success".
                    returnVal = DSet.Tables[0].Rows[0][0].ToString();
                }
                logger.Debug("Process Request change Zodiac suceess");
            }
            catch (Exception ex)
            {
                logger.Debug("Process change Zodiac err: " + ex.ToString());
            }
            response += "<?xml version=\"1.0\"?> <S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" >";
            response += "<S:Body>";
            response += "<subRequestResponse xmlns=\"http://contentws/xsd\">";
            response += "<return>";
            response += returnVal;
            response += "</return>";
            response += "</subRequestResponse>";
            response += "</S:Body>";
            response += "</S:Envelope>";
            logger.Debug(response);
            Response.Headers.Add("Content-Type", "text/xml");
            return Content(response);
        }



    }
}
