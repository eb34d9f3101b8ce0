using log4net;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;

namespace ApiProcess.Controllers
{
    public partial class balance : ControllerBase
    {
    }
}
