using System.Collections.Generic;
using System.Net;

namespace LorbeRel.Service.NativeFirewall
{
    /// <summary>
    /// Native firewall switches; every Enable has a matching Disable and Is check, and they should
    /// be called as pairs.
    /// </summary>
    public interface INativeFirewall
    {
        /// <summary>
        /// Check if all native firewall dhcp parts are enabled. 
        /// </summary>
        /// <returns>true if enabled, false otherwise.</returns>
        bool IsDhcpEnabled();

        /// <summary>
        /// Enables dhcp from native drivers. 
        /// </summary>
        void EnableDhcp();

        /// <summary>
        /// Disabled dhcp from native firewall.
        /// </summary>
        void DisableDhcp();

        /// <summary>
        /// Check if all native firewall parts are enabled.
        /// </summary>
        bool IsInternetEnabled();

        /// <summary>
        /// Enables internet without including firewall.
        /// </summary>
        void EnableInternet();

        /// <summary>
        /// Enables native firewall kill switch for to block all traffic except whitelisted app network connections, whitelisted interface and DHCP
        /// </summary>
        /// <param name="whitelistedAppsExecutables">Which apps will be allowed to have their network connections</param>
        /// <param name="whitelistedInterface">Which interface will be allowed to have traffic through.</param>
        void DisableInternet(IEnumerable<string> whitelistedAppsExecutables, string whitelistedInterface);

        /// <summary>
        /// Reports whether the leak protection filters are currently in place.
        /// </summary>
        bool IsLeakProtectionEnabled();
        /// <summary>
        /// Enables native firewall leak protection to block all local network traffic excluding whitelisted ip, interface and local network ips to avoid ip/dns leaks.
        /// </summary>
        /// <param name="whitelistedIp">Which IP address will be excluded from being blocked by leak protection.</param>
        /// <param name="allowedInterface">Which interface name will be excluded from being blocked by leak protection.</param>
        /// <param name="currentAdapterLuid">What local network adapter LUID will be excluded from being blocked by leak protection.</param>
        /// <param name="ipAddresses">Which IP addresses will be excluded from being blocked by leak protection.</param>
        void EnableLeakProtection(string whitelistedIp, string allowedInterface, ulong currentAdapterLuid, IPAddress[] ipAddresses);

        /// <summary>
        /// Disables native firewall leak protection to block all local network traffic to avoid ip/dns leaks.
        /// </summary>
        void DisableLeakProtection();
        /// <summary>
        /// Local network traffic filters are applied independently of the kill switch.
        /// </summary>
        bool IsLocalNetworkEnabled();
        void EnableLocalNetwork();
        void DisableLocalNetwork();
        /// <summary>
        /// Mesh filters allow the mesh interface, the current adapter and the listed addresses to
        /// pass.
        /// </summary>
        void EnableMeshnetRules(string allowedInterface, ulong currentAdapterLuid, IPAddress[] whiteListIps);
        /// <summary>
        /// Removes only the mesh filters; the other filters stay as they are.
        /// </summary>
        void DisableMeshnetRules();
    }
}
