using Sellaro.AspNetCore.Localization;

namespace Microsoft.AspNetCore.Builder
{
    /// <summary>
    /// localization extensions
    /// </summary>
    public static class LocalizationExtensions
    {
        /// <summary>
        /// Use localization middleware
        /// </summary>
        /// <param name="app">application builder</param>
        /// <returns>application builder</returns>
        public static IApplicationBuilder UseSellaroLocalization(this IApplicationBuilder app)
        {
            // UseMiddleware creates one instance for the app, so register this before anything
            // that reads localized strings.
            return app.UseMiddleware<LocalizationMiddleware>();
        }
    }
}
