/*
 * Contract for the meshnet lifecycle: enabling it per user id, configuring it from a map and DNS
 * addresses, reapplying peer and routing permissions from whitelists, reporting state and
 * disabling it. Most operations run asynchronously and return a MeshnetReturnStatus, while
 * enablement is announced through an event.
 */
using System;
using System.Threading.Tasks;
using LorbeRel.Core.Meshnet;
using Liberation.Vpn.Meshnet;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.Meshnet.Contracts;

namespace LorbeRel.Service.Meshnet
{
    public interface IMeshnetManagerService
    {
        event EventHandler MeshnetEnabled;
        Action<MeshnetPeerStatusArgs> MeshnetPeerStatusChanged { get; set; }
        string MeshnetDeviceIP { get; }

        Task<string> GetPublicKey(int activeUserId);
        Task<MeshnetReturnStatus> EnableMeshnet(int activeUserId);
        /// <summary>
        /// Unlike GetPublicKey, which yields a string, the private key comes back as raw bytes.
        /// </summary>
        Task<byte[]> GetPrivateKey(int activeUserId);
        Task<MeshnetReturnStatus> StartNat();
        Task<MeshnetReturnStatus> DisableMeshnet();
        Task<MeshnetReturnStatus> Setup(MeshnetMap mapSettings, string[] dnsAddresses);
        Task<MeshnetReturnStatus> ReapplyPeersPermissions(string[] whiteList);
        Task<MeshnetReturnStatus> ReapplyRoutingPermissions(string[] whiteList, string[] localNetwowrkAccessStrings);

        Task<MeshnetState> GetMeshnetState();
        Task<string> GetMachineUUID();

        Task DisableAppliedRules();
        Task CleanupKeys();
    }
}
