using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Utilities;
using Providers;

namespace ApiProcess.Controllers
{
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public class balance : ControllerBase
    {
    }
}
