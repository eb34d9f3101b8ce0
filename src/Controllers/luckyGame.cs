/*
 * ASP.NET Core API controller routed as api/luckyGame/{action}/data, keeping a dependency-injected
 * in-memory cache for its actions.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;

namespace ApiProcess.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]/data")]
    public partial class luckyGame : ControllerBase
    {
        private readonly IMemoryCache memoryCache;
        /// <summary>
        /// The cache is supplied by dependency injection and stored once in a readonly field.
        /// </summary>
        public luckyGame(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }
    }
}
