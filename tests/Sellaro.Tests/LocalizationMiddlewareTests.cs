/*
 * Checks that localized text stays as first loaded across requests, even after the JSON file is
 * rewritten. It picks up the new file only once a distributed cache entry is removed. A temporary
 * fr folder holds the file, and the factory is wired to it through LocalizationOptions.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Sellaro.Localization;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Sellaro.Tests
{
    public class LocalizationMiddlewareTests
    {
        [Fact]
        public async Task RequestReloadsWhenKeyIsMissing()
        {
            var path = Directory.CreateTempSubdirectory().FullName;
            var file = Directory.CreateDirectory(path + "/fr").FullName + "/S.json";
            File.WriteAllText(file, "{\"Hi\":\"Salut {0}\"}");
            // Set before any lookup so that the path resolves to the fr folder.
            CultureInfo.CurrentUICulture = new CultureInfo("fr");
            var services = new ServiceCollection().AddLogging().AddDistributedMemoryCache()
                .Configure<LocalizationOptions>(o => o.ResourcesPath = path)
                .AddSingleton<IStringLocalizerFactory, StringLocalizerFactory>().BuildServiceProvider();
            var app = new ApplicationBuilder(services).UseSellaroLocalization().Build();
            var localizer = services.GetService<IStringLocalizerFactory>().Create("S", null);
            await app(new DefaultHttpContext());
            Assert.Equal("Salut Ann", localizer["Hi", "Ann"]);
            Assert.True(localizer["Bye"].ResourceNotFound);
            // Rewriting the file alone must not change what the localizer returns.
            File.WriteAllText(file, "{\"Hi\":\"Allo\"}");
            await app(new DefaultHttpContext());
            // The text loaded first still answers after another request.
            Assert.Equal("Salut {0}", localizer["Hi"]);
            // With this entry gone from the distributed cache, the next request is expected to
            // bring in the rewritten text.
            services.GetService<IDistributedCache>().Remove("DebugLocalizationMiddleware_cache");
            await app(new DefaultHttpContext());
            Assert.Equal("Allo", localizer["Hi"]);
        }
    }
}
