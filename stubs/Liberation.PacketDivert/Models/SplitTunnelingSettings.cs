// Stand-in for the packet-divert driver wrapper: split-tunnelling settings handed to the driver.
using System.Collections.Generic;
using System.Linq;
using Liberation.Configuration;
using LorbeRel.Core.SplitTunneling;

namespace Liberation.PacketDivert.Models
{
    public class SplitTunnelingSettings
    {
        public SplitTunnelingSettings(ServiceSplitTunnelingMode mode, IEnumerable<AppInfo> includedApps, IpAddressConfiguration mainAdapterConfig,
            IpAddressConfiguration vpnAdapterConfig, IEnumerable<AppInfo> whitelistedApps, object options, short networkingTimeout)
        {
            Mode = mode;
            IncludedApps = includedApps?.ToList() ?? new List<AppInfo>();
            MainAdapterConfig = mainAdapterConfig;
            VpnAdapterConfig = vpnAdapterConfig;
            WhitelistedApps = whitelistedApps?.ToList() ?? new List<AppInfo>();
            Options = options;
            NetworkingTimeout = networkingTimeout;
        }

        public ServiceSplitTunnelingMode Mode { get; }

        public IReadOnlyList<AppInfo> IncludedApps { get; }

        public IpAddressConfiguration MainAdapterConfig { get; }

        public IpAddressConfiguration VpnAdapterConfig { get; }

        public IReadOnlyList<AppInfo> WhitelistedApps { get; }

        public object Options { get; }

        public short NetworkingTimeout { get; }

        public override string ToString() =>
            $"mode: {Mode}, apps: [{string.Join("; ", IncludedApps)}], main adapter: {MainAdapterConfig}, vpn adapter: {VpnAdapterConfig}, " +
            $"whitelisted: [{string.Join("; ", WhitelistedApps)}], timeout: {NetworkingTimeout}";
    }
}
