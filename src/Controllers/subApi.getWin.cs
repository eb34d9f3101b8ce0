/*
 * Returns a list of win records for an msisdn and service within a date range. The body is read
 * twice: once into subObjTopup only for logging, and again as a JObject for each field. The same
 * Redis connection and token gate used by the other actions in this class is applied before
 * PLAYGAME_WIN is queried. Each row of the first result table is copied column by column into a
 * playWin entry of the response array. Status 0 means rows were found, 1 none, -2 a Redis failure,
 * 35 a rejected token, and -1 an exception before any result.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using log4net.Config;
using log4net;
using ResfullApi.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using ResfullApi;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {


        /// <summary>
        /// The body arrives as object, so each field read below turns it back into text with
        /// ToString and parses it again.
        /// </summary>
        public IActionResult getWin([FromBody] object sendData) {
            playWinList sendWinList = new playWinList();
            sendWinList.status = "-1";
            sendWinList.message = "Err unknow";
            try
            {
                // The deserialised object feeds only the debug log line; the values passed on come
                // from the JObject reads that follow.
                subObjTopup sendTopupObj = JsonConvert.DeserializeObject<subObjTopup>(sendData.ToString());
                logger.Debug("New request income playTop:" + sendTopupObj.ToString());

                // fromdate and todate are forwarded to the database as received, with no default
                // when they are missing.
                string inputfromdateTopup = Convert.ToString(JObject.Parse(sendData.ToString())["fromdate"]);
                string inputtodateTopup = Convert.ToString(JObject.Parse(sendData.ToString())["todate"]);
                string serviceid = Convert.ToString(JObject.Parse(sendData.ToString())["serviceId"]);
                string topid = Convert.ToString(JObject.Parse(sendData.ToString())["top"]);
                string msisdn = Convert.ToString(JObject.Parse(sendData.ToString())["msisdn"]);
                string token = Convert.ToString(JObject.Parse(sendData.ToString())["token"]);
                string channel = Convert.ToString(JObject.Parse(sendData.ToString())["channel"]);
                string languege = Convert.ToString(JObject.Parse(sendData.ToString())["language"]);

                //Check input empty
                if (string.IsNullOrEmpty(msisdn)) msisdn = "-1";
                if (string.IsNullOrEmpty(serviceid)) serviceid = "-1";
                // A missing top count defaults to 100, while a missing msisdn or serviceId becomes
                // "-1".
                if (string.IsNullOrEmpty(topid)) topid = "100"; //Default Top number win

                string RedisIP = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
                string RedisPort = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
                string RedisPass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");

                var clientIp = HttpContext.Connection.RemoteIpAddress.ToString();

                CommonObj.common.redisConnection redis = new CommonObj.common.redisConnection(RedisIP,RedisPort,RedisPass);

                if (!redis.connet()) {
                    logger.Info("Connect to redis false");
                    sendWinList.status = "-2";
                    sendWinList.message = "System Update";
                    return Ok(sendWinList);
                }

                //Authen token 
                if (!CommonObj.common.CommonFunction.checkToken(clientIp, token, channel, redis, logger))
                {
                    // A rejected token answers status 35 before the database is touched.
                    logger.Info("Authen token false");
                    sendWinList.status = "35";
                    sendWinList.message = "Check Authen false";
                    return Ok(sendWinList);
                }

                //Call process get data
                System.Data.DataSet sendDataSet = subDataAccess.PLAYGAME_WIN(inputfromdateTopup, inputtodateTopup,topid,serviceid,msisdn);

                // Status 0 is set only when the first table holds rows, and the array is sized to
                // that row count so that index i matches row i.
                if (sendDataSet != null & sendDataSet.Tables[0].Rows.Count>0)
                {
                    sendWinList.status = "0";
                    sendWinList.message = "Success";
                    sendWinList.list = new playWin[sendDataSet.Tables[0].Rows.Count];

                    for (int i=0; i< sendDataSet.Tables[0].Rows.Count; i++) {

                        playWin sendWin = new playWin();
                        // Columns are read by the names written here, for example VSYSDATE into
                        // date and SERVICE_ID into serviceId; ToString turns a DBNull into an
                        // empty string.
                        sendWin.msisdn = sendDataSet.Tables[0].Rows[i]["msisdn"].ToString();
                        sendWin.date = sendDataSet.Tables[0].Rows[i]["VSYSDATE"].ToString();
                        sendWin.status = sendDataSet.Tables[0].Rows[i]["STATUS"].ToString();
                        sendWin.errCode = sendDataSet.Tables[0].Rows[i]["ERR_CODE"].ToString();
                        sendWin.errMsg = sendDataSet.Tables[0].Rows[i]["ERR_MSG"].ToString();
                        sendWin.money = sendDataSet.Tables[0].Rows[i]["MONEY"].ToString();
                        sendWin.transCode = sendDataSet.Tables[0].Rows[i]["TRANSCODE"].ToString();
                        sendWin.transDate = sendDataSet.Tables[0].Rows[i]["TRANSDATE"].ToString();
                        sendWin.transAmount = sendDataSet.Tables[0].Rows[i]["TRANSAMOUNT"].ToString();
                        sendWin.transFee = sendDataSet.Tables[0].Rows[i]["TRANSFEE"].ToString();
                        sendWin.serviceId = sendDataSet.Tables[0].Rows[i]["SERVICE_ID"].ToString();

                        sendWinList.list[i] = sendWin;

                    }


                } else{
                    // An empty result is reported as status 1 "No data", with the list left unset.
                    sendWinList.status = "1";
                    sendWinList.message = "No data";
                }

            }catch (Exception rr) {
                // Because status 0 is set before the copy loop, an exception thrown while copying
                // returns status 0 with a partly filled list; an earlier exception returns -1.
                logger.Info("Err:" + rr.ToString());
            }
            logger.Info("Responase to web: " + sendWinList.ToString());
            return Ok(sendWinList);
        }


    }

}
