using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;

namespace ApiProcess.Controllers
{
    public partial class subApi : ControllerBase
    {
    }
}
