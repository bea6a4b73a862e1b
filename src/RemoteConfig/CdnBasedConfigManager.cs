/*
 * Answers key lookups from a string dictionary that is downloaded, stamped with its retrieval
 * time, saved to a local file and held in memory for a duration the dictionary itself can set. If
 * the download fails or is empty, the saved local copy is used, and failing that an empty
 * dictionary, so GetValue returns the caller's default. An async lock serialises cache checks so
 * only one fetch runs when the cache is empty.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Concurrency;


namespace LorbeRel.Service.RemoteConfig
{
    public class CdnBasedConfigManager : IConfigManager, IDisposable
    {
        private const string RemoteSettingsRetrievalDateKey = "RemoteSettingsRetrievalDate";
        private const string RemoteConfigCacheDurationKey = "remoteConfigCacheDurationMinutes";
        private const string CacheKey = "remoteSettings";
        /// <summary>
        /// 1440 minutes, that is 24 hours, used when the configuration has no valid duration entry.
        /// </summary>
        private const int RemoteConfigCacheDurationMinutesDefault = 1440;
        private readonly ILocalConfigManager _localConfigManager;
        private readonly IRemoteConfigProvider _remoteConfigProvider;
        private readonly IAppCache _cache;
        private readonly IMemoryCache _memoryCache;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly AsyncLock _asyncLock;

        public CdnBasedConfigManager(IRemoteConfigProvider remoteConfigProvider,
            ILocalConfigManager localConfigManager)
        {
            _remoteConfigProvider = remoteConfigProvider;
            _localConfigManager = localConfigManager;
            _memoryCache = new MemoryCache(new MemoryCacheOptions());
            _cache = new CachingService(new MemoryCacheProvider(_memoryCache));
            _asyncLock = new AsyncLock();
        }

        public async Task<string> GetValue(string key, string defaultValue)
        {
            var config = await GetCachedConfig();
            if (config.Configuration.TryGetValue(key, out var value))
            {
                return value;
            }

            return defaultValue;
        }

        private async Task<ConfigResponse> GetCachedConfig()
        {
            // Holding the lock across the cache read and the fetch keeps parallel callers from
            // each downloading the configuration when the entry has expired.
            using (await _asyncLock.LockAsync())
            {
                var config = await _cache.GetAsync<ConfigResponse>(CacheKey);
                if (config == null)
                {
                    config = await GetConfig();
                    var cacheDuration = GetConfigDuration(config.Configuration);

                    // Absolute expiry in local time: a duration of 60 makes the entry expire an
                    // hour after this line. Fallback results are cached the same way, so an empty
                    // dictionary stays for the default 1440 minutes.
                    _cache.Add(CacheKey, config, DateTime.Now.AddMinutes(cacheDuration));
                }
                return config;
            }
        }

        private static int GetConfigDuration(IDictionary<string, string> configValues)
        {
            // A missing key, or a value such as "abc" that fails int parsing, gives the default;
            // "30" yields 30.
            if (configValues.ContainsKey(RemoteConfigCacheDurationKey) &&
                int.TryParse(configValues[RemoteConfigCacheDurationKey], out var configDuration))
            {
                return configDuration;
            }

            return RemoteConfigCacheDurationMinutesDefault;
        }

        private async Task<ConfigResponse> GetConfig()
        {
            try
            {
                return await UpdateCurrentLocalConfigWithRemoteConfig();
            }
            catch (Exception e)
            {
                _log.Error("Unable to retrieve remote settings", e);
            }

            try
            {
                return _localConfigManager.GetLocalConfig();
            }
            catch (Exception e)
            {
                _log.Error("Unable to retrieve local settings", e);
            }

            return new ConfigResponse { Configuration = new Dictionary<string, string>() };
        }

        private async Task<ConfigResponse> UpdateCurrentLocalConfigWithRemoteConfig()
        {
            var remoteSettingsResponse = await _remoteConfigProvider.GetRemoteConfigAsync();
            // A null or empty dictionary becomes an exception so GetConfig treats it like a failed
            // download and moves on to the local copy.
            if (remoteSettingsResponse?.Configuration == null || remoteSettingsResponse.Configuration.Count == 0)
            {
                throw new HttpRequestException("unable to get settings file or the file is empty");
            }

            // The retrieval time is added as an ISO 8601 round-trip string to the same dictionary,
            // so it is saved locally and also readable through GetValue.
            remoteSettingsResponse.Configuration[RemoteSettingsRetrievalDateKey] =
                DateTime.Now.ToString("O");

            _log.Info("Getting remote config finished");
            // A failed write is only logged; the downloaded configuration is still returned and
            // cached.
            try
            {
                _localConfigManager.Write(remoteSettingsResponse);
            }
            catch (Exception e)
            {
                _log.Error("Failed to write to remote settings file", e);
            }

            return remoteSettingsResponse;
        }

        public void Dispose()
        {
            _memoryCache?.Dispose();
        }
    }

    public class ConfigResponse
    {
        public IDictionary<string, string> Configuration { get; set; }
    }
}
