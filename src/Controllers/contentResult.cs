/*
 * Defines the JSON envelope the operator API returns, plus a filter that disables caching. content
 * turns a numeric code into that envelope. contentResult serializes itself with Newtonsoft and
 * writes the result as JSON. NoCacheAttribute sets its headers just before an action's result
 * runs.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;

namespace ApiProcess.Controllers
{
    // Tells the client and any proxy not to keep the answer.
    public class NoCacheAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// This runs before the result writes its body, so the headers are in place in time.
        /// </summary>
        public override void OnResultExecuting(ResultExecutingContext context)
        {
            context.HttpContext.Response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate";
            context.HttpContext.Response.Headers["Pragma"] = "no-cache";
            // An invalid Expires value such as "-1" is treated by HTTP caches as already expired.
            context.HttpContext.Response.Headers["Expires"] = "-1";
            base.OnResultExecuting(context);
        }
    }

    // The operator API's answer: {success, code, message, data} as JSON.
    public class contentResult : ActionResult
    {
        [JsonProperty("success")]
        public bool success { get; set; }
        [JsonProperty("code")]
        public string code { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("data")]
        public object data { get; set; }

        /// <summary>
        /// Builds the envelope with data set to null.
        /// </summary>
        public contentResult(bool success, string code, string message) : this(success, code, message, null) { }

        public contentResult(bool success, string code, string message, object data)
        {
            this.success = success;
            this.code = code;
            this.message = message;
            this.data = data;
        }

        public override System.Threading.Tasks.Task ExecuteResultAsync(ActionContext context)
        {
            // The status is always 200; success and code carry the outcome. The JsonProperty names
            // become the keys of the body.
            return new ContentResult { Content = JsonConvert.SerializeObject(this), ContentType = "application/json", StatusCode = 200 }.ExecuteResultAsync(context);
        }
    }

    public class content
    {
        private readonly int code;
        private readonly string message;
        private readonly object data;

        public content(int code, string message, object data)
        {
            this.code = code;
            this.message = message;
            this.data = data;
        }

        public ActionResult get()
        {
            // Only code 1 counts as success. The format pads to four digits: 1 gives "0001", 35
            // gives "0035", and -2 gives "-0002".
            return new contentResult(code == 1, code.ToString("0000"), message, data);
        }
    }
}
