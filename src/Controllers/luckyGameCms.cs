/*
 * Sets up a controller routed as api/luckyGameCms/{action}/data that keeps an injected memory
 * cache for its actions.
 */
using CommonObj;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;


namespace ApiProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class luckyGameCms : ControllerBase
    {

       
        /// <summary>
        /// ASP.NET Core dependency injection supplies the cache when it builds the controller.
        /// </summary>
        public luckyGameCms(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }
     
    }
}
