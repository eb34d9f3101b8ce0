using log4net;
using Microsoft.AspNetCore.Mvc;
using System.Data.Common;
using System.Security.Cryptography;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Serialization;
using ApiProcessToken.Models;

namespace ApiProcess.Controllers
{
    public partial class userApi : ControllerBase
    {
    }
}
