using Microsoft.AspNetCore.Mvc;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using CommonObj;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
    }
}
