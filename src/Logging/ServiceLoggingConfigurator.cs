/*
 * Builds and applies the service's logging setup in one call. It enables memory logging and adds
 * one file rule per VPN process logger, each paired with a firewall-logger rule to the same file.
 * It then adds GRPC, feature-config and catch-all rules. QA builds log at Trace everywhere; other
 * builds log at Info, except GRPC, which logs at Error.
 */
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using System.Collections.Generic;

namespace LorbeRel.Service.Logging
{
    public static class ServiceLoggingConfigurator
    {
        public static void ConfigureServiceLogging(Dictionary<string, string> vpnProcessFilePathTemplates, bool isQa)
        {
            var debugLogLevel = isQa ? LogLevel.Trace : LogLevel.Info;
            var logConfigBuilder = new LogConfigBuilder();
            logConfigBuilder.EnableMemoryLogging();

            foreach (var descriptor in vpnProcessFilePathTemplates)
            {
                // The indexer returns the same template as descriptor.Value. The firewall-logger
                // rule is added once per entry, so with two entries that logger writes to both
                // templates.
                logConfigBuilder.AddRule(new LogRule(descriptor.Key, debugLogLevel, vpnProcessFilePathTemplates[descriptor.Key], isQa)).AddRule(new LogRule("Liberation.Native.Firewall.Net", debugLogLevel, vpnProcessFilePathTemplates[descriptor.Key], isQa));
            }

            logConfigBuilder.AddRule(new LogRule("GRPC", isQa ? debugLogLevel : LogLevel.Error, ServiceLogsPaths.GetGrpcLogsPath(), isQa, true)).AddRule(new LogRule("ServiceFeatureConfig", debugLogLevel, ServiceLogsPaths.GetFeatureConfigLogsPath(), isQa, true)).AddRule(new LogRule("*", debugLogLevel, ServiceLogsPaths.GetServiceLogsPath(), isQa)).AddUnhandledExceptionLogging().Build();
        }
    }
}
