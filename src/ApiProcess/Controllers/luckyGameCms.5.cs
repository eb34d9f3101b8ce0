using System.Security.Cryptography;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using CommonService;
using ApiProcess.Models;
using CommonObj;
using CommonObj.luckyGameCms;

namespace ApiProcess.Controllers
{
	public partial class luckyGameCms : ControllerBase
	{
	}
}
