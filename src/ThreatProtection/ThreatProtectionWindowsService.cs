/*
 * Starts or stops the threat protection Windows service, finding it by name in the installed
 * service list. Starting an existing service waits up to 10 seconds for Running. Stopping waits up
 * to 30 seconds for Stopped. A service that does not end in the target status is reported to crash
 * reporting. If the service is not found on start, it is installed from the configured app path
 * instead.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using ILog = Melranex.Logging.Abstractions.ILog;

namespace LorbeRel.Service.ThreatProtection;

public class ThreatProtectionWindowsService
{
    /// <summary>
    /// A separate named logger for step-by-step debug traces, distinct from the "Program" logger
    /// used for info messages.
    /// </summary>
    private readonly ILog _perfLogger = LogProvider.GetLogger("tpPerfLogger");
    private readonly ICrashReporting _crashReporting;

    public ThreatProtectionWindowsService(ICrashReporting crashReporting)
    {
        _crashReporting = crashReporting;
    }

    public void StartService()
    {
        // The name match ignores case.
        var service = ServiceController.GetServices().FirstOrDefault(c => c.ServiceName.Equals("dravirel-threatprotection-service", StringComparison.InvariantCultureIgnoreCase));

        if (service != null)
        {
            _perfLogger.Debug("Service does exist - starting");
            LogInfo("Starting dravirel-threatprotection-service service");
            service.Start();

            // Start only sends the request, so this wait is what blocks the caller until the
            // service reports Running.
            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
            if (service.Status != ServiceControllerStatus.Running)
            {
                _crashReporting.SendException(
                    new UnableToStartThreatProtectionException(
                        $"Exiting TP service start via client with status: {service.Status}"),
                    isEnableCrashSystem: true, isEnableBreadcrumbs: true);
            }
        }
        else
        {
            _perfLogger.Debug("Service does not exist - installing");
            // Reached only when no service with that name is registered, so an existing but
            // stopped service is started, never reinstalled.
            InstallService("dravirel-threatprotection-service", ThreatProtectionConfig.GetThreatProtectionAppPath());
        }
    }

    public void StopService()
    {
        var service = ServiceController.GetServices().FirstOrDefault(c => c.ServiceName.Equals("dravirel-threatprotection-service", StringComparison.InvariantCultureIgnoreCase));

        if (service != null)
        {
            _perfLogger.Debug("Service does exist - stopping");
            LogInfo("Stopping dravirel-threatprotection-service service");
            service.Stop();

            // The stop timeout is three times the start timeout.
            service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
            if (service.Status != ServiceControllerStatus.Stopped)
            {
                _crashReporting.SendException(
                    new UnableToStopThreatProtectionException(
                        $"Exiting TP service start via client with status: {service.Status}"),
                    isEnableCrashSystem: true, isEnableBreadcrumbs: true);
            }
        }
        else
        {
            _perfLogger.Debug("Service does not exist - nothing to stop");
        }
    }

    private static void LogInfo(string message)
    {
        // The logger is fetched on each call under the "Program" name instead of being held in a
        // field, which keeps the method static.
        ILog log = LogProvider.GetLogger("Program");
        log.Info(message);
    }

    private void InstallService(string name, string exePath)
    {
        LogInfo($"Failed to start dravirel-threatprotection-service service - trying to install from [" + $"{exePath}" + "]");
        // The path is wrapped in quotes so that a path containing spaces is taken as one
        // executable. The service name fills both of the first two arguments.
        ServiceInstaller.InstallAndStart(name, name, "\"" + $"{exePath}" + "\"", "NetworkProvider");
    }
}
