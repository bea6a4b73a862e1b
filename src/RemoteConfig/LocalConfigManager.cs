/*
 * Saves a configuration dictionary as a JSON file and reads it back. A missing file, a null JSON
 * value or malformed JSON are all turned into an IOException, so the caller can catch one
 * exception type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace LorbeRel.Service.RemoteConfig
{
    /// <summary>
    /// Keeps the last remote config as JSON in remote.json under CommonApplicationData\LorbeRel.
    /// </summary>
    public sealed class LocalConfigManager : ILocalConfigManager
    {
        private readonly string _file;
        private readonly JsonSerializer _serializer;

        public LocalConfigManager()
        {
            _file = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "LorbeRel",
                "remote.json");
            _serializer = new JsonSerializer();
        }

        public void Write(ConfigResponse entity)
        {
            EnsureDirectoryExists(Path.GetDirectoryName(_file));
            // CreateText truncates any existing file, so each write fully replaces the previous
            // one. Only the dictionary is written, not the ConfigResponse wrapper, which is why
            // reading deserializes a plain dictionary.
            using (var stream = File.CreateText(_file))
            {
                _serializer.Serialize(stream, entity.Configuration);
            }
        }

        public ConfigResponse GetLocalConfig()
        {
            if (!File.Exists(_file))
            {
                throw new IOException("Cache file is not found");
            }

            using (var sw = File.OpenText(_file))
            using (var reader = new JsonTextReader(sw))
            {
                try
                {
                    // A file holding the JSON literal null deserializes to null, which is reported
                    // as an empty cache file.
                    var configuration = _serializer.Deserialize<Dictionary<string, string>>(reader);
                    if (configuration == null)
                    {
                        throw new IOException("Cache file is empty");
                    }

                    return new ConfigResponse { Configuration = configuration };
                }
                catch (JsonException ex)
                {
                    // Malformed JSON surfaces as a Newtonsoft JsonException and is rewrapped with
                    // the original as inner exception.
                    throw new IOException("Failed to load entities from cache", ex);
                }
            }
        }

        private static void EnsureDirectoryExists(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
    }
}
