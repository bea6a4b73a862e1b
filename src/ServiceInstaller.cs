/*
 * Static helpers over the Windows service manager: query, install and start, stop, uninstall, and
 * change the start type. Start and stop do nothing when the service is already in the target
 * state; otherwise they wait up to 30 seconds for it. Uninstall stops an installed service before
 * removing it.
 */
using System;
using System.ServiceProcess;
using LorbeRel.Service.HealthCheck;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Service
{
    public static class ServiceInstaller
    {
        private static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(30);
        private static readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public static ServiceState GetServiceStatus(string serviceName)
        {
            var service = ServiceManagerState.Get(serviceName);
            // A missing service becomes NotFound. Otherwise the status value casts straight across
            // because the two enums share values, so Running (4) becomes ServiceState.Running (4).
            return service == null ? ServiceState.NotFound : (ServiceState)service.Status;
        }

        public static bool ServiceIsInstalled(string serviceName) => ServiceManagerState.Get(serviceName) != null;

        // The group is the Windows load-order group; the service manager stand-in has no such field.
        public static void InstallAndStart(string serviceName, string displayName, string fileName, string group, bool autoStart = true)
        {
            _log.Info($"Installing service {serviceName} ({displayName}) from {fileName}, group {group}, auto start {autoStart}");
            // autoStart picks Automatic or Manual, and the group is only written to the log.
            ServiceManagerState.Install(serviceName, displayName, fileName, autoStart ? ServiceStartMode.Automatic : ServiceStartMode.Manual);
            StartService(serviceName);
        }

        public static void StartService(string serviceName)
        {
            using var service = new ServiceController { ServiceName = serviceName };

            if (service.Status != ServiceControllerStatus.Running)
            {
                service.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException if the state is not
                // reached in time.
                service.WaitForStatus(ServiceControllerStatus.Running, StatusTimeout);
            }
        }

        public static void StopService(string serviceName)
        {
            using var service = new ServiceController { ServiceName = serviceName };

            if (service.Status != ServiceControllerStatus.Stopped)
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, StatusTimeout);
            }
        }

        public static void Uninstall(string serviceName)
        {
            if (ServiceIsInstalled(serviceName))
            {
                // The check comes first so StopService is never pointed at a missing service,
                // whose Status would throw.
                StopService(serviceName);
            }

            ServiceManagerState.Uninstall(serviceName);
        }

        public static bool ChangeStartType(string serviceName, bool autoStart) =>
            ServiceManagerState.SetStartType(serviceName, autoStart);
    }
}
