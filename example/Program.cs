/*
 * Minimal web app that answers each path segment with its localized text from JSON files under
 * Resources.
 */
using Microsoft.Extensions.Localization;
using Sellaro.Localization;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddDistributedMemoryCache()
    .Configure<LocalizationOptions>(o => o.ResourcesPath = "Resources")
    .AddSingleton<IStringLocalizerFactory, StringLocalizerFactory>();
var app = builder.Build();
app.UseRequestLocalization("en", "fr");
app.UseSellaroLocalization();
// Text comes from Resources/{culture}/Strings.json, and unknown names come back unchanged.
app.MapGet("/{name}", (string name, IStringLocalizerFactory factory) => factory.Create("Strings", null)[name].Value);
app.Run();
