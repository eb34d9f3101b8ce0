/*
 * Partial ASP.NET Core API controller whose actions are reached at api/newsWeb/{action}/data and
 * which keeps the injected in-memory cache on the instance.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using log4net.Config;
using CommonObj;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Text.Json;

using static System.IO.File;
using static System.Environment;
using Newtonsoft.Json.Linq;
using System.Net.Http;


namespace ApiProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class newsWeb : ControllerBase
    {
        /// <summary>
        /// ASP.NET Core resolves the IMemoryCache argument from the service container each time it
        /// creates the controller for a request.
        /// </summary>
        public newsWeb(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }

    }
}
