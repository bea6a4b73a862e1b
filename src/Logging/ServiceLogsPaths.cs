/*
 * Computes the service log file paths under the common application data folder, in a LorbeRel\logs
 * subfolder that is resolved once when the class is first used. The ${shortdate} token stays
 * literal in each returned path. The three files differ only by suffix.
 */
using System;
using System.IO;

namespace LorbeRel.Service.Logging
{
    public static class ServiceLogsPaths
    {
        private static readonly string _applicationDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "logs");

        public static string GetServiceLogsPath() => Path.Combine(_applicationDataPath, "service-${shortdate}.nwl");

        public static string GetGrpcLogsPath() => Path.Combine(_applicationDataPath, "service-${shortdate}-grpc.nwl");

        public static string GetFeatureConfigLogsPath() => Path.Combine(_applicationDataPath, "service-${shortdate}-FeatureConfig.nwl");
    }
}
