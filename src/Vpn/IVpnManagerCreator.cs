using Liberation.Vpn.VPN;
using System.Threading.Tasks;

namespace LorbeRel.Service.Vpn
{
    /// <summary>
    /// Creates the VPN managers for each protocol.
    /// </summary>
    public interface IVpnManagerCreator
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
        Task<IVpnManager> GetTelioManager();
    }
}
