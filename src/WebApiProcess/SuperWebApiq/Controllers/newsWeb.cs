using System;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using log4net.Config;
using CommonObj.newsCollectObj;
using CommonObj;
using CommonObj._bizObj;
using CommonObj.tokenObj;
using static CommonObj.extMethod.extMethod;
using static CommonObj.extMethod.extMethodJson;
using static CommonObj.extMethod.extMethod4data;
using CommonObj.coreObj;
using CommonObj.otherObj;
using CommonObj.DevDb;
using System.Xml.Serialization;
using static Dev.commClaList;
using static CommonObj.extData4Json.extBaseConfig;
using static CommonObj.extMethod.extMethod_com;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Text.Json;

using CommonObj.otherObj.webReq;
using CommonObj.WebFactory.svr;
using static CommonObj.otherObj.askActType;
using CommonObj.tokenObj.processToken;
using static System.IO.File;
using static System.Environment;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using CommonObj.WebFactory.testWebInstance;
using static CommonObj.WebFactory.testWebInstance.testWebMagController;
using static CommonObj.otherObj.webReq.sendXmodel;


namespace ApiProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class newsWeb : ControllerBase
    {
        private IMemoryCache memoryCache;
        public newsWeb(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }

    }
}
