using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CommonObj;
using System.Runtime;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
    }
}
