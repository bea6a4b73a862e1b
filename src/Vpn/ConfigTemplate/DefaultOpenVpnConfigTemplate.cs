/*
 * Reads the bundled template file from disk on every call, with no caching; Path is public so a
 * cache can key entries by it.
 */
using System.IO;
using System.Threading.Tasks;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;

namespace LorbeRel.Service.Vpn.ConfigTemplate
{
    public class DefaultOpenVpnConfigTemplate : IOpenVpnConfigTemplate
    {
        public DefaultOpenVpnConfigTemplate(TemplateFallbackPathByVpnProtocol fallbackPath)
        {
            Path = fallbackPath.Value;
        }

        public string Path { get; }

        public Task<string> Read() => File.ReadAllTextAsync(Path);
    }
}
