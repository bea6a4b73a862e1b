using System;
using System.Linq;
using System.ServiceProcess;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.WinDivert.Utils.Interfaces;

namespace LorbeRel.WinDivert.Utils
{
    public class InstanceSafeWinDivertInteractor : IInstanceSafeWinDivertInteractor
    {
        private static readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        // Removal requests from several IPC clients must not stop and delete the driver concurrently.
        private static readonly object _lock = new object();

        private readonly IWinDivertLocator _winDivertLocator;

        public InstanceSafeWinDivertInteractor(IWinDivertLocator winDivertLocator)
        {
            _winDivertLocator = winDivertLocator;
        }

        public void RemoveWinDivert()
        {
            lock (_lock)
            {
                var installed = _winDivertLocator.GetInstalledWinDivert();
                if (installed.IsEmpty)
                {
                    _logger.Info("WinDivert is not installed, nothing to remove");
                    return;
                }

                var service = ServiceController.GetServices()
                    .FirstOrDefault(s => s.ServiceName.Equals(installed.ServiceName, StringComparison.OrdinalIgnoreCase));
                if (service != null && service.Status != ServiceControllerStatus.Stopped)
                {
                    _logger.Info($"Stopping {installed.ServiceName}");
                    service.Stop();
                }

                _logger.Info($"Uninstalling {installed.ServiceName} ({installed.ImagePath})");
                LorbeRel.Service.ServiceInstaller.Uninstall(installed.ServiceName);
            }
        }
    }
}
