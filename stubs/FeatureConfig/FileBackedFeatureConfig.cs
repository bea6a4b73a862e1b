// Stand-in for the feature config library: fetches "feature-configs/<channel>/<name>.json" through the file
// provider, keeps a copy in the cache folder, and answers from the copy between refreshes or when the fetch fails.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FeatureConfig.Abstractions;
using Newtonsoft.Json.Linq;
using NLog;

namespace FeatureConfig
{
    internal class FileBackedFeatureConfig : IFeatureConfig
    {
        private readonly string _configName;
        private readonly IFileProvider _fileProvider;
        private readonly string _cacheFolder;
        private readonly TimeSpan _refreshTimeSpan;
        private readonly Logger _logger;
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private string _channel;
        private JObject _values;
        private DateTime _loadedAtUtc;

        public FileBackedFeatureConfig(string configName, string channel, IFileProvider fileProvider, string cacheFolder,
            TimeSpan refreshTimeSpan, Logger logger)
        {
            _configName = configName;
            _channel = channel;
            _fileProvider = fileProvider;
            _cacheFolder = cacheFolder;
            _refreshTimeSpan = refreshTimeSpan;
            _logger = logger;
        }

        public void UpdateChannel(string channel)
        {
            _lock.Wait();
            try
            {
                _logger.Info($"Feature config {_configName}: channel {_channel} -> {channel}");
                _channel = channel;
                _values = null;
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task<T> GetValue<T>(string key, T defaultValue)
        {
            var values = await LoadValues(false).ConfigureAwait(false);
            var token = values[key];
            if (token == null || token.Type == JTokenType.Null)
            {
                return defaultValue;
            }

            try
            {
                return token.ToObject<T>();
            }
            catch (Exception e)
            {
                _logger.Warn($"Feature config {_configName}: value of {key} is not a {typeof(T).Name}: {e.Message}");
                return defaultValue;
            }
        }

        public Task Refresh()
        {
            return LoadValues(true);
        }

        private async Task<JObject> LoadValues(bool force)
        {
            await _lock.WaitAsync().ConfigureAwait(false);
            try
            {
                var now = DateTime.UtcNow;
                if (!force && _values != null && now - _loadedAtUtc < _refreshTimeSpan)
                {
                    return _values;
                }

                var cachePath = Path.Combine(_cacheFolder, _channel ?? string.Empty, _configName + ".json");
                if (!force && _values == null && File.Exists(cachePath) && now - File.GetLastWriteTimeUtc(cachePath) < _refreshTimeSpan)
                {
                    _values = ReadCache(cachePath) ?? new JObject();
                    _loadedAtUtc = File.GetLastWriteTimeUtc(cachePath);
                    _logger.Debug($"Feature config {_configName}: read from cache {cachePath}");
                    return _values;
                }

                try
                {
                    var content = await _fileProvider.GetFileAsync($"feature-configs/{_channel}/{_configName}.json").ConfigureAwait(false);
                    var values = JObject.Parse(content);
                    Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                    File.WriteAllText(cachePath, values.ToString());
                    _values = values;
                    _logger.Info($"Feature config {_configName}: fetched for channel {_channel}");
                }
                catch (Exception e)
                {
                    _logger.Warn($"Feature config {_configName}: fetch failed ({e.Message}), using the cached copy");
                    _values ??= ReadCache(cachePath) ?? new JObject();
                }

                _loadedAtUtc = now;
                return _values;
            }
            finally
            {
                _lock.Release();
            }
        }

        private JObject ReadCache(string cachePath)
        {
            try
            {
                return File.Exists(cachePath) ? JObject.Parse(File.ReadAllText(cachePath)) : null;
            }
            catch (Exception e)
            {
                _logger.Warn($"Feature config {_configName}: cache {cachePath} unreadable: {e.Message}");
                return null;
            }
        }
    }
}
