#pragma warning disable 1591

namespace ApiProcess.Controllers
{
    using log4net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using CommonObj;
    
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public class balance : ControllerBase
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(balance));
    }
}
