using System;

namespace LorbeRel.Core.Common
{
    public static class Consts
    {
        public const string NordlynxAdapterName = "MelranexLynx";
        public const string OpenVpnAdapterDescription = "LorbeRel OpenVPN Tunnel";
        public const string MeshnetConfigName = "meshnet";
        public const string MeshnetConfigProviderKey = "MeshnetFeatureConfig";
        public const string ServiceConfigurationSection_Settings = "serviceSettings";
        public const string LibMooseIgnoredExceptions = "[]";
        // Empty: the analytics endpoint comes only from the remote config ("analytics_endpoint").
        public const string ApplyticsUrl = "";
        public const string UnknownWinDivertRemoveMessage = "A packet-divert driver of unknown origin is installed and was not removed";

        public static readonly TimeSpan ApiRequestDefaultTimeout = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan DownloadRequestDefaultTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan BugsnagCrashReportingDefaultTimeout = TimeSpan.FromMinutes(10);
    }
}
