/*
 * IPC contract for controlling Meshnet in the service: turning it on and off, NAT, per-user keys,
 * peer and routing permissions, DNS setup and firewall rules. Several calls report a
 * MeshnetReturnStatus instead of throwing on a known outcome.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Meshnet;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.Meshnet.Contracts;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Meshnet
{
    public interface IMeshnetManagerTunnelGrpc : IGrpcServiceBuilder
    {
        Task EnableTemporaryLeakProtection(string[] whitelistedApps);
        Task DisableAppliedRules();
        /// <summary>
        /// Key lookups and enabling take the active user's id, so each user has their own keys.
        /// </summary>
        Task<byte[]> GetPrivateKey(int activeUserId);
        Task<MeshnetReturnStatus> EnableMeshnet(int activeUserId);
        Task<MeshnetReturnStatus> StartNat();
        Task<MeshnetReturnStatus> DisableMeshnet();
        Task<string> GetMachineUUID();
        Task<MeshnetState> GetMeshnetState();
        Task<string> GetPublicKey(int activeUserId);
        Task<MeshnetReturnStatus> ReapplyPeersPermissions(string[] whiteList);
        Task<MeshnetReturnStatus> ReapplyRoutingPermissions(string[] whiteList, string[] localNetworkAccessStrings);
        Task<MeshnetReturnStatus> Setup(MeshnetMap mapSettings, string[] dnsAddresses);
        Task CleanupKeys();
        /// <summary>
        /// The rule name given here is the same kind of name DisableFirewallRule takes.
        /// </summary>
        Task<bool> EnableFirewallPort(string appName, string ruleName, uint port);
        Task<bool> DisableFirewallRule(string ruleName);
    }
}
