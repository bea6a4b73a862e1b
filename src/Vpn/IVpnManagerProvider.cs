using Liberation.Vpn.VPN;
using LorbeRel.Core.Enums;
using System.Threading.Tasks;

namespace LorbeRel.Service.Vpn
{
    /// <summary>
    /// Returns VPN managers along with details of the chosen implementation.
    /// </summary>
    public interface IVpnManagerProvider
    {
        /// <summary>
        /// Gets or initializes instance of <see cref="IVpnManager"/> class.
        /// </summary>
        /// <returns>Instance of OpenVPN manager class.</returns>
        Task<IVpnManager> GetOpenVpnManager();

        /// <summary>
        /// Gets or initializes instance of <see cref="IVpnManager"/> class.
        /// </summary>
        /// <returns>Instance of VPN manager class.</returns>
        Task<(IVpnManager VpnManager, string AppPath, MelranexLynxImplementationType ImplementationType)> GetNordlynxManager();
    }
}
