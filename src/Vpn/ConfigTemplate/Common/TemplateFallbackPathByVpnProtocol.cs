/*
 * Builds the path of the bundled template for a protocol under the entry assembly's directory. Tcp
 * gives Vpn/ConfigTemplate/Templates/tcp.xslt there, and a non-TCP protocol gives udp.xslt.
 */
using System.IO;
using LorbeRel.Core.Models.Vpn;
using Liberation.Configuration;

namespace LorbeRel.Service.Vpn.ConfigTemplate.Common
{
    public class TemplateFallbackPathByVpnProtocol
    {
        public TemplateFallbackPathByVpnProtocol(VpnProtocol protocol, ISandboxAssembliesCacheProvider assembliesCacheProvider)
        {
            Value = Path.Combine(assembliesCacheProvider.EntryAssemblyDirectory(), "Vpn", "ConfigTemplate", "Templates",
                $"{TemplateCacheKeyByVpnProtocol.TemplateName(protocol)}.xslt");
        }

        public string Value { get; }
    }
}
