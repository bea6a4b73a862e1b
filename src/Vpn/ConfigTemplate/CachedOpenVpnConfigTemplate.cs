/*
 * Serves the bundled template from the shared cache, reading the file through the default template
 * only when no entry exists for its path; entries never expire.
 */
using System.Threading.Tasks;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;

namespace LorbeRel.Service.Vpn.ConfigTemplate
{
    public class CachedOpenVpnConfigTemplate : IOpenVpnConfigTemplate
    {
        private readonly Cache _cache;
        private readonly DefaultOpenVpnConfigTemplate _origin;

        public CachedOpenVpnConfigTemplate(Cache cache, DefaultOpenVpnConfigTemplate origin)
        {
            _cache = cache;
            _origin = origin;
        }

        // The bundled file's path tells the protocols apart.
        public Task<string> Read() => _cache.GetOrAdd($"openvpn-bundled-template-{_origin.Path}", _origin.Read);
    }
}
