using System;
using System.IO;

namespace LorbeRel.Core.Interfaces.Instrumentation
{
    public static class AppConfig
    {
        private static readonly string _executableSuffix = OperatingSystem.IsWindows() ? ".exe" : string.Empty;

        // Same process name that OpenVpnProcessTerminator looks for.
        public static string OpenVpnExecutablePath =>
            Path.Combine(AppContext.BaseDirectory, "openvpn-lorberel" + _executableSuffix);

        public static string LorbeRelServiceExecutablePath =>
            Environment.ProcessPath ?? Path.Combine(AppContext.BaseDirectory, "LorbeRel.Service" + _executableSuffix);
    }
}
