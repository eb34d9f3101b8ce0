/*
 * Holds shared helpers: settings read from appsettings.json and environment variables, error texts
 * fetched either from an HTTP service or from the ERR_CODE_GET procedure, and a single
 * request-and-reply exchange over TCP. Settings are loaded once, when the class is first used, and
 * the JSON file is not reloaded afterwards. Failures in the two error-text lookups return an empty
 * string rather than throwing.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Data;
using log4net;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ResfullApi.Models
{
    public static class Common
    {
        public static readonly ILog logger = LogManager.GetLogger(typeof(Common));
        /// <summary>
        /// Environment variables are added last, so they override the JSON file. For example, a
        /// variable named webConfig__RedisIp replaces webConfig:RedisIp.
        /// </summary>
        private static readonly IConfiguration config = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: false)
            .AddEnvironmentVariables()
            .Build();
        /// <summary>
        /// One HttpClient is reused by every call.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();

        public static string GetValuesAppSetting(string env, string id)
        {
            // Returns null when the section or the key is absent.
            return config.GetSection(env)[id];
        }

        // The error-message service at urlPostGetErrCodeMessage, authenticated with keyPostGetErrCodeMessage.
        public static string GetErrMessageFromErrCode(string errCode, string language, string url, string key, string channel)
        {
            try
            {
                string body = JsonConvert.SerializeObject(new { key = key, errCode = errCode, language = language, channel = channel });
                // The call blocks on .Result, and the reply is parsed without checking its HTTP
                // status. Any failure, including a body that is not JSON, ends in the catch and
                // returns "".
                var reply = http.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json")).Result;
                // A reply with no "message" field gives "".
                return Convert.ToString(JObject.Parse(reply.Content.ReadAsStringAsync().Result)["message"]);
            }
            catch (Exception e)
            {
                logger.Info("GetErrMessageFromErrCode " + errCode + " failed: " + e.Message);
                return "";
            }
        }

        public static string GetErrMsgByCode(string code, string serviceId, string channel, string language)
        {
            DataSet ds = DataAccess.ERR_CODE_GET(code, serviceId, channel, language);
            // A null DataSet, which getDataFromProcedure returns on failure, or an empty table
            // gives "".
            if (ds != null && ds.Tables[0].Rows.Count > 0)
                return ds.Tables[0].Rows[0]["message"].ToString();
            return "";
        }

        // Sends one request line to the MPS gateway and reads its reply until it closes or the timeout passes.
        public static string SocketUnSyn(string data, string ip, int port, int timeoutMs)
        {
            using (TcpClient client = new TcpClient())
            {
                // A connect that does not finish within timeoutMs throws TimeoutException. One
                // that fails sooner throws through Wait as an AggregateException.
                if (!client.ConnectAsync(ip, port).Wait(timeoutMs))
                    throw new TimeoutException("connect " + ip + ":" + port);
                client.ReceiveTimeout = timeoutMs;
                client.SendTimeout = timeoutMs;
                NetworkStream stream = client.GetStream();
                // A newline ends the request line.
                byte[] msg = Encoding.UTF8.GetBytes(data + "\n");
                stream.Write(msg, 0, msg.Length);
                MemoryStream reply = new MemoryStream();
                byte[] buf = new byte[4096];
                try
                {
                    int n;
                    // Reading stops when the gateway closes the connection. A read that waits
                    // longer than timeoutMs throws an IOException, which is caught below, so the
                    // text received so far is still returned. For example, with timeoutMs 5000, a
                    // gateway that answers but keeps the socket open yields its answer after about
                    // 5 seconds.
                    while ((n = stream.Read(buf, 0, buf.Length)) > 0)
                        reply.Write(buf, 0, n);
                }
                catch (IOException e)
                {
                    logger.Info("SocketUnSyn read stopped: " + e.Message);
                }
                // Trim drops the trailing newline and any surrounding spaces.
                return Encoding.UTF8.GetString(reply.ToArray()).Trim();
            }
        }
    }
}
