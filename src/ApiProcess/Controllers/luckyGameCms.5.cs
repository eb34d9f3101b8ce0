using System.Security.Cryptography;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using ApiProcess.Models;
using CommonObj;

namespace ApiProcess.Controllers
{
	public partial class luckyGameCms : ControllerBase
	{
	}
}
