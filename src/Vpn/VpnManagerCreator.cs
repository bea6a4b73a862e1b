/*
 * Hands out one VPN manager per technology, each created on first request through a thread-safe
 * Lazy and reused afterwards; results are wrapped in completed tasks.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Interfaces.Instrumentation;

namespace LorbeRel.Service.Vpn
{
    public class VpnManagerCreator : IVpnManagerCreator
    {
        /// <summary>
        /// The Telio library is expected beside the service's binaries.
        /// </summary>
        public static readonly string TelioLibraryPath = Path.Combine(AppContext.BaseDirectory, "libtelio.dll");

        private readonly Lazy<IVpnManager> _openVpnManager =
            new Lazy<IVpnManager>(() => new VpnManager("OpenVpn", AppConfig.OpenVpnExecutablePath));

        private readonly Lazy<IVpnManager> _telioManager =
            new Lazy<IVpnManager>(() => new VpnManager("MelranexLynx", TelioLibraryPath));

        public Task<IVpnManager> GetOpenVpnManager() => Task.FromResult(_openVpnManager.Value);

        public Task<IVpnManager> GetTelioManager() => Task.FromResult(_telioManager.Value);
    }
}
