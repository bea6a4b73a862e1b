/*
 * Exposes constant resource values for crash reporting and the remote settings location.
 */
namespace LorbeRel.Resources.Properties
{
    public static class ConstResources
    {
        public static string CrashReportingApiKey => string.Empty;

        public static string RemoteSettingsLocation => "configs/remote.json";
    }
}
