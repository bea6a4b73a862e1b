/*
 * Serves the Meshnet management gRPC contract inside the service. Most calls pass straight through
 * to the Meshnet manager service. Firewall calls go to Telio and return false on failure instead
 * of throwing. In the other direction, the constructor hooks routing client connect and disconnect
 * and peer status changes. Each of these is forwarded through the callback pipe caller obtained
 * from pipe discovery. The constructor overwrites any handlers already set on the routing manager
 * and the Meshnet service.
 */
using AutoMapper;
using Liberation.Vpn.Meshnet;
using Liberation.Vpn.Meshnet.Service;
using Liberation.Vpn.Telio.Management.Interfaces;
using MediatR;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Communication.Ipc.Discovery;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Meshnet;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.Meshnet.Contracts;
using LorbeRel.Service.Security;
using LorbeRel.Service.SessionManagement.Notifications;
using LorbeRel.ServiceProxy.Meshnet;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LorbeRel.Service.Meshnet
{
    public class MeshnetManagerTunnel : IGrpcService<IMeshnetManagerTunnelGrpc>, IMeshnetManagerTunnelGrpc
    {
        private readonly IMeshnetManagerService _meshnetManagerService;
        private readonly ITemporaryLeakProtectionService _temporaryLeakProtectionService;
        private readonly ITelioBase _telio;
        private readonly IMapper _mapper;
        private readonly PipeCaller<IMeshnetEventsCallbackGrpc> _client;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public MeshnetManagerTunnel(
            IMeshnetManagerService meshnetManagerService,
            IDraviRelRoutingManager draviRelRoutingManager,
            ITemporaryLeakProtectionService temporaryLeakProtectionService,
            IPipeDiscovery pipeDiscovery,
            ITelioBase telio,
            IMapper mapper)
        {
            _mapper = mapper;
            _meshnetManagerService = meshnetManagerService;
            _temporaryLeakProtectionService = temporaryLeakProtectionService;
            // The caller is obtained once here and reused for every callback.
            _client = pipeDiscovery.GetCaller<IMeshnetEventsCallbackGrpc>();
            _telio = telio;

            // The routing manager holds Action delegates, so the Task from ClientConnected and
            // ClientDisconnected is not awaited by it.
            draviRelRoutingManager.ClientConnected = o =>
            ClientConnected(o);

            draviRelRoutingManager.ClientDisconnected = o =>
            ClientDisconnected(o);

            _meshnetManagerService.MeshnetPeerStatusChanged = peer =>
            PeerStatusChanged(peer);
        }

        public async Task EnableTemporaryLeakProtection(string[] whitelistedApps)
        {
            // Leak protection is applied synchronously; the method finishes once the service call
            // returns.
            _temporaryLeakProtectionService.EnableTemporaryLeakProtection(whitelistedApps);
            await Task.CompletedTask;
        }

        public Task DisableAppliedRules()
        {
            return _meshnetManagerService.DisableAppliedRules();
        }

        public Task<byte[]> GetPrivateKey(int activeUserId)
        {
            return _meshnetManagerService.GetPrivateKey(activeUserId);
        }

        public async Task<MeshnetReturnStatus> EnableMeshnet(int activeUserId)
        {
            return await _meshnetManagerService.EnableMeshnet(activeUserId);
        }

        public Task<MeshnetReturnStatus> StartNat()
        {
            return _meshnetManagerService.StartNat();
        }

        public Task<MeshnetReturnStatus> DisableMeshnet()
        {
            return _meshnetManagerService.DisableMeshnet();
        }

        public Task<string> GetMachineUUID()
        {
            return _meshnetManagerService.GetMachineUUID();
        }

        public Task<MeshnetState> GetMeshnetState()
        {
            return _meshnetManagerService.GetMeshnetState();
        }

        public Task<string> GetPublicKey(int activeUserId)
        {
            return _meshnetManagerService.GetPublicKey(activeUserId);
        }

        public Task<MeshnetReturnStatus> ReapplyPeersPermissions(string[] whiteList)
        {
            return _meshnetManagerService.ReapplyPeersPermissions(whiteList);
        }

        public Task<MeshnetReturnStatus> ReapplyRoutingPermissions(string[] whiteList, string[] localNetworkAccessStrings)
        {
            return _meshnetManagerService.ReapplyRoutingPermissions(whiteList, localNetworkAccessStrings);
        }

        public Task<MeshnetReturnStatus> Setup(MeshnetMap mapSettings, string[] dnsAddresses)
        {
            return _meshnetManagerService.Setup(mapSettings, dnsAddresses);
        }

        public Task CleanupKeys()
        {
            return _meshnetManagerService.CleanupKeys();
        }

        public async Task<bool> EnableFirewallPort(string appName, string ruleName, uint port)
        {
            try
            {
                // In the default unchecked context the cast keeps only the low 16 bits, so a port
                // of 65536 becomes 0.
                await _telio.SetFirewallPermissionForMelranexDrop(appName, ruleName, (ushort)port);
            }
            catch (Exception e)
            {
                _log.Error("Exception when enabling firewall rule for libDrop.", e);
                // Any exception becomes false, so callers learn only of success or failure and the
                // details stay in the log.
                return false;
            }
            return true;
        }

        public async Task<bool> DisableFirewallRule(string ruleName)
        {
            try
            {
                await _telio.DisableFirewallRule(ruleName);
            }
            catch (Exception e)
            {
                _log.Error("Exception when enabling firewall rule for libDrop.", e);
                return false;
            }
            return true;
        }

        private async Task ClientConnected(IPAddress clientIPAddress)
        {
            // The address crosses the pipe as its string form, sent through InvokeFirst on the
            // callback caller.
            await _client.InvokeFirst(async client => await client.OnClientConnectedGrpc(clientIPAddress.ToString()));
        }

        private async Task ClientDisconnected(IPAddress clientIPAddress)
        {
            await _client.InvokeFirst(async client => await client.OnClientDisconnectedGrpc(clientIPAddress.ToString()));
        }

        private async Task PeerStatusChanged(MeshnetPeerStatusArgs peerStatus)
        {
            // The peer's state is mapped by AutoMapper to the core VpnState and sent together with
            // the peer hostname.
            await _client.InvokeFirst(async client => await client.PeerStatusChangedGrpc(new MeshnetPeerStatusChanged(_mapper.Map<Core.Models.Vpn.VpnState>(peerStatus.PeerState), peerStatus.Hostname)));
        }
    }
}
