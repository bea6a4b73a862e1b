using Liberation.PacketDivert.Models;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Models.NetworkAdapter;
using LorbeRel.Service.Settings.Models;
using SplitTunnelingSettings = Liberation.PacketDivert.Models.SplitTunnelingSettings;

namespace LorbeRel.Service.SplitTunneling
{
    /// <summary>
    /// Provides split tunneling initialization context from service settings.
    /// </summary>
    public interface ISplitTunnelingSettingsProvider
    {
        /// <summary>
        /// Currently running client app.
        /// </summary>
        string CurrentRunningClientApp { set; }

        /// <summary>
        /// Creates a splitTunneling settings instance from xml file
        /// </summary>
        /// <param name="lastMainAdapterInfo">What is the last adapter that was visible to the service</param>
        /// <param name="serviceSettings">What are the local service settings to apply to the new tunnel settings</param>
        /// <param name="assignedIpInformation">What IP address information did the last VPN connection have</param>
        /// <returns>splitTunnelingSettings</returns>
        SplitTunnelingSettings CreateSplitTunnelingLiberationSettings(NetworkAdapterInformation lastMainAdapterInfo,
            Settings.Models.SplitTunnelingSettings serviceSettings, AssignedIpInformation assignedIpInformation);
    }
}
