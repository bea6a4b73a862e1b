// Stand-in for the packet-divert driver wrapper: the driver's rule sets.
using System.Collections.Generic;
using System.Net;
using Liberation.PacketDivert.Models;

namespace Liberation.PacketDivert
{
    public interface IPacketDivertManager
    {
        bool IsInternetKillSwitchEnabled();

        void EnableInternetKillSwitch(IEnumerable<string> whitelistedApps, string whitelistedInterface, IPAddress[] derpServers, bool allowIncomingConnection);

        void ReapplyInternetKillSwitch(IEnumerable<string> whitelistedApps, string whitelistedInterface, IPAddress[] derpServers, bool allowIncomingConnection);

        void DisableInternetKillSwitch();

        bool IsLocalNetworkBlockEnabled();

        void LocalNetworkBlockEnable();

        void LocalNetworkBlockDisable();

        bool IsMeshnetLayersEnabled();

        void MeshnetLayersReapply(string adapterName, IPAddress[] whiteList);

        void MeshnetLayersDisable();

        bool IsLeakBlockEnabled();

        void EnableLeakBlock(IEnumerable<string> whitelistedApps, string adapterDescription, IPAddress[] derpServers, bool allowIncomingConnection);

        void ReapplyLeakBlock(IEnumerable<string> whitelistedApps, string adapterDescription, IPAddress[] derpServers, bool allowIncomingConnection);

        void DisableLeakBlock();

        bool IsTemporaryLeakBlockEnabled();

        void EnableTemporaryLeakBlock(IEnumerable<string> whitelistedApps, string adapterName, IPAddress[] derpServers, bool allowIncomingConnection);

        void DisableTemporaryLeakBlock();

        string GetVersion();

        void EnableSplitTunneling(SplitTunnelingSettings settings);

        void DisableSplitTunneling();

        void Deinitialize();

        bool IsThreatProtectionFirewallWhitelistRuleEnabled();

        void ThreatProtectionFirewallWhitelistRuleEnable(string appPath);

        void ThreatProtectionFirewallWhitelistRuleDisable();
    }
}
