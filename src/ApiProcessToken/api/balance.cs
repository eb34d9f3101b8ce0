using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
    }
}
