#pragma warning disable 1591

namespace ApiProcess.Controllers
{
    using log4net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using CommonObj;
    
    public partial class balance : ControllerBase
    {
    }
}
