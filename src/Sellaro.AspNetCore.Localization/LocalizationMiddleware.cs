using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Sellaro.Caching;
using Sellaro.Localization;
using System;
using System.Threading.Tasks;

namespace Sellaro.AspNetCore.Localization
{
    /// <summary>
    /// Localization middleware
    /// </summary>
    public class LocalizationMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger<LocalizationMiddleware> _logger;
        private readonly IStringLocalizerFactory _stringLocalizerFactory;
        private readonly IDistributedCache _distributedCache;
        private LocalizationOptions _options;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="next">request delegate</param>
        /// <param name="options">options</param>
        /// <param name="logger">logger</param>
        /// <param name="stringLocalizerFactory">string localizer factory</param>
        /// <param name="distributedCache">distributed cache</param>
        public LocalizationMiddleware(
            RequestDelegate next, 
            IOptionsMonitor<LocalizationOptions> options, 
            ILogger<LocalizationMiddleware> logger,
            IStringLocalizerFactory stringLocalizerFactory,
            IDistributedCache distributedCache)
        {
            if (next == null)
            {
                throw new ArgumentNullException(nameof(next));
            }
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            _next = next;
            _logger = logger;
            _stringLocalizerFactory = stringLocalizerFactory;
            _distributedCache = distributedCache;
            _options= options.CurrentValue;
        }

        /// <summary>
        /// Localization middleware, reloads the string localizer factory when the reload cache key is missing, then sets the key again for one minute.
        /// </summary>
        /// <param name="context">http request context</param>
        public async Task Invoke(HttpContext context)
        {
            _logger.LogDebug("invoke");

            // Reload exists only on the concrete StringLocalizerFactory; any other
            // IStringLocalizerFactory skips reloading and goes straight to the next delegate.
            var stringLocalizerFactory = _stringLocalizerFactory as StringLocalizerFactory;

            if (stringLocalizerFactory != null) // reload localize store if reloading key does not exist 
            {
                _logger.LogDebug("detect cache existing...");             
                // The key lives in the shared distributed cache, so one reload suppresses reloads
                // on every instance using that cache. Get and Set are separate calls, so
                // concurrent requests may each reload before the key is written.
                if(_distributedCache.Get<string>("DebugLocalizationMiddleware_cache") == null) // reload localizer
                {                    
                    _logger.LogDebug("stringLocalizerFactory reloading...");             
                    stringLocalizerFactory.Reload();                    
                    _logger.LogDebug("stringLocalizerFactory reloaded...");
                    // Only the key's presence is checked, never the timestamp. It is written after
                    // Reload returns, so if Reload throws, the next request retries.
                    _distributedCache.Set("DebugLocalizationMiddleware_cache", DateTime.Now.ToString(), TimeSpan.FromMinutes(1));
                    _logger.LogDebug("updated cache");
                }
            }
            
            // Runs on every request, whether or not a reload happened.
            await _next.Invoke(context);
        }
    }
}
