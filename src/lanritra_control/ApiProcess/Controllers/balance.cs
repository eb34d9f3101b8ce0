using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;


using ApiProcessToken.Controllers;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
        
    }
}
