/*
 * Serves localized strings from per-culture JSON files and keeps each parsed file in memory until
 * Reload clears them. Each localizer holds a delegate that builds the file path from the current
 * UI culture on every lookup, then takes that file's map from the shared dictionary or loads it.
 * One localizer therefore follows culture changes, and every localizer sees a reload.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Sellaro.Localization
{
    /// <summary>
    /// String localizer factory over JSON files {ResourcesPath}/{culture}/{base name}.json
    /// </summary>
    public class StringLocalizerFactory : IStringLocalizerFactory
    {
        private readonly string _resourcesPath;
        /// <summary>
        /// Keyed by full file path, so each culture and base name pair is parsed once and then
        /// shared by every localizer.
        /// </summary>
        private readonly ConcurrentDictionary<string, Dictionary<string, string>> _strings = new();

        /// <summary>
        /// constructor
        /// </summary>
        public StringLocalizerFactory(IOptions<LocalizationOptions> options)
        {
            _resourcesPath = options.Value.ResourcesPath;
        }

        /// <inheritdoc />
        public IStringLocalizer Create(Type resourceSource)
        {
            // Only the simple type name is used, so types with the same name in different
            // namespaces share one file.
            return Create(resourceSource.Name, null);
        }

        /// <inheritdoc />
        public IStringLocalizer Create(string baseName, string location)
        {
            // With ResourcesPath "Resources", culture "fr" and base "Strings", this reads
            // Resources/fr/Strings.json. A missing file is kept as an empty map, so a file added
            // later is only read after Reload.
            return new StringLocalizer(() => _strings.GetOrAdd(
                Path.Combine(_resourcesPath, CultureInfo.CurrentUICulture.Name, baseName + ".json"),
                path => File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new()));
        }

        /// <summary>
        /// Drops the kept strings, so the next lookup reads the files again
        /// </summary>
        public void Reload()
        {
            _strings.Clear();
        }
    }

    /// <summary>
    /// String localizer of the current UI culture's strings
    /// </summary>
    public class StringLocalizer : IStringLocalizer
    {
        private readonly Func<Dictionary<string, string>> _strings;

        internal StringLocalizer(Func<Dictionary<string, string>> strings)
        {
            _strings = strings;
        }

        /// <inheritdoc />
        public LocalizedString this[string name]
        {
            get
            {
                var text = _strings().GetValueOrDefault(name);
                // A missing key yields the name itself as the value, with ResourceNotFound set.
                return new LocalizedString(name, text ?? name, text == null);
            }
        }

        /// <inheritdoc />
        public LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                var text = this[name];
                // "Salut {0}" with "Ann" gives "Salut Ann". A missing name is itself used as the
                // format string.
                return new LocalizedString(name, string.Format(text, arguments), text.ResourceNotFound);
            }
        }

        /// <inheritdoc />
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            // includeParentCultures is ignored: only the current culture's file is listed.
            return _strings().Select(pair => new LocalizedString(pair.Key, pair.Value));
        }
    }
}
