/*
 * Contract for split tunneling: storing settings, reporting status, applying it from the VPN's
 * assigned IP information and the last main adapter, and disabling or cleaning it up.
 */
using Liberation.Vpn.VPN;
using LorbeRel.Core.Models.NetworkAdapter;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.Service.Settings.Models;

namespace LorbeRel.Service.SplitTunneling
{
    public interface ISplitTunnelingService
    {
        /// <summary>
        /// The client app argument is optional and is null when a caller leaves it out.
        /// </summary>
        void SetSplitTunnelingSettings(SplitTunnelingSettings settings, string currentRunningClientApp = null);

        SplitTunnelingStatus GetSplitTunnelingStatus();

        void ApplySplitTunneling(AssignedIpInformation assignedIpInformation, NetworkAdapterInformation lastMainAdapterInfo);
        void DisableDisconnectedSplitTunneling();
        void CleanupSplitTunneling();
    }
}
