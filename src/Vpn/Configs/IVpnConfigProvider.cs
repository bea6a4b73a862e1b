using LorbeRel.Core.Interfaces.Vpn;
using LorbeRel.Core.Vpn;

namespace LorbeRel.Service.Vpn.Configs
{
    /// <summary>
    /// Provides a specific vpn config
    /// </summary>
    public interface IVpnConfigProvider
    {
        /// <summary>
        /// Gets a vpn config file
        /// </summary>
        /// <param name="vpnTechnology">VPN technology type</param>
        /// <returns>VPN technology configuration file</returns>
        IVpnConfig Get(VpnTechnology vpnTechnology);

        /// <summary>
        /// Gets a vpn config file
        /// </summary>
        /// <param name="vpnTechnologyDescription">VPN technology description</param>
        /// <returns>VPN technology configuration file</returns>
        IVpnConfig Get(string vpnTechnologyDescription);
    }
}
