/*
 * Exposes the Liberation Firewall object behind INativeFirewall by forwarding each call unchanged,
 * with the same arguments and return values. This lets the DHCP, internet, leak protection, local
 * network and meshnet rule toggles be driven through the interface.
 */
using System.Collections.Generic;
using System.Net;
using Liberation.Native.Firewall.Net;

namespace LorbeRel.Service.NativeFirewall
{
    public class NativeFirewallWrapper : INativeFirewall
    {
        private readonly Firewall _firewall;

        public NativeFirewallWrapper(Firewall firewall)
        {
            _firewall = firewall;
        }

        public bool IsDhcpEnabled()
        {
            return _firewall.IsDhcpEnabled();
        }

        public void EnableDhcp()
        {
            _firewall.EnableDhcp();
        }

        public void DisableDhcp()
        {
            _firewall.DisableDhcp();
        }

        public bool IsInternetEnabled()
        {
            return _firewall.IsInternetEnabled();
        }

        public void EnableInternet()
        {
            _firewall.EnableInternet();
        }

        public void DisableInternet(IEnumerable<string> whitelistedAppsExecutables, string whitelistedInterface)
        {
            _firewall.DisableInternet(whitelistedAppsExecutables, whitelistedInterface);
        }

        public bool IsLeakProtectionEnabled()
        {
            return _firewall.IsLeakProtectionEnabled();
        }

        /// <summary>
        /// LeakGuard calls this when the packet divert leak block throws. It passes a server IP
        /// string, an adapter description, a LUID of 0 and up to 20 addresses from the repository.
        /// </summary>
        public void EnableLeakProtection(string whitelistedIp, string allowedInterface, ulong currentAdapterLuid, IPAddress[] ipAddresses)
        {
            _firewall.EnableLeakProtection(whitelistedIp, allowedInterface, currentAdapterLuid, ipAddresses);
        }

        public void DisableLeakProtection()
        {
            _firewall.DisableLeakProtection();
        }

        public bool IsLocalNetworkEnabled()
        {
            return _firewall.IsLocalNetworkEnabled();
        }

        public void EnableLocalNetwork()
        {
            _firewall.EnableLocalNetwork();
        }

        public void DisableLocalNetwork()
        {
            _firewall.DisableLocalNetwork();
        }

        /// <summary>
        /// Takes an interface, adapter LUID and address array in the same shape as
        /// EnableLeakProtection, with the addresses here named as a whitelist.
        /// </summary>
        public void EnableMeshnetRules(string allowedInterface, ulong currentAdapterLuid, IPAddress[] whiteListIps)
        {
            _firewall.EnableMeshnetRules(allowedInterface, currentAdapterLuid, whiteListIps);
        }

        public void DisableMeshnetRules()
        {
            _firewall.DisableMeshnetRules();
        }
    }
}
