using Oracle.ManagedDataAccess.Client;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using ApiProcess.Models;

namespace ApiProcess.Controllers
{
    /// <summary>
    /// 餘額更正
    /// </summary>
    public partial class balance : ControllerBase
    {
    }
}
