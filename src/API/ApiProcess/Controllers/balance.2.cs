using System.Net.Http;

using Microsoft.AspNetCore.Mvc;


using System.Xml.Serialization;
using System.Xml.XPath;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;


using log4net;
using log4net.Config;

using CommonSets;
using CommonObj.DS_ASNA;
using CommonObj.Auth;

namespace ApiProcess.Controllers
{
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public class balance : ControllerBase
    {
    }
}
