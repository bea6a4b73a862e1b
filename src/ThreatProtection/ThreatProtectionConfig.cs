using System;
using System.IO;

namespace LorbeRel.Service.ThreatProtection
{
    public static class ThreatProtectionConfig
    {
        // Shipped beside the service in its own folder.
        public static string GetThreatProtectionAppPath() =>
            Path.Combine(AppContext.BaseDirectory, "ThreatProtection",
                "DraviRel.ThreatProtection.Service" + (OperatingSystem.IsWindows() ? ".exe" : string.Empty));
    }
}
