  using Microsoft.AspNetCore.Mvc;
  using Microsoft.Extensions.Configuration;
  using System.Security.Cryptography;
  using System.Security.Cryptography.X509Certificates;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using log4net;
  using log4net.Config;
  using CommonObj;


  namespace ApiProcess.Controllers

{
      public partial class balance : ControllerBase
      {
}
}
