/*
 * Converts between VPN library types and the proxy contract types used by the service. Plain enum
 * conversions go through the AutoMapper IMapper. Event args and settings are built by hand, using
 * the private overloads for nested state, error and reconnect types. Connections are never
 * converted: the proxy connection is read back from the library connection's Tag and cast to
 * VpnConnectionProxy.
 */
using System.Linq;
using AutoMapper;
using LorbeRel.ServiceProxy.Settings;
using LorbeRel.ServiceProxy.SplitTunneling;
using Liberation.PacketDivert.Models;
using Liberation.Vpn.VPN;
using LorbeRel.Service.Settings.Models;
using Melranex.Logging;
using ServiceSettings = LorbeRel.Service.Settings.Models.SplitTunnelingSettings;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.Service.VpnService
{
    public sealed class ProxyContractsMapper
    {
        private static readonly Melranex.Logging.Abstractions.ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly IMapper _mapper;

        public ProxyContractsMapper(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// OpenVpnConfig uses this to turn the connection's proxy protocol into the core
        /// VpnProtocol.
        /// </summary>
        public VpnProtocol Map(VpnProtocolProxy proxy) =>
            _mapper.Map<VpnProtocol>(proxy);

        /// <summary>
        /// The cast to VpnConnectionProxy throws InvalidCastException if the Tag holds another
        /// type. A null Tag gives a null connection.
        /// </summary>
        public VpnStateChangedArgsProxy Map(VpnStatusChangedEventArgs e, System.TimeSpan durationSinceLastStateChange) =>
            new VpnStateChangedArgsProxy(
                Map(e.Status.State),
                e.Status.IsReconnecting,
                (VpnConnectionProxy)e.Status.Connection.Tag,
                durationSinceLastStateChange,
                e.VPNProviderVersion);

        /// <summary>
        /// The connection is read only when HasConnectionValue is true; otherwise the proxy carries
        /// a null connection.
        /// </summary>
        public VpnConnectionStatusProxy Map(VpnStatus e, System.TimeSpan durationSinceLastStateChange) =>
            new VpnConnectionStatusProxy(
                e.HasConnectionValue ? (VpnConnectionProxy)e.Connection.Tag : null,
                Map(e.State),
                e.IsReconnecting,
                durationSinceLastStateChange);
        /// <summary>
        /// The last constructor argument is always an empty string.
        /// </summary>
        public VpnErrorOccurredArgsProxy Map(VpnErrorOccurredEventArgs e, System.TimeSpan durationSinceLastStateChange) =>
            new VpnErrorOccurredArgsProxy(
                Map(e.ManagerError),
                (VpnConnectionProxy)e.Connection.Tag,
                Map(e.State),
                durationSinceLastStateChange,
                e.VPNProviderVersion,
                "");

        public VpnReconnectOnErrorOccurredEventArgsProxy Map(VpnReconnectOnErrorOccurredEventArgs e) =>
            new VpnReconnectOnErrorOccurredEventArgsProxy(
                e.ErrorText,
                Map(e.VpnReconnectErrorType)
            );

        /// <summary>
        /// Each application is copied field by field into a new AppInfo with path, name, type and
        /// startup arguments.
        /// </summary>
        public KillSwitchSettings Map(KillSwitchSettingsProxy settings) =>
            new KillSwitchSettings(
                settings.Enabled,
                settings.Applications.Select(a => new AppInfo
                {
                    Path = a.Path,
                    Name = a.Name,
                    AppType = a.AppType,
                    StartupArgs = a.StartupArgs,
                })
            );

        /// <summary>
        /// Whitelist entries are plain paths, so each AppInfo gets only Path set.
        /// </summary>
        public InternetKillSwitchSettings Map(InternetKillSwitchSettingsProxy settings) =>
            new InternetKillSwitchSettings(
                settings.Enabled,
                settings.WhitelistApps.Select(a => new AppInfo { Path = a }),
                settings.FullMode);

        /// <summary>
        /// This follows the kill switch mapping, but targets the service split tunnelling settings.
        /// The enabled flag and mode are passed through unchanged.
        /// </summary>
        public ServiceSettings Map(SplitTunnelingSettingsProxy settings) =>
            new ServiceSettings(
                settings.SplitTunnelingEnabled,
                settings.ServiceSplitTunnelingMode,
                settings.Apps.Select(a => new AppInfo
                {
                    Path = a.Path,
                    Name = a.Name,
                    StartupArgs = a.StartupArgs,
                    AppType = a.AppType
                })
            );

        /// <summary>
        /// The error type goes through AutoMapper, and the message is copied as is.
        /// </summary>
        private VpnErrorProxy Map(VpnManagerError error) =>
            new VpnErrorProxy(_mapper.Map<VpnErrorTypeProxy>(error.ErrorType), error.ErrorMessage);

        private VpnStateProxy Map(Liberation.Vpn.VPN.VpnState vpnState) =>
            _mapper.Map<VpnStateProxy>(vpnState);

        private VpnReconnectErrorTypeProxy Map(VpnReconnectErrorType vpnReconnectErrorType) =>
            _mapper.Map<VpnReconnectErrorTypeProxy>(vpnReconnectErrorType);

        /// <summary>
        /// The target AppType is the one resolved by this file's using directives, not the core
        /// model type passed in.
        /// </summary>
        public AppType Map(LorbeRel.Core.Models.Settings.AppType appType) =>
            _mapper.Map<AppType>(appType);
    }
}
