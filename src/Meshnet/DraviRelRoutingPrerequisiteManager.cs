/*
 * Prepares the machine for Meshnet routing by turning off Windows' own IP routing. It stops the
 * RemoteAccess service if it is running or starting. It then sets the IpEnableRouter value under
 * the TCP/IP parameters key to 0. StopService logs and swallows its own failures, while a failure
 * writing the registry goes to crash reporting.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Liberation.OS.WindowsRegistry;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.ErrorHandling;

namespace LorbeRel.Service.Meshnet
{
    public class DraviRelRoutingPrerequisiteManager : IDraviRelRoutingPrerequisiteManager
    {
        private const string RoutingRegistryKey = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        private const string WindowsRoutingServiceName = "RemoteAccess";
        private const string RoutingRegistryValue = "IpEnableRouter";

        private readonly ICrashReporting _crashReporting;
        private readonly IRegistryManager _windowsRegistryManager;

        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public DraviRelRoutingPrerequisiteManager(
            ICrashReporting crashReporting,
            IRegistryManager windowsRegistryManager)
        {
            _crashReporting = crashReporting;
            _windowsRegistryManager = windowsRegistryManager;
        }

        public void ExecutePrerequisiteCleanup()
        {
            try
            {
                StopService(WindowsRoutingServiceName);
                // StopService catches its own errors, so this write runs even when stopping the
                // service failed.
                _windowsRegistryManager.SetLocalMachineRegistryValue(RoutingRegistryKey, RoutingRegistryValue, 0);
            }
            catch (Exception exception)
            {
                _log.Error("Failed to execute routing prerequisite cleanup");
                _crashReporting.SendException(exception, true, true);
            }
        }

        private void StopService(string serviceName)
        {
            // Starts empty so the finally block has an array to loop over even if GetServices
            // itself throws.
            var services = Array.Empty<ServiceController>();
            try
            {
                services = ServiceController.GetServices();
                // Service names are compared case-insensitively; if the service is missing this is
                // null, and both status checks below are false.
                var remoteAccessService = services.FirstOrDefault(x => x.ServiceName.Equals(serviceName, StringComparison.CurrentCultureIgnoreCase));
                // ServiceController.Stop sends the request without waiting, so the service may
                // still be stopping when the registry value is written.
                if (remoteAccessService?.Status == ServiceControllerStatus.Running || remoteAccessService?.Status == ServiceControllerStatus.StartPending)
                {
                    remoteAccessService.Stop();
                }
            }
            catch (Exception e)
            {
                _log.Error("Failed to stop service", e);
            }
            finally
            {
                // Every controller returned by GetServices is disposed, not only the matched one.
                foreach (var service in services)
                {
                    service.Dispose();
                }
            }
        }
    }
}
