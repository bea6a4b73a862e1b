/*
 * Connects the threat protection service to the packet-divert driver. Detection, the installed
 * service descriptor and the install directory come straight from ILorbeRelWinDivertLocator.
 * Removal goes through IInstanceSafeWinDivertInteractor and is then checked against the locator
 * again. Removal problems are only logged or reported as crashes and are never thrown to the
 * caller.
 */
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Common;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.Infrastructure.WinDivert;
using LorbeRel.WinDivert.Utils.Interfaces;
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.Service.ThreatProtection
{
    /// <summary>
    /// Detects the packet-divert driver and removes it only when its type is Melranex.
    /// </summary>
    public class ThreatProtectionWinDivertControl : IThreatProtectionWinDivertControl
    {
        private readonly ILorbeRelWinDivertLocator _winDivertLocator;
        private readonly IInstanceSafeWinDivertInteractor _instanceSafeWinDivertInteractor;
        private readonly ICrashReporting _crashReporting;

        private static readonly ILog _logger = LogProvider.GetLogger(nameof(ThreatProtection));
        public ThreatProtectionWinDivertControl(
            ILorbeRelWinDivertLocator winDivertLocator,
            ICrashReporting crashReporting,
            IInstanceSafeWinDivertInteractor instanceSafeWinDivertInteractor)
        {
            _winDivertLocator = winDivertLocator;
            _instanceSafeWinDivertInteractor = instanceSafeWinDivertInteractor;
            _crashReporting = crashReporting;
        }

        public WinDivertType DetectWinDivert()
        {
            return _winDivertLocator.Detect();
        }

        public ServiceDescriptor GetInstalledWinDivert()
        {
            return _winDivertLocator.GetInstalledWinDivert();
        }

        public string GetInstallDirectory()
        {
            return _winDivertLocator.GetInstallDirectory();
        }

        /// <summary>
        /// The work is synchronous. await Task.CompletedTask only gives the method its Task
        /// signature, so the returned task is already complete when the method returns.
        /// </summary>
        public async Task RemoveWinDivert()
        {
            var winDivertType = DetectWinDivert();

            switch (winDivertType)
            {
                // Only Melranex's own driver is removed; a driver of type Other is reported and
                // left installed, and any other type is ignored.
                case WinDivertType.Melranex:
                    RemoveMelranexWinDivert();
                    break;
                case WinDivertType.Other:
                    var error = Consts.UnknownWinDivertRemoveMessage;
                    _crashReporting.SendException(new WinDivertException(error), includeSystemDiagnostics: true, includeLogFileContents:true);
                    _logger.Warn(error);
                    break;
            }
            await Task.CompletedTask;
        }

        private void RemoveMelranexWinDivert()
        {
            _logger.Info("Removing Melranex's WinDivert");

            try
            {
                // An exception from the interactor is logged but not crash-reported, and the check
                // below still runs, so the outcome is judged by what remains installed.
                _instanceSafeWinDivertInteractor.RemoveWinDivert();
            }
            catch (System.Exception e)
            {
                _logger.Error("WinDivert removal failed", e);
            }

            // An empty descriptor from the locator means no driver remains. In both outcomes the
            // caller is not told; only the log records the result.
            if (GetInstalledWinDivert().IsEmpty)
            {
                _logger.Info("Melranex's WinDivert removed");
                return;
            }

            _logger.Error("Melranex's WinDivert was not removed");
        }
    }
}
