/*
 * Builds packet-divert driver settings from the service's split-tunneling settings and the current
 * adapter addresses. User-selected apps are mapped and kept only if their files exist. In every
 * mode except BypassVpn, the DNS client service host and the current client app are added as well.
 * A whitelist of the threat protection app and the sandbox executable, also filtered by file
 * existence, goes to the driver alongside the included apps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Liberation.Configuration;
using Liberation.PacketDivert.Models;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Interfaces.Files;
using LorbeRel.Core.Models.NetworkAdapter;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.Service.ThreatProtection;
using LorbeRel.Service.VpnService;

namespace LorbeRel.Service.SplitTunneling;

public class SplitTunnelingSettingsProvider : ISplitTunnelingSettingsProvider
{
    private readonly ISandboxAssembliesCacheProvider _assembliesCacheProvider;
    private readonly ProxyContractsMapper _mapper;
    private readonly IFileIO _fileIO;
    /// <summary>
    /// Set by the split-tunneling service on each settings update. It is read only while building
    /// the included-apps list.
    /// </summary>
    public string? CurrentRunningClientApp { get; set; }

    public SplitTunnelingSettingsProvider(ProxyContractsMapper mapper, ISandboxAssembliesCacheProvider assembliesCacheProvider, IFileIO fileIO)
    {
        _mapper = mapper;
        _assembliesCacheProvider = assembliesCacheProvider;
        _fileIO = fileIO;
    }

    public SplitTunnelingSettings CreateSplitTunnelingLiberationSettings(NetworkAdapterInformation lastMainAdapterInfo,
        Settings.Models.SplitTunnelingSettings serviceSettings, AssignedIpInformation assignedIpInformation)
    {
        var vpnAdapterConfig =
            new IpAddressConfiguration(assignedIpInformation.Ipv4IpAddress, assignedIpInformation.Ipv6IpAddress);
        var mode = serviceSettings.ServiceSplitTunnelingMode;
        var includedApps = GetIncludedApps(serviceSettings);
        var mainAdapterConfig = new IpAddressConfiguration(lastMainAdapterInfo.Ipv4Address, lastMainAdapterInfo.Ipv6Address);
        var whitelistedApps = GetWhitelistedApps();
        // Must stay within the range of short, which tops out at 32767.
        const short networkingTimeout = 32000;
        return new SplitTunnelingSettings(mode, includedApps, mainAdapterConfig, vpnAdapterConfig, whitelistedApps,
            null, networkingTimeout);
    }

    private IEnumerable<AppInfo> GetIncludedApps(Settings.Models.SplitTunnelingSettings serviceSettings)
    {
        var userSelectedApps = serviceSettings.Apps.Select(s =>
            new AppInfo(s.Path, s.Name, s.StartupArgs, _mapper.Map(s.AppType))).Where(x => _fileIO.Exists(x.Path))
            .ToList();

        // Adds to the same list in place, so the extra entries follow the user's apps.
        SplitAdditionalRequiredApps(serviceSettings, userSelectedApps);

        return userSelectedApps;
    }

    private void SplitAdditionalRequiredApps(Settings.Models.SplitTunnelingSettings serviceSettings,
        List<AppInfo> userSelectedApps)
    {
        // Only modes other than BypassVpn receive the extra entries.
        if (serviceSettings.ServiceSplitTunnelingMode != ServiceSplitTunnelingMode.BypassVpn)
        {
            // fixes a bug with Privacy Browser requests taking 30 seconds
            // there is no way (that we know of) to get PID of DNS requests (process svchost.exe with DnsCache.dll)
            userSelectedApps.Add(new AppInfo(Environment.SystemDirectory + "\\svchost.exe", "DnsClient",
                "-k NetworkService -p -s Dnscache", AppType.Service));
            if (!string.IsNullOrEmpty(CurrentRunningClientApp))
            {
                // Added without the file-existence check that user and whitelisted apps go
                // through.
                userSelectedApps.Add(CreateAppInfoFromFilePath(CurrentRunningClientApp));
            }
        }
    }

    private IEnumerable<AppInfo> GetWhitelistedApps()
    {
        // IPC stream (5939) fixes:
        // LorbeRel Service.exe and Melranex ThreatProtection Service.exe - MeshNetGrpc. Without them MeshKitGRPC will not connect when VPN is ON.
        return new List<AppInfo>
            {
                CreateAppInfoFromFilePath(ThreatProtectionConfig.GetThreatProtectionAppPath()),
                CreateAppInfoFromFilePath(_assembliesCacheProvider.ExecutablePath)
            }
            .Where(x => _fileIO.Exists(x.Path));
    }

    /// <summary>
    /// The display name is the file name from the path: for example C:\Apps\client.exe gives
    /// "client.exe". Startup args are empty and the type is Regular.
    /// </summary>
    private AppInfo CreateAppInfoFromFilePath(string filePath) =>
        new AppInfo(filePath, Path.GetFileName(filePath), "", AppType.Regular);
}
