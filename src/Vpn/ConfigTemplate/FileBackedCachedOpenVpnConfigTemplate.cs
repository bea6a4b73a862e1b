/*
 * Caches a template under a per-protocol key. Read returns the cached text or loads it once from
 * the wrapped template, while Update always reloads and replaces the entry.
 */
using System.Threading.Tasks;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;

namespace LorbeRel.Service.Vpn.ConfigTemplate
{
    public class FileBackedCachedOpenVpnConfigTemplate : IOpenVpnConfigTemplate
    {
        private readonly Cache _cache;
        private readonly IOpenVpnConfigTemplate _origin;
        private readonly TemplateCacheKeyByVpnProtocol _cacheKey;

        public FileBackedCachedOpenVpnConfigTemplate(Cache cache, IOpenVpnConfigTemplate origin, TemplateCacheKeyByVpnProtocol cacheKey)
        {
            _cache = cache;
            _origin = origin;
            _cacheKey = cacheKey;
        }

        public Task<string> Read() => _cache.GetOrAdd(_cacheKey.Value, _origin.Read);

        public async Task Update()
        {
            // If the wrapped read throws, Set is never reached and the previous entry stays.
            _cache.Set(_cacheKey.Value, await _origin.Read());
        }
    }
}
