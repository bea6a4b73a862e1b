using System;
using System.Threading.Tasks;
using LazyCache;

namespace LorbeRel.Service.Vpn.ConfigTemplate.Common
{
    public class Cache
    {
        // CachingService's default provider is one shared store, so the transient Cache instances
        // (the update timer's and every OpenVpnConfig's) see the same entries.
        private readonly IAppCache _appCache = new CachingService();

        public Task<string> GetOrAdd(string key, Func<Task<string>> factory) =>
            _appCache.GetOrAddAsync(key, factory, DateTimeOffset.MaxValue);

        public void Set(string key, string value) =>
            _appCache.Add(key, value, DateTimeOffset.MaxValue);
    }
}
