// Stand-in for the diagnostics library: what the app asks to include in a diagnostics archive.
namespace Liberation.Diagnostics.Core
{
    public class DiagnosticsSettings
    {
        public bool IncludeInstalledApps { get; set; }

        public string SettingsBasePath { get; set; }
    }
}
