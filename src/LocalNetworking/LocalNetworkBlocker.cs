/*
 * Blocks and unblocks local network traffic, preferring the packet-divert driver and falling back
 * to the native firewall when the driver call throws. A private flag records which mechanism made
 * the block so that Unblock reverses it with the same one. Driver failures are logged and sent to
 * crash reporting instead of being thrown. All the work runs synchronously before the returned
 * task completes.
 */
using System;
using System.Threading.Tasks;
using Liberation.PacketDivert;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Service.NativeFirewall;

namespace LorbeRel.Service.LocalNetworking
{
    public class LocalNetworkBlocker
    {
        private readonly INativeFirewall _firewall;
        private readonly IPacketDivertManager _packetDivertManager;
        private readonly ICrashReporting _crashReporting;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        /// <summary>
        /// True after Block succeeded or found the driver block already on. It is false at first
        /// and after a driver failure. Unblock reads it to choose between the driver and the legacy
        /// firewall.
        /// </summary>
        private bool _usedNewLocalNetworkBlock;

        public LocalNetworkBlocker(
            INativeFirewall firewall,
            IPacketDivertManager packetDivertManager,
            ICrashReporting crashReporting)
        {
            _firewall = firewall;
            _packetDivertManager = packetDivertManager;
            _crashReporting = crashReporting;
        }

        public async Task Block()
        {
            try
            {
                // If the block is already on, it may have been made by an earlier run; the flag is
                // set so Unblock undoes it on the packet-divert path.
                if (_packetDivertManager.IsLocalNetworkBlockEnabled())
                {
                    _log.Info("LocalNetworkBlock already enabled.");
                    _usedNewLocalNetworkBlock = true;
                    await Task.CompletedTask;
                    return;
                }

                _log.Info("Using PacketDivert function LocalNetworkBlockEnable");
                _packetDivertManager.LocalNetworkBlockEnable();
                _usedNewLocalNetworkBlock = true;
            }
            catch (Exception e)
            {
                // Cleared before falling back, so the next Unblock goes to the legacy firewall
                // instead of the driver.
                _usedNewLocalNetworkBlock = false;
                _log.Error("Failed to use LocalNetworkBlockEnable", e);
                _crashReporting.SendException(new LocalNetworkBlockException("Failed to use PacketDivert LocalNetworkBlockEnable function", e));
                // This runs inside the catch block, so an exception from the legacy firewall
                // leaves Block and reaches the caller.
                BlockLegacy();
            }
            await Task.CompletedTask;
        }

        public async Task Unblock()
        {
            if (_usedNewLocalNetworkBlock)
            {
                try
                {
                    _log.Info("Using PacketDivert function LocalNetworkBlockDisable");
                    // A failure here is reported but not retried through the firewall, and the
                    // flag stays true, so the next Unblock tries the driver again.
                    _packetDivertManager.LocalNetworkBlockDisable();
                }
                catch (Exception e)
                {
                    _log.Error("Failed to use PacketDivert LocalNetworkBlockDisable function", e);
                    _crashReporting.SendException(new LocalNetworkBlockException("Failed to use PacketDivert LocalNetworkBlockDisable function", e));
                }
            }
            else
            {
                UnblockLegacy();
            }
            await Task.CompletedTask;
        }

        private void UnblockLegacy()
        {
            _log.Info("Using Liberation.Native function LocalNetworkBlockDisable");
            // Returns early when local traffic is already allowed, so repeated unblocking does
            // nothing.
            if (_firewall.IsLocalNetworkEnabled())
            {
                return;
            }

            _firewall.EnableLocalNetwork();
        }

        private void BlockLegacy()
        {
            _log.Info("Using Liberation.Native function LocalNetworkBlockEnable");
            // Mirrors UnblockLegacy: it disables local traffic only when the firewall currently
            // allows it, so repeated calls do nothing.
            if (!_firewall.IsLocalNetworkEnabled())
            {
                return;
            }

            _firewall.DisableLocalNetwork();
        }
    }
}
