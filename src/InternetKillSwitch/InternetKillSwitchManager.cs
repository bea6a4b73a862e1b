/*
 * Turns the internet kill switch on and off, trying the packet-divert manager first and falling
 * back to the native firewall. A private state field records which path was used. It becomes
 * UsedNewNDivert when packet divert succeeds and UsedOldNDivertDriverException when packet divert
 * throws. Once in that second state, later DisableInternet calls go straight to the firewall,
 * because nothing here sets the state back. EnableInternet uses packet divert only when the state
 * is UsedNewNDivert and uses the firewall otherwise. Packet-divert failures are logged and sent to
 * crash reporting, while firewall calls are not wrapped. DisableInternet is async in signature but
 * runs all its work synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Liberation.PacketDivert;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Service.NativeFirewall;
using LorbeRel.Service.Security;
using LorbeRel.Core.Errors;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.Settings;

namespace LorbeRel.Service.InternetKillSwitch
{
    public class InternetKillSwitchManager : IInternetKillSwitchManager
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly INativeFirewall _firewall;
        private readonly IPacketDivertManager _packetDivertManager;
        private readonly ICrashReporting _crashReporting;
        private readonly ISettingsManager _settings;
        private readonly IDerpServersRepository _derpServersRepository;
        /// <summary>
        /// Holds the enum's default value until the first DisableInternet call sets it.
        /// </summary>
        private NDivertStates _nDivertState;

        public InternetKillSwitchManager(INativeFirewall firewall, IPacketDivertManager packetDivertManager, ICrashReporting crashReporting, ISettingsManager settings, IDerpServersRepository derpServersRepository)
        {
            _firewall = firewall;
            _packetDivertManager = packetDivertManager;
            _crashReporting = crashReporting;
            _settings = settings;
            _derpServersRepository = derpServersRepository;
        }
        
        public async Task DisableInternet(IEnumerable<string> appsToWhitelist, string whitelistedInterface, bool forceUpdateKillSwitch, bool disableAllowIncomingConnection = false)
        {
            // Every state except the fallback state, including the initial default, tries packet
            // divert first.
            if (_nDivertState != NDivertStates.UsedOldNDivertDriverException)
            {
                DisableInternetPacketDivert(appsToWhitelist, whitelistedInterface, forceUpdateKillSwitch, disableAllowIncomingConnection);
                
                return;
            }

            DisableInternetLegacy(appsToWhitelist, whitelistedInterface, forceUpdateKillSwitch);
        }
        
        public void EnableInternet()
        {
            // Before any successful packet-divert call, and after a fallback, internet is
            // re-enabled through the firewall.
            if (_nDivertState == NDivertStates.UsedNewNDivert)
            {
                EnableInternetPacketDivert();

                return;
            }
            
            EnableInternetLegacy();
        }
        
        private void DisableInternetPacketDivert(IEnumerable<string> appsToWhitelist, string whitelistedInterface, bool forceUpdateKillSwitch, bool disableAllowIncomingConnection)
        {
            try
            {
                // An already active switch is left alone unless a forced update reapplies it with
                // the new whitelist. In the unforced case the state field is not touched.
                if (_packetDivertManager.IsInternetKillSwitchEnabled())
                {
                    if (forceUpdateKillSwitch)
                    {
                        ReapplyPacketDivertKillSwitch(appsToWhitelist, whitelistedInterface, disableAllowIncomingConnection);
                    }

                    return;                
                }
                
                _log.Info("Using PacketDivert function DisableInternet");
                // Incoming connections are allowed only when the caller did not disable them and
                // the setting allows them. A disableAllowIncomingConnection value of true always
                // passes false.
                _packetDivertManager.EnableInternetKillSwitch(appsToWhitelist, whitelistedInterface, _derpServersRepository.GetAll(), disableAllowIncomingConnection ? false : _settings.GetAllowIncomingConnection());

                _nDivertState = NDivertStates.UsedNewNDivert;
            }
            catch (Exception e)
            {
                // Removes any packet-divert switch that may have been applied before the firewall
                // takes over.
                EnableInternetPacketDivert();
                _log.Error("Failed to use PacketDivert KillSwitch", e);
                _crashReporting.SendException(new KillSwitchException("Failed to use PacketDivert KillSwitch", e));
                DisableInternetLegacy(appsToWhitelist, whitelistedInterface, forceUpdateKillSwitch);

                _nDivertState = NDivertStates.UsedOldNDivertDriverException;
            }
        }

        private void ReapplyPacketDivertKillSwitch(IEnumerable<string> appsToWhitelist, string whitelistedInterface, bool disableAllowIncomingConnection)
        {
            _log.Info("Using PacketDivert function ReapplyKillSwitch to Force update DisableInternet");

            _packetDivertManager.ReapplyInternetKillSwitch(appsToWhitelist, whitelistedInterface, 
                _derpServersRepository.GetAll(),  disableAllowIncomingConnection ? false : _settings.GetAllowIncomingConnection());

            _nDivertState = NDivertStates.UsedNewNDivert;
        }

        private void EnableInternetPacketDivert()
        {
            try
            {
                // If packet divert has no active switch, there is nothing to undo.
                if (!_packetDivertManager.IsInternetKillSwitchEnabled())
                {
                    return;
                }
                
                _log.Info("Using PacketDivert function EnableInternet");

                _packetDivertManager.DisableInternetKillSwitch();
            }
            catch (Exception e)
            {
                _log.Error("Failed to enable internet on PacketDivert", e);
                _crashReporting.SendException(new KillSwitchException("Failed to enable internet on PacketDivert", e));
            }
        }
        
        private void DisableInternetLegacy(IEnumerable<string> appsToWhitelist, string whitelistedInterface, bool forceUpdateKillSwitch)
        {
            // When the firewall has already blocked the internet, the call is skipped unless a
            // forced update asks to apply the whitelist again.
            if (!_firewall.IsInternetEnabled() && !forceUpdateKillSwitch)
            {
                return;
            }
            
            _firewall.DisableInternet(appsToWhitelist.ToList(), whitelistedInterface);
        }

        private void EnableInternetLegacy()
        {
            // Already enabled internet makes this a no-op.
            if (_firewall.IsInternetEnabled())
            {
                return;
            }
            
            _firewall.EnableInternet();
        }
    }
}
