using log4net;
using Microsoft.AspNetCore.Mvc;
using System.Data.Common;
using System.Security.Cryptography;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using Oracle.ManagedDataAccess.Client;
using SecurityDB;
using System.Xml.Serialization;
using ApiProcessToken.Models;

namespace ApiProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class userApi : ControllerBase
    {
    }
}
