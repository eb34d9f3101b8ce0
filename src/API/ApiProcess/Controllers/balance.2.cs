using System.Net.Http;

using Microsoft.AspNetCore.Mvc;


using System.Xml.Serialization;
using System.Xml.XPath;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;


using log4net;
using log4net.Config;


namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
    }
}
