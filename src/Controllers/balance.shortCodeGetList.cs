/*
 * Handles a POST that returns id/name pairs from a short-code lookup filtered by type and user. It
 * follows the same sequence as the other balance actions: parse the JSON body, reuse or create the
 * Redis connection cached under "redis", validate the token, then query. Every result is sent with
 * HTTP 200, and responseCode ("0", "35" or "-2") tells success from failure.
 */
using CommonObj.common;

using Microsoft.Extensions.Caching.Memory;
using System;
using Microsoft.AspNetCore.Mvc;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonObj.model;
using System.Data;
namespace ApiProcess.Controllers
{
	public partial class balance : ControllerBase
	{
		[HttpPost]
		public IActionResult shortCodeGetList([FromBody] Object sendData)
		{
			logger.Info("New request income shortCodeGetList :" + maskRequestToken(sendData));
			Models.balance.shortCodeList response = new Models.balance.shortCodeList();
			response.responseCode = "-1";
			response.responseMessage = "Err unknow";
			try
			{


				dynamic obj_object = JObject.Parse(sendData.ToString());
				string token = Convert.ToString(obj_object["token"]);
				string msisdn = Convert.ToString(obj_object["users"]);
				string type = Convert.ToString(obj_object["type"]);
				// Only users and language get the "-1" default; an empty type is passed to the
				// query as an empty string.
				if (String.IsNullOrEmpty(msisdn)) msisdn = "-1";
				string channel = Convert.ToString(obj_object["channel"]);
				string language = Convert.ToString(obj_object["language"]);
				if (String.IsNullOrEmpty(language))
					language = "-1";


				string ip = "";
				string port = "";
				string pass = "";

				ip = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisIp");
				   port = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPort");
				   pass = ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "RedisPass");


				  string clientIp = this.HttpContext.Connection.RemoteIpAddress.ToString();

				redisConnection redis;
				// The connection lives in the shared memory cache, so an existing connection is
				// reused rather than opened on each request.
				this.memoryCache.TryGetValue("redis", out redis);
				if (redis == null) { // Không tìm thấy key 

					var cacheEntryOptions = new MemoryCacheEntryOptions()
				.SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
				.SetPriority(CacheItemPriority.High)
				.SetSlidingExpiration(TimeSpan.FromMinutes(2))
				.SetSize(1024);
					redis = new redisConnection(ip, port, pass);
					redis.connet();
					this.memoryCache.Set("redis", redis, cacheEntryOptions);
				}

				// A dead connection gets one reconnect attempt; on success it is cached again with
				// fresh expirations, on failure the request ends with "-2".
				if (!redis.isConnet()) {
					if (!redis.connet()) {
						logger.Info("Connect to redis false");
						response.responseCode = "-2";
						response.responseMessage =  "System Update";
						logger.Info("confirmTicket response : " + response.ToString());
						return Ok(response);
					} else {
						var cacheEntryOptions = new MemoryCacheEntryOptions()
	 .SetAbsoluteExpiration(DateTime.Now.AddMonths(12))
	 .SetPriority(CacheItemPriority.High)
	 .SetSlidingExpiration(TimeSpan.FromMinutes(2))
	 .SetSize(1024);

						this.memoryCache.Set("redis", redis, cacheEntryOptions);
					}
				}

				tokenObj tokenObj = null;
				// A rejected token ends the request with code "35" and a message looked up from
				// Redis for the channel and language.
				if (!CommonFunction.checkToken(clientIp, token, channel, redis, logger, ref tokenObj)) {
					logger.Info("Authen token false");
					response.responseCode = "35";
					response.responseMessage = CommonFunction.getErrCodeObjFromRedis(redis, channel, response.responseCode, language);
					logger.Info("confirmTicket response : " + response.ToString());
					return Ok(response);
				}


				DataSet data = ResfullApi.Models.balance.balanceDataAccess.sortCodeGetList(type, msisdn);
				logger.Info("Call database shortCodeGetList success:");
				// Success is set before the rows are inspected, so an empty result still answers
				// "0" with list left unset.
				response.responseCode = "0";
				response.responseMessage = "Success";
				if (data != null & data.Tables[0].Rows.Count > 0) {
					response.list = new Models.balance.shortCodeObj[data.Tables[0].Rows.Count];
					// The array is filled in row order, one shortCodeObj per row of the first
					// table, with id and name copied as strings.
					for (int i = 0; i < data.Tables[0].Rows.Count; i++) {
						Models.balance.shortCodeObj shortCodeObj = new Models.balance.shortCodeObj();
						shortCodeObj.id = data.Tables[0].Rows[i]["id"].ToString();
						shortCodeObj.name = data.Tables[0].Rows[i]["name"].ToString();
						response.list[i] = shortCodeObj;
					}
				}

			} catch (Exception e) {
				// Errors from parsing, Redis, the token check or the query all end here as "-2".
				logger.Info("exception: " + e.ToString());
				response.responseCode = "-2";
				response.responseMessage = "System upgrade";

			}
			logger.Info("Responase to web: " + response.ToString());
			return Ok(response);

		}
	}

}
