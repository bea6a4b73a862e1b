/*
 * Configures logging, starts the service and waits for SIGINT or SIGTERM, then stops the service
 * and returns 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.Logging;

namespace LorbeRel.Service
{
    internal static class Program
    {
        private static async Task<int> Main()
        {
            // Loggers matching Liberation.Vpn.* write to their own file in the service log folder,
            // and the ${shortdate} part is passed unchanged to the logging configuration.
            var vpnLogPath = Path.Combine(Path.GetDirectoryName(ServiceLogsPaths.GetServiceLogsPath()), "service-${shortdate}-vpn.nwl");
            ServiceLoggingConfigurator.ConfigureServiceLogging(new Dictionary<string, string> { ["Liberation.Vpn.*"] = vpnLogPath }, false);

            var stopRequested = new TaskCompletionSource();
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, Cancel))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, Cancel))
            {
                var service = ServiceContainerBuilder.Build().Resolve<Service>();
                await service.Start();
                await stopRequested.Task;
                await service.Stop();
            }

            return 0;

            void Cancel(PosixSignalContext context)
            {
                // Cancelling the default handling keeps the process alive so Stop can run, and
                // TrySetResult makes a repeated signal harmless.
                context.Cancel = true;
                stopRequested.TrySetResult();
            }
        }
    }
}
