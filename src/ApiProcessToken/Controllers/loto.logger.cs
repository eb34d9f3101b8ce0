/*
 * Holds one static log4net logger, named after the loto type, that the actions of this partial
 * controller write their request, response and error lines to.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using log4net;
using System.Net.Http;
using Microsoft.Extensions.Configuration;
using System.Net.NetworkInformation;
using Microsoft.Extensions.Hosting;

using Oracle.ManagedDataAccess.Client;

namespace ApiProcessToken.Controllers
{
    public partial class loto : ControllerBase
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(loto));
    }
}
