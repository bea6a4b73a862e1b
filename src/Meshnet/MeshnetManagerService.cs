/*
 * Runs the mesh network's lifecycle: it fetches keys, enables and disables the connection through
 * the connection manager, and on each Setup applies a received map by setting relay servers,
 * firewall whitelists and routing clients, then refreshing peer status. Firewall rules go first
 * through the packet-divert manager and fall back to the native firewall on failure, and
 * _isNdivertApplied records which path is active so DisableAppliedRules undoes the matching one.
 * Peer status events from the connection manager are forwarded to MeshnetPeerStatusChanged and
 * cached per hostname under an async lock. Setup prunes and replays that cache, and DisableMeshnet
 * clears it. Most public operations catch failures, report them with network interface status to
 * crash reporting, and return a failure status or empty value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Liberation.Network;
using Liberation.OS.Crypto;
using Liberation.PacketDivert;
using Liberation.Vpn.Meshnet;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Concurrency;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.FeatureConfig;
using LorbeRel.Core.Interfaces.Meshnet;
using LorbeRel.Core.Meshnet;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.Meshnet.Contracts;
using LorbeRel.Infrastructure.Api;
using LorbeRel.Service.NativeFirewall;
using LorbeRel.Shared;

namespace LorbeRel.Service.Meshnet
{
    public class MeshnetManagerService : IMeshnetManagerService
    {
        private readonly IMeshnetConnectionManager _meshnetConnectionManager;
        private readonly IMeshnetMachineUuidProvider _machineUuidProvider;
        private readonly IDerpServersRepository _derpServersRepository;
        private readonly IRandomEncryptionSession _randomEncryptionSession;
        private readonly IMapper _mapper;
        private readonly ICrashReporting _crashReporting;
        private readonly INativeFirewall _firewall;
        private readonly IDraviRelRoutingManager _draviRelRoutingManager;
        private readonly ISharedFeatureConfig _featureConfig;
        private readonly IMeshnetKeyProvider _keyProvider;
        private readonly IPacketDivertManager _packetDivertManager;
        private readonly IVpnConnectionManager _vpnConnectionManager;
        /// <summary>
        /// True only after a packet-divert reapply has succeeded. When false, the native firewall
        /// path is assumed, so DisableAppliedRules chooses which mechanism to tear down from this
        /// flag.
        /// </summary>
        private bool _isNdivertApplied;

        private readonly Melranex.Logging.Abstractions.ILog _logger = Melranex.Logging.LogProvider.GetCurrentClassLogger();
        /// <summary>
        /// Guards _vpnCachedState, which is written from peer status events and read or cleared by
        /// Setup and DisableMeshnet on other async flows.
        /// </summary>
        private readonly AsyncLock _asyncLock = new AsyncLock();
        /// <summary>
        /// Last known peer state keyed by hostname. It is pruned to the current map's hostnames on
        /// Setup and emptied on disable.
        /// </summary>
        private readonly Dictionary<string, VpnState> _vpnCachedState = new Dictionary<string, VpnState>();

        /// <summary>
        /// Set from the first address of the latest map in Setup. It stays empty if the map lists
        /// no addresses.
        /// </summary>
        public string MeshnetDeviceIP { get; private set; } = string.Empty;

        /// <summary>
        /// Raised only after the connection manager reports an enabled state, never on failure or
        /// other statuses.
        /// </summary>
        public event EventHandler MeshnetEnabled;

        /// <summary>
        /// Starts as a no-op so callers need not subscribe. Invocations use ?. so assigning null is
        /// tolerated.
        /// </summary>
        public Action<MeshnetPeerStatusArgs> MeshnetPeerStatusChanged { get; set; } = _ => { };

        public MeshnetManagerService(
            IMeshnetConnectionManager meshnetConnectionManager,
            IMapper mapper,
            ICrashReporting crashReporting,
            IMeshnetMachineUuidProvider machineUuidProvider,
            INativeFirewall firewall,
            IDraviRelRoutingManager draviRelRoutingManager,
            ISharedFeatureConfig featureConfig,
            IPacketDivertManager packetDivertManager,
            IMeshnetKeyProvider keyProvider,
            IDerpServersRepository derpServersRepository,
            IRandomEncryptionSession randomEncryptionSession,
            IVpnConnectionManager vpnConnectionManager)
        {
            _meshnetConnectionManager = meshnetConnectionManager;
            _mapper = mapper;
            _crashReporting = crashReporting;
            // Subscriptions are made here, so errors and peer updates are handled from
            // construction on, even before EnableMeshnet is called.
            _meshnetConnectionManager.ErrorOccurred += ErrorOccurred;
            _meshnetConnectionManager.PeerStatusChanged += PeerStatusChanged;
            _machineUuidProvider = machineUuidProvider;
            _firewall = firewall;
            _packetDivertManager = packetDivertManager;
            _draviRelRoutingManager = draviRelRoutingManager;
            _featureConfig = featureConfig;
            _keyProvider = keyProvider;
            _derpServersRepository = derpServersRepository;
            _randomEncryptionSession = randomEncryptionSession;
            _vpnConnectionManager = vpnConnectionManager;
        }

        public async Task<string> GetPublicKey(int activeUserId)
        {
            try
            {
                // ConfigureAwait(false) lets the continuation run off the caller's context.
                // Nothing after it depends on that context.
                return await _keyProvider.GetPublicKey(activeUserId).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to get Meshnet keys.", exception);

                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var meshnetKeyException = new MeshnetException(
                    MeshnetExceptionType.TrafficRouterTelioStartError,
                    "Failed to get Meshnet keys: " + exception.Message,
                    exception);
                meshnetKeyException.Add("NetworkInterfaces", networkInterfacesStatus);

                await _crashReporting.SendException(meshnetKeyException);

                // An empty string signals failure to callers instead of an exception.
                return string.Empty;
            }
        }

        public async Task<byte[]> GetPrivateKey(int activeUserId)
        {
            try
            {
                var key = await _keyProvider.GetPrivateKey(activeUserId).ConfigureAwait(false);

                // The key is XOR-encrypted with the user id in lowercase hex before it leaves the
                // service; for example, user 255 gives the key "ff". The receiver must use the
                // same id to decode it.
                var encryptionKey = activeUserId.ToString("x");

                var encryptedKey = StringXorEncryptor.Encrypt(key, encryptionKey);

                return encryptedKey;
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to get Meshnet keys.", exception);
                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var meshnetKeyException = new MeshnetException(
                    MeshnetExceptionType.TrafficRouterTelioStartError,
                    "Failed to get Meshnet keys: " + exception.Message,
                    exception);
                meshnetKeyException.Add("NetworkInterfaces", networkInterfacesStatus);

                await _crashReporting.SendException(meshnetKeyException);

                // An empty array, not null, marks failure.
                return Array.Empty<byte>();
            }
        }

        public async Task<MeshnetReturnStatus> EnableMeshnet(int activeUserId)
        {
            // The key is fetched outside the try block, so a key provider failure reaches the
            // caller instead of becoming MeshnetReturnStatus.Failed.
            var privateKey = await _keyProvider.GetPrivateKey(activeUserId).ConfigureAwait(false);

            try
            {
                _logger.Info("Enabling meshnet");
                var meshnetStatus = await _meshnetConnectionManager.Enable(privateKey);
                // The connection manager's status is translated by the mapper. Any non-Enabled
                // mapped value is returned as-is without raising MeshnetEnabled.
                var result = _mapper.Map<MeshnetReturnStatus>(meshnetStatus);

                if (result != MeshnetReturnStatus.Enabled)
                {
                    return result;
                }

                MeshnetEnabled?.Invoke(this, EventArgs.Empty);
                return MeshnetReturnStatus.Enabled;
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to enable Meshnet.", exception);

                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var meshnetException = new MeshnetException(
                    MeshnetExceptionType.TrafficRouterTelioStartError,
                    "Failed to enable Meshnet: " + exception.Message,
                    exception);
                meshnetException.Add("NetworkInterfaces", networkInterfacesStatus);

                await _crashReporting.SendException(meshnetException);
                return MeshnetReturnStatus.Failed;
            }
        }

        public async Task<MeshnetReturnStatus> StartNat()
        {
            try
            {
                _logger.Info("Beginning of NAT startup");
                // When the feature config has NAT turned off, startup counts as successful and no
                // routing manager call is made.
                if ((bool)await _featureConfig.IsNatEnabled() == false)
                {
                    return MeshnetReturnStatus.Enabled;
                }
                _logger.Info("Starting NAT");
                await _draviRelRoutingManager.StartNat().ConfigureAwait(false);
                _logger.Info("NAT startup finished");
                return MeshnetReturnStatus.Enabled;
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to start NAT library", exception);
                await _crashReporting.SendException(
                        new MeshnetException(
                            MeshnetExceptionType.TrafficRouterTelioStartError,
                            "Failed to start NAT library: " + exception.Message,
                            exception))
                    .ConfigureAwait(continueOnCapturedContext: false);
                return MeshnetReturnStatus.Failed;
            }
        }

        public async Task<MeshnetReturnStatus> DisableMeshnet()
        {
            try
            {
                // GetMeshnetState reports Disabled when it fails itself, so an unreadable state
                // also skips the disable path here.
                var meshnetState = await GetMeshnetState();
                if (meshnetState == MeshnetState.Disabled)
                {
                    return MeshnetReturnStatus.Enabled;
                }
                // The connection manager is told whether traffic currently exits through a mesh
                // peer. All three conditions must hold: a connection exists, it is Connected, and
                // it is flagged as an exit node connection.
                var isExitNodeConnected = _vpnConnectionManager.VpnStatus.HasConnectionValue &&
                                    _vpnConnectionManager.VpnStatus.State == VpnState.Connected &&
                                    _vpnConnectionManager.VpnStatus.Connection.ExitNodeConnection;
                _logger.Info($"Disabling meshnet (is exit node connected: {isExitNodeConnected})");
                var disableMeshnetResult = await _meshnetConnectionManager.Disable(isExitNodeConnected);
                // Mapped before cleanup, so the returned status reflects only the Disable call,
                // not the later firewall or NAT steps.
                var turnOffResult = _mapper.Map<MeshnetReturnStatus>(disableMeshnetResult);
                using (await _asyncLock.LockAsync())
                {
                    // Cached peer states are dropped so a later Setup cannot replay peers from the
                    // previous session.
                    _vpnCachedState.Clear();
                }
                _logger.Info("Disabling firewall rules");
                // Cleanup order is connection, cache, firewall, NAT. If Disable throws, none of
                // the later steps run and the method returns Failed.
                await DisableAppliedRules();
                _logger.Info("Stopping NAT");
                _draviRelRoutingManager.StopNat();
                _logger.Info("Stopped NAT");

                return turnOffResult;
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to disable Meshnet.", exception);

                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var meshnetException = new MeshnetException(
                    MeshnetExceptionType.TrafficRouterTelioStartError,
                    "Failed to disable Meshnet: " + exception.Message,
                    exception);
                meshnetException.Add("NetworkInterfaces", networkInterfacesStatus);

                await _crashReporting.SendException(meshnetException);
                return MeshnetReturnStatus.Failed;
            }
        }

        public async Task<MeshnetReturnStatus> Setup(MeshnetMap mapSettings, string[] dnsAddresses)
        {
            try
            {
                // FirstOrDefault yields null for an empty address list, which ?? turns into an
                // empty string.
                MeshnetDeviceIP = mapSettings.Addresses.FirstOrDefault() ?? string.Empty;

                // The configuration payload arrives encrypted with the session's generated key and
                // is decrypted before being handed to the connection manager.
                var decryptedConfigurationData = StringXorEncryptor.Decrypt(mapSettings.JsonResponse.Data, _randomEncryptionSession.GeneratedKey);

                _logger.Debug("Meshnet setup called with:\n " + decryptedConfigurationData);

                // Relay servers are stored before the connection is set up.
                var derpServers = DerpServersToIpArray(mapSettings);
                _derpServersRepository.SetDerpServers(derpServers);

                // The connection is configured before firewall and routing are updated.
                var setupStatus = await _meshnetConnectionManager.Setup(
                    decryptedConfigurationData,
                    MeshnetDeviceIP,
                    mapSettings.Dns.Hosts).ConfigureAwait(false);

                _logger.Info("Updating firewall rules");

                // Only peers that allow incoming connections are whitelisted. An unparsable peer
                // address throws inside GetWhiteListedPeers, which lands in the catch and returns
                // Failed after the connection setup has already run.
                await ApplyFirewallRules(GetWhiteListedPeers(mapSettings.Peers));
                _logger.Info("Updating routing peers");

                UpdateRoutingPeers(mapSettings);

                // Runs last so listeners see cached Connected peers again, limited to hostnames
                // still present in the new map.
                await RefreshPeerStatusChangedFromCache(mapSettings.Peers);

                // The result reflects only the connection manager's setup. Firewall fallback or
                // routing changes do not alter it.
                return _mapper.Map<MeshnetReturnStatus>(setupStatus);
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to setup Meshnet.", exception);

                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var meshnetException = new MeshnetException(
                    MeshnetExceptionType.TrafficRouterTelioStartError,
                    "Failed to setup Meshnet: " + exception.Message + ".",
                    exception);

                // JoinedListOfItems tolerates a null array, so the report still builds when
                // dnsAddresses is null.
                meshnetException.Add("dnsAddresses", JoinedListOfItems(dnsAddresses));
                meshnetException.Add("NetworkInterfaces", networkInterfacesStatus);

                await _crashReporting.SendException(meshnetException);

                return MeshnetReturnStatus.Failed;
            }
        }

        public async Task<MeshnetReturnStatus> ReapplyPeersPermissions(string[] whiteListStr)
        {
            try
            {
                // IPAddress.Parse throws on any malformed entry, so one bad string fails the whole
                // call before any firewall change is made.
                var whiteList = whiteListStr
                    .Select(IPAddress.Parse)
                    .ToArray();

                await ApplyFirewallRules(whiteList).ConfigureAwait(false);

                return MeshnetReturnStatus.Enabled;
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to reapply peers permissions.", exception);

                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var meshnetException = new MeshnetException(
                        MeshnetExceptionType.TrafficRouterTelioStartError,
                        "Failed to reapply peers permissions: " + exception.Message + ".",
                        exception);

                meshnetException.Add("Whitelist", JoinedListOfItems(whiteListStr));
                meshnetException.Add("NetworkInterfaces", networkInterfacesStatus);
                await _crashReporting.SendException(meshnetException);

                return MeshnetReturnStatus.Failed;
            }
        }

        public async Task<MeshnetReturnStatus> ReapplyRoutingPermissions(string[] whiteListStr, string[] localNetworkAccessListStr)
        {
            try
            {
                // Both lists are fully parsed before routing is touched, so a bad entry in either
                // leaves the current routing clients unchanged.
                var whiteList = whiteListStr
                    .Select(IPAddress.Parse)
                    .ToArray();

                var localNetworkAccessList = localNetworkAccessListStr
                    .Select(IPAddress.Parse)
                    .ToArray();

                UpdateRoutingPeers(whiteList, localNetworkAccessList);

                return MeshnetReturnStatus.Enabled;
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to reapply routing permissions.", exception);

                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var meshnetException = new MeshnetException(
                        MeshnetExceptionType.TrafficRouterTelioStartError,
                        "Failed to reapply routing permissions: " + exception.Message + ".",
                        exception);

                meshnetException.Add("Whitelist", JoinedListOfItems(whiteListStr));
                meshnetException.Add("localNetworkAccessListStr", JoinedListOfItems(localNetworkAccessListStr));
                meshnetException.Add("NetworkInterfaces", networkInterfacesStatus);
                await _crashReporting.SendException(meshnetException);

                return MeshnetReturnStatus.Failed;
            }
        }

        public async Task<MeshnetState> GetMeshnetState()
        {
            try
            {
                var meshnetState = await _meshnetConnectionManager.GetMeshnetState();

                // On success the connection manager's state is mapped. On failure the method
                // reports and returns Disabled, so callers cannot tell an error from a real
                // disabled state.
                return _mapper.Map<MeshnetState>(meshnetState);
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to get Meshnet state.", exception);

                await _crashReporting.SendException(new MeshnetException(
                    MeshnetExceptionType.TrafficRouterTelioStartError,
                    "Failed to get Meshnet state: " + exception.Message,
                    exception));

                return MeshnetState.Disabled;
            }
        }

        public async Task<string> GetMachineUUID()
        {
            try
            {
                var machineUuid = await _machineUuidProvider.GetMachineUuid().ConfigureAwait(false);

                return machineUuid;
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to get Meshnet machine UUID.", exception);

                await _crashReporting.SendException(new MeshnetException(
                    MeshnetExceptionType.TrafficRouterTelioStartError,
                    "Failed to get Meshnet machine UUID: " + exception.Message,
                    exception));

                return string.Empty;
            }
        }

        /// <summary>
        /// Disables meshnet firewall rules.
        /// </summary>
        public async Task DisableAppliedRules()
        {
            // When packet divert was not the active path, the native firewall rules are turned off
            // instead and the method ends there.
            if (!_isNdivertApplied)
            {
                _firewall.DisableMeshnetRules();
                await Task.CompletedTask;
                return;
            }
            try
            {
                // Ignore "MeshnetLayersDisable" if "MeshnetLayersEnable" has not been applied
                if (_packetDivertManager.IsMeshnetLayersEnabled())
                {
                    _packetDivertManager.MeshnetLayersDisable();
                    // The flag is reset only after layers were found enabled and disabled. If they
                    // were not enabled, the flag stays true.
                    _isNdivertApplied = false;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to disable firewall rules in NDivert", e);
                var networkInterfacesStatus = ReportingCommands.GetNetworkInterfacesStatus();
                var exception = new MeshnetException(
                    MeshnetExceptionType.NDivertMeshnetLayersEnableError,
                    "Failed to use PacketDivert MeshnetLayersDisable function",
                    e);
                exception.Add("NetworkInterfaces", networkInterfacesStatus);
                // Failures here are reported but not rethrown, so DisableMeshnet continues to stop
                // NAT.
                await _crashReporting.SendException(exception);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Cleans up all meshnet keys stored on this machine.
        /// </summary>
        public async Task CleanupKeys()
        {
            // Deletes the machine UUID, then the keys. Neither call is guarded, so a failure in
            // the first skips the second and propagates to the caller.
            _machineUuidProvider.DeleteUuid();
            _keyProvider.DeleteKeys();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Formats an array for crash reports: items "a" and "b" give "[a,b]", a null array gives
        /// "null", and an empty array gives "[]".
        /// </summary>
        private static string JoinedListOfItems<T>(T[] items) => items != null ? $"[{string.Join(",", items.Select(it => it.ToString()))}]" : "null";

        private void UpdateRoutingPeers(MeshnetMap mapSettings)
        {
            // Each permitted peer contributes one entry per address, so a peer with two addresses
            // adds two IPs.
            var routingClients = mapSettings.Peers
                .Where(peer => peer.AllowPeerTrafficRouting)
                .SelectMany(peer => peer.Addresses, (peer, peerAddress) => IPAddress.Parse(peerAddress))
                .ToArray();

            _logger.Info("Whitelisted peers with allow traffic routing permission {ips}",
                IpsStringBuilder(routingClients));

            // Built independently of the routing list, so a peer with both permissions appears in
            // both arrays.
            var localNetworkAccessList = mapSettings.Peers
                .Where(peer => peer.AllowPeerLocalNetworkAccess)
                .SelectMany(peer => peer.Addresses, (peer, peerAddress) => IPAddress.Parse(peerAddress))
                .ToArray();

            _logger.Info("Whitelisted peers with allowed local network permission {ips}",
                IpsStringBuilder(localNetworkAccessList));

            UpdateRoutingPeers(routingClients, localNetworkAccessList);
        }

        private void UpdateRoutingPeers(IPAddress[] routingClients, IPAddress[] localNetworkAccessList)
        {
            // Both lists are passed together in one call, so each call supplies the complete
            // client set for both permissions.
            _draviRelRoutingManager.AddClients(routingClients, localNetworkAccessList);
        }

        private async Task ApplyFirewallRules(IPAddress[] whiteList)
        {
            // Interface status is captured before the change so a failure report can show state
            // both before and after the attempt.
            var interfacesStatusBeforeChanged = ReportingCommands.GetNetworkInterfacesStatus();
            try
            {
                // Reapply replaces the whitelist on the named adapter. The flag is set only after
                // this call returns without throwing.
                _packetDivertManager.MeshnetLayersReapply(Core.Common.Consts.NordlynxAdapterName, whiteList);
                _isNdivertApplied = true;
                _logger.Info("Applied firewall rules with Ndivert");
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to apply firewall rules in NDivert", exception);
                var networkInterfacesStatusAfterChanged = ReportingCommands.GetNetworkInterfacesStatus();
                var ndivertException = new MeshnetException(
                        MeshnetExceptionType.NDivertMeshnetLayersEnableError,
                        "Failed to use PacketDivert MeshnetLayersEnable.",
                        exception);

                var whitelistParameter = JoinedListOfItems(whiteList);

                // Records the flag's value before the reset below. Because a failed reapply never
                // sets it, this shows whether an earlier reapply had succeeded.
                ndivertException.Add("IsNdivertApplied", _isNdivertApplied);
                ndivertException.Add("Whitelist", whitelistParameter);
                ndivertException.Add("NetworkInterfacesBefore", interfacesStatusBeforeChanged);
                ndivertException.Add("NetworkInterfacesAfter", networkInterfacesStatusAfterChanged);

                await _crashReporting.SendException(ndivertException).ConfigureAwait(false);

                _isNdivertApplied = false;
                // Falls back to the native firewall with the same whitelist, leaving
                // _isNdivertApplied false so a later disable targets the native rules.
                ApplyLegacyFirewallRules(whiteList);
            }
            await Task.CompletedTask;
        }

        private IPAddress[] GetWhiteListedPeers(MeshnetMapPeer[] peers)
        {
            // Only peers with AllowIncomingConnections are kept, flattened to all their addresses.
            // IPAddress.Parse throws on any malformed address.
            var whiteList = peers.Where(peer => peer.AllowIncomingConnections)
                .SelectMany(peer => peer.Addresses, (peer, peerAddress) => IPAddress.Parse(peerAddress))
                .ToArray();

            return whiteList;
        }

        private void ApplyLegacyFirewallRules(IPAddress[] whitelist)
        {
            _logger.Info("Using Liberation.Native.Firewall to apply meshnet firewall rules");
            // The zero argument is passed through unchanged to the native firewall's meshnet rules
            // call.
            _firewall.EnableMeshnetRules(Core.Common.Consts.NordlynxAdapterName, 0, whitelist);
        }

        private void ErrorOccurred(object sender, MeshnetErrorOccurredEventArgs e)
        {
            // Connection manager errors are forwarded to crash reporting and logged. The handler
            // does not change meshnet state.
            _crashReporting.SendException(new TelioMeshnetException(e.ManagerError), true);
            _logger.Error(e.ManagerError.ErrorMessage);
        }

        private void PeerStatusChanged(object sender, MeshnetPeerStatusArgs peerStatus)
        {
            // Listeners are notified first and synchronously. The cache update that follows waits
            // for the lock and is not awaited here.
            MeshnetPeerStatusChanged?.Invoke(peerStatus);
            UpdatePeerState(peerStatus).SafeDiscard();
        }

        private async Task UpdatePeerState(MeshnetPeerStatusArgs peerStatus)
        {
            using (await _asyncLock.LockAsync())
            {
                // Keyed by hostname, so a newer status for the same peer overwrites the older one.
                _vpnCachedState[peerStatus.Hostname] = peerStatus.PeerState;
            }
        }

        private async Task RefreshPeerStatusChangedFromCache(MeshnetMapPeer[] mapSettingsPeers)
        {
            using (await _asyncLock.LockAsync())
            {
                // Peer hostnames from the new map. Duplicates collapse in the set, so each cached
                // hostname is checked once.
                var peersExisting = new HashSet<string>(mapSettingsPeers.Select(peer => peer.Hostname));

                // Keys are copied to an array first, because removing from a Dictionary while
                // enumerating its Keys would throw.
                var itemsToBeRemoved = _vpnCachedState.Keys.Where(key => !peersExisting.Contains(key)).ToArray();
                foreach (var key in itemsToBeRemoved)
                {
                    _vpnCachedState.Remove(key);
                }

                foreach (var vpnState in _vpnCachedState)
                {
                    // Only Connected peers are replayed. Other states stay cached but are not
                    // re-announced, and listeners are called while the lock is held.
                    if (vpnState.Value == VpnState.Connected)
                    {
                        MeshnetPeerStatusChanged?.Invoke(new MeshnetPeerStatusArgs(vpnState.Value, vpnState.Key));
                    }
                }
            }
        }

        private static IPAddress[] DerpServersToIpArray(MeshnetMap mapSettings)
        {
            // Entries whose Ipv4 text does not parse are skipped instead of throwing, unlike peer
            // addresses elsewhere in this class.
            return mapSettings.DerpServers
                .Select(x => x.Ipv4)
                .Where(ipString => IPAddress.TryParse(ipString, out _))
                .Select(IPAddress.Parse)
                .ToArray();
        }

        private string IpsStringBuilder(IPAddress[] ipAddresses)
        {
            // Each address is followed by a space, so output has a trailing space, and an empty
            // array yields an empty string.
            return ipAddresses.Aggregate(string.Empty, (current, ipAddress) => current + ipAddress + " ");
        }
    }
}
