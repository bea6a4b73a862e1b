using System.Collections.Generic;
using LorbeRel.Core.Models.Vpn;

namespace LorbeRel.Core.Models.VpnProxy
{
    public class VpnConnectionProxy
    {
        public string ServerIp { get; set; }

        public string ServerDomain { get; set; }

        public long ServerId { get; set; }

        public VpnProtocolProxy VpnProtocol { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string[] DnsHosts { get; set; }

        public bool ExitNode { get; set; }

        public IEnumerable<VpnCredentials> VpnCredentials { get; set; }
    }
}
