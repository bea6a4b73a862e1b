/*
 * Manages two firewall allowances for the threat protection app. One is a packet-divert whitelist
 * rule handled through IPacketDivertManager. The other is an optional Windows Firewall application
 * rule, created through the firewall COM objects and found again by its name. EnableWFPRule adds
 * the COM rule when the feature flag is on and then enables the whitelist rule, while
 * DisableWFPRule removes both. Failures are sent to crash reporting with diagnostics and log
 * contents, and logged, rather than thrown. OnBeforeShutdown runs DisableWFPRule so the rules are
 * cleared from the shutdown hook.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Liberation.PacketDivert;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.FeatureConfig;
using LorbeRel.Core.SplitTunneling;

namespace LorbeRel.Service.ThreatProtection
{
    public class ThreatProtectionWFPControl : IThreatProtectionWFPControl, IBeforeShutdown
    {
        private readonly ILorbeRelServiceFeatureConfig _featureConfig;
        private readonly IPacketDivertManager _packetDivertManager;
        private readonly ICrashReporting _crashReporting;
        /// <summary>
        /// ProgIDs of the Windows Firewall COM classes. The manager and authorized-application
        /// classes are used to add the AV rule, and the policy class is used to find and remove it.
        /// </summary>
        private readonly string _fwManagerProgID = "HNetCfg.FwMgr";
        private readonly string _fwAuthorizedAppProgID = "HNetCfg.FwAuthorizedApplication";
        private readonly string _fwPolicy2ProgID = "HNetCfg.FwPolicy2";

        /// <summary>
        /// The logger name is the string "ThreatProtection", the same one
        /// ThreatProtectionWinDivertControl uses.
        /// </summary>
        private static readonly ILog _logger = LogProvider.GetLogger(nameof(ThreatProtection));
        
        public ThreatProtectionWFPControl(
            IPacketDivertManager packetDivertManager, 
            ICrashReporting crashReporting,
            ILorbeRelServiceFeatureConfig featureConfig
            )
        {
            _packetDivertManager = packetDivertManager;
            _crashReporting = crashReporting;
            _featureConfig = featureConfig;
        }
        
        public Task OnBeforeShutdown()
        {
            return DisableWFPRule();
        }

        /// <summary>
        /// Returns true when the whitelist rule was already enabled or is enabled now, and false
        /// only when enabling throws. A failure while adding the AV rule does not change the
        /// result.
        /// </summary>
        public async Task<bool> EnableWFPRule()
        {
            // The AV rule is handled before the early return below, so it is checked and added
            // even when the whitelist rule is already on.
            var tpAvWhiteListingEnabled = await  _featureConfig.IsTPAvWhiteListingEnabled();
            if (tpAvWhiteListingEnabled) 
            {
                AddWFPRuleForAVs();    
            }

            if (_packetDivertManager.IsThreatProtectionFirewallWhitelistRuleEnabled())
            {
                return true;
            }

            try
            {
                // The rule is bound to the path from
                // ThreatProtectionConfig.GetThreatProtectionAppPath, the same path the AV rule
                // uses.
                _packetDivertManager.ThreatProtectionFirewallWhitelistRuleEnable(ThreatProtectionConfig.GetThreatProtectionAppPath());
                _logger.Info("TP WFP - WFP rule enabled");
            }
            catch (Exception e)
            {
                _crashReporting.SendException(new SplitTunnelingException("Failed to enable ThreatProtection WFP rule.", e),
                    includeSystemDiagnostics: true, includeLogFileContents: true);
                _logger.Error("Failed to enable ThreatProtection WFP rule.", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the AV rule without checking the feature flag, so a rule left from an earlier
        /// enabled state is removed too. Errors while disabling are reported and swallowed, and the
        /// task completes normally either way.
        /// </summary>
        public async Task DisableWFPRule()
        {
            RemoveWFPRuleForAVs();
            // Skipping when the rule is already off means a second call, for example from shutdown
            // after a gRPC disable, does nothing more.
            if (!_packetDivertManager.IsThreatProtectionFirewallWhitelistRuleEnabled())
            {
                return;
            }

            try
            {
                _packetDivertManager.ThreatProtectionFirewallWhitelistRuleDisable();
                _logger.Info("TP WFP - WFP rule disabled");
            }
            catch (Exception e)
            {
                _crashReporting.SendException(new SplitTunnelingException("Failed to disable ThreatProtection WFP rule.", e),
                    includeSystemDiagnostics: true, includeLogFileContents: true);
                _logger.Error("Failed to disable ThreatProtection WFP rule.", e);
            }
        }
        
        private void AddWFPRuleForAVs()
        {
            // The existence check returns false when its COM lookup fails, so in that case an add
            // is still attempted.
            if (IsAVRuleExists())
            {
                return;
            }

            try
            {
                var type = Type.GetTypeFromProgID(_fwManagerProgID);
                // dynamic binds the LocalPolicy.CurrentProfile chain at run time; only the new
                // rule object is cast to the typed interface.
                dynamic typeFwMgr = Activator.CreateInstance(type);

                // The rule is added to the current profile's authorized-applications collection,
                // but it is found and removed later by name through the FwPolicy2 rule list.
                var beforeAv = typeFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications;

                var avRule = (NetFwTypeLib.INetFwAuthorizedApplication) Activator.CreateInstance(
                    Type.GetTypeFromProgID(_fwAuthorizedAppProgID));
                // Allows the threat protection executable for any IP version, from any scope and
                // any remote address.
                avRule.Enabled = true;
                avRule.IpVersion = NetFwTypeLib.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
                avRule.Name = "DraviRel ThreatProtection AV";
                avRule.ProcessImageFileName = ThreatProtectionConfig.GetThreatProtectionAppPath();
                avRule.Scope = NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                avRule.RemoteAddresses = "*";
                beforeAv.Add(avRule);
            }
            catch (Exception e)
            {
                _crashReporting.SendException(new SplitTunnelingException("Failed to add ThreatProtection WFP AV rule.", e),
                    includeSystemDiagnostics: true, includeLogFileContents: true);
                _logger.Error("Failed to add ThreatProtection WFP rule.", e);
            }
        }

        private void RemoveWFPRuleForAVs()
        {
            if (!IsAVRuleExists())
            {
                return;
            }

            try {
                Type type = Type.GetTypeFromProgID(_fwPolicy2ProgID);
                var typePolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(type);
                // Matching uses Contains, so any rule whose name includes the AV rule name is
                // removed, not only exact matches. ToArray takes a snapshot, so the removals below
                // do not change the collection being enumerated.
                var rules = typePolicy2.Rules
                    .OfType<NetFwTypeLib.INetFwRule>()
                    .Where(x => x.Name.Contains("DraviRel ThreatProtection AV")).ToArray();

                foreach(NetFwTypeLib.INetFwRule rule in rules){
                    typePolicy2.Rules.Remove(rule.Name);
                }
            }
            catch (Exception e)
            {
                _crashReporting.SendException(new SplitTunnelingException("Failed to remove ThreatProtection WFP AV rule.", e),
                    includeSystemDiagnostics: true, includeLogFileContents: true);
                _logger.Error("Failed to remove ThreatProtection WFP rule.", e);
            }
        }
        
        /// <summary>
        /// Returns false both when no rule name contains the AV rule name and when the COM lookup
        /// throws; in the second case the error is reported first.
        /// </summary>
        private bool IsAVRuleExists()
        {
            try {
                Type type = Type.GetTypeFromProgID(_fwPolicy2ProgID);
                var typePolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(type);
                return typePolicy2.Rules
                    .OfType<NetFwTypeLib.INetFwRule>()
                    .Any(x => x.Name.Contains("DraviRel ThreatProtection AV"));
            }
            catch (Exception e)
            {
                _crashReporting.SendException(new SplitTunnelingException("Failed to check ThreatProtection WFP AV rule.", e),
                    includeSystemDiagnostics: true, includeLogFileContents: true);
                _logger.Error("Failed to check ThreatProtection WFP rule.", e);
            }
            return false;
        }
    }
}
