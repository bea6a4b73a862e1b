// Stand-in for the Windows registry: key/value pairs kept in one JSON file (registry.json in the stand-in state folder).
using System;
using System.Collections.Generic;
using System.IO;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Win32
{
    public static class Registry
    {
        private static readonly object Sync = new object();
        private static readonly ILog Logger = LogProvider.GetLogger("RegistryStandIn");

        // LORBEREL_STUB_DIR (if set) is the folder of every stand-in state file.
        public static string StateFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("LORBEREL_STUB_DIR");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "stubs")
                    : folder;
            }
        }

        public static string FilePath => Path.Combine(StateFolder, "registry.json");

        // As the real one: null when the key is absent, defaultValue when only the value is.
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            lock (Sync)
            {
                // Any keyName is accepted as a key here. The real Registry throws
                // ArgumentException when keyName does not start with a valid root key name.
                var keys = Load();
                object result;
                if (!keys.TryGetValue(keyName, out var values))
                {
                    result = null;
                }
                else
                {
                    result = values.TryGetValue(valueName ?? string.Empty, out var value) ? ToValue(value) : defaultValue;
                }

                Logger.Debug($"GetValue(\"{keyName}\", \"{valueName}\") = {result ?? "null"}");
                return result;
            }
        }

        public static void SetValue(string keyName, string valueName, object value)
        {
            Logger.Info($"SetValue(\"{keyName}\", \"{valueName}\", {value})");
            lock (Sync)
            {
                var keys = Load();
                if (!keys.TryGetValue(keyName, out var values))
                {
                    values = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
                    keys[keyName] = values;
                }

                // A null value is stored as JSON null here. The real Registry.SetValue throws
                // ArgumentNullException for a null value.
                values[valueName ?? string.Empty] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                var file = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonConvert.SerializeObject(keys, Formatting.Indented));
            }
        }

        // Whole numbers come back as int (REG_DWORD), as callers cast them.
        private static object ToValue(JToken token) =>
            token.Type == JTokenType.Integer ? token.Value<int>() : token.ToObject<object>();

        private static Dictionary<string, Dictionary<string, JToken>> Load()
        {
            var file = FilePath;
            var keys = File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, JToken>>>(File.ReadAllText(file))
                : null;
            var result = new Dictionary<string, Dictionary<string, JToken>>(StringComparer.OrdinalIgnoreCase);
            foreach (var key in keys ?? new Dictionary<string, Dictionary<string, JToken>>())
            {
                result[key.Key] = new Dictionary<string, JToken>(key.Value, StringComparer.OrdinalIgnoreCase);
            }

            return result;
        }
    }
}
