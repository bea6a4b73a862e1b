using System.Threading.Tasks;

namespace LorbeRel.Service.Vpn.ConfigTemplate
{
    /// <summary>
    /// Provides a file where configuration template for OpenVpn connections are stored.
    /// </summary>
    public interface IOpenVpnConfigTemplate
    {
        /// <summary>
        /// Read the contents of the file if it exists.
        /// </summary>
        /// <returns>Config file path or Empty if file does not exist.</returns>
        Task<string> Read();
    }
}
