using System.Collections.Generic;

namespace LorbeRel.Core.Models.Vpn
{
    public class VpnCredentials
    {
        public VpnProtocol Protocol { get; set; }

        public IDictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
    }
}
