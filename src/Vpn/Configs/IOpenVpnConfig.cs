using System.Threading.Tasks;

namespace LorbeRel.Service.Vpn.Configs
{
    /// <summary>
    /// Provides a file where configuration for OpenVpn connections are stored.
    /// </summary>
    public interface IOpenVpnConfig
    {
        /// <summary>
        /// Read the contents of the file if it exists.
        /// </summary>
        /// <returns>Config file path or Empty if file does not exist.</returns>
        Task<string> Read();
    }
}
