/*
 * Updates one record through balanceDataAccess.blistSubFileUpdate from a JSON request body. Fields
 * are read by name and empty ones replaced by defaults. A redisConnection shared between requests
 * through memoryCache under the key "redis" is then fetched, created or reconnected, and the
 * caller's token is checked with CommonFunction.checkToken. Only after the token passes does the
 * database call run, and its first row's status and msg become the reply. Every path answers HTTP
 * 200, so callers must read responseCode: "35" for a rejected token, "-2" for a Redis or exception
 * failure, "-1" when no row comes back.
 */
using System;
using Newtonsoft.Json.Linq;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using CommonObj.common;
using CommonObj.model;
using ResfullApi.Models.balance;
using System.Data;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers {
  public partial class balance : ControllerBase {
    public IActionResult listSubFileUpdate ([FromBody] object sendData) {
      logger.Info ("New request income listSubFileUpdate :" + maskRequestToken (sendData));
      // The response starts as -1 / "Err unknow" so any path that never overwrites it reports an
      // unknown error.
      CommonObj.model.Response rp = new CommonObj.model.Response ();
      rp.responseCode = "-1";
      rp.responseMessage = "Err unknow";
      try {

        // sendData is bound as a plain object, so its text is parsed again to read fields by name;
        // a body that is not a JSON object throws here and ends in the catch with -2.
        JObject jsonObject = JObject.Parse (sendData.ToString ());
        var id = Convert.ToString (jsonObject["id"]);
        var code = Convert.ToString (jsonObject["code"]);
        var name = Convert.ToString (jsonObject["name"]);
        var subId = Convert.ToString (jsonObject["subId"]);
        var status = Convert.ToString (jsonObject["status"]);
        var note = Convert.ToString (jsonObject["note"]);
        var type = Convert.ToString (jsonObject["type"]);
        var users = Convert.ToString (jsonObject["users"]);

        // Missing or empty fields become the sentinel "-1" for the database call, except subId,
        // which defaults to "1"; token and channel get no default.
        if (string.IsNullOrEmpty (id)) id = "-1";
        if (string.IsNullOrEmpty (code)) code = "-1";
        if (string.IsNullOrEmpty (name)) name = "-1";
        if (string.IsNullOrEmpty (subId)) subId = "1";
        if (string.IsNullOrEmpty (note)) note = "-1";
        if (string.IsNullOrEmpty (type)) type = "-1";
        if (string.IsNullOrEmpty (status)) status = "-1";
        if (string.IsNullOrEmpty (users)) users = "-1";

        var token = Convert.ToString (jsonObject["token"]);
        var channel = Convert.ToString (jsonObject["channel"]);
        var language = Convert.ToString (jsonObject["language"]);
        if (string.IsNullOrEmpty (language)) language = "-1";

        var redisIp = ResfullApi.Models.Common.GetValuesAppSetting ("webConfig", "RedisIp");
        var redisPort = ResfullApi.Models.Common.GetValuesAppSetting ("webConfig", "RedisPort");
        var redisPass = ResfullApi.Models.Common.GetValuesAppSetting ("webConfig", "RedisPass");

        var clientIp = HttpContext.Connection.RemoteIpAddress.ToString ();
        //get ip access api
        redisConnection redis;
        // TryGetValue leaves redis null when the entry is absent or has expired, for example after
        // two idle minutes under the sliding expiration set below.
        memoryCache.TryGetValue ("redis", out redis);

        if (redis == null) {
          var cacheEntryOptions = new MemoryCacheEntryOptions ()
            .SetAbsoluteExpiration (DateTime.Now.AddMonths (12))
            .SetPriority (CacheItemPriority.High)
            .SetSlidingExpiration (TimeSpan.FromMinutes (2))
            .SetSize (1024);
          redis = new redisConnection (redisIp, redisPort, redisPass);
          // The result of this first connet is not checked here; the isConnet test below gives one
          // more attempt and ends the request with -2 if that fails too.
          redis.connet ();
          memoryCache.Set ("redis", redis, cacheEntryOptions);
        }

        if (!redis.isConnet ()) {
          if (!redis.connet ()) {
            logger.Info ("Connect to redis false");
            rp.responseCode = "-2";
            rp.responseMessage = "System Update";
            logger.Info ("confirmTicket response : " + rp.ToString ());
            return Ok (rp);
          } else {
            var cacheEntryOptions = new MemoryCacheEntryOptions ()
              .SetAbsoluteExpiration (DateTime.Now.AddMonths (12))
              .SetPriority (CacheItemPriority.High)
              .SetSlidingExpiration (TimeSpan.FromMinutes (2))
              .SetSize (1024);
            // Setting the entry again after a successful reconnect refreshes its expiration.
            memoryCache.Set ("redis", redis, cacheEntryOptions);
          }
        }

        tokenObj tokenObj = null;

        if (!CommonFunction.checkToken (clientIp, token, channel, redis, logger, ref tokenObj)) {
          logger.Info ("Authen token false");
          rp.responseCode = "35";
          rp.responseMessage = CommonFunction.getErrCodeObjFromRedis (redis, channel, rp.responseCode, language);
          logger.Info ("confirmTicket response : " + rp.ToString ());
          return Ok (rp);
        }
        // The argument order differs from the parsing order: note comes before users, then type
        // and status.
        DataSet ds = balanceDataAccess.blistSubFileUpdate (id, code, name, subId, note, users, type, status);
        logger.Info ("Call database blistSubFileUpdate success:");
        if (ds != null && ds.Tables[0].Rows.Count > 0) {
          logger.Info ("Call database success blistSubFileUpdate not null");
          rp.responseCode = ds.Tables[0].Rows[0]["status"].ToString ();
          rp.responseMessage = ds.Tables[0].Rows[0]["msg"].ToString ();

        } else {
          logger.Info ("Call database success blistSubFileUpdate is null");
          rp.responseCode = "-1";
          rp.responseMessage = "Err unknow";
        }
      } catch (Exception ex) {
        logger.Info ("exception: " + ex.ToString ());
        rp.responseCode = "-2";
        rp.responseMessage = "System upgrade";
      }
      logger.Info ("Responase to web: " + rp.ToString ());
      return Ok (rp);
    }
  }

}
