/*
 * Contract for starting and stopping NAT for client addresses plus a local-network access list,
 * with settable callbacks receiving each client's IPAddress on connect or disconnect.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace LorbeRel.Service.Meshnet
{
    public interface IDraviRelRoutingManager
    {
        Action<IPAddress> ClientConnected { get; set; }
        Action<IPAddress> ClientDisconnected { get; set; }
        Task StartNat();
        void AddClients(IPAddress[] clientsIPAddresses, IPAddress[] localNetworkAccessList);
        void StopNat();
    }
}
