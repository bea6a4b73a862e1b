/*
 * Removes the installed WinDivert service, if there is one, by asking the locator for it and
 * uninstalling it under a lock shared by every instance.
 */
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
                // The lookup happens inside the lock, so a second caller waiting on it sees the
                // service already gone and returns early.
                var installed = _winDivertLocator.GetInstalledWinDivert();
                if (installed.IsEmpty)
                {
                    _logger.Info("WinDivert is not installed, nothing to remove");
                    return;
                }

                // Uninstall stops the service first.
                _logger.Info($"Uninstalling {installed.ServiceName} ({installed.ImagePath})");
                // Uses the name the locator found rather than the constant, so the service
                // manager's casing is kept.
                LorbeRel.Service.ServiceInstaller.Uninstall(installed.ServiceName);
            }
        }
    }
}
