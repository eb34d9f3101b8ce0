using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using CommonObj.DBObject;
using CommonObj.ProcessObject;

using ApiProcessToken.Controllers;

namespace ApiProcess.Controllers
{
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public class balance : ControllerBase
    {
        
    }
}
