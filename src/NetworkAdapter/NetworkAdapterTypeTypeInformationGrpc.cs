/*
 * Serves the main network adapter's description and type as a gRPC service, reading them through
 * the cached repository and reducing the full adapter information to those two fields.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Network;
using LorbeRel.Core.Models.NetworkAdapter;
using LorbeRel.ServiceProxy.NetworkAdapter;

namespace LorbeRel.Service.NetworkAdapter;

[GrpcService("LorbeRel.Service.NetworkAdapter.NetworkAdapterTypeTypeInformationGrpc", typeof(INetworkAdapterTypeInformationGrpc))]
public class NetworkAdapterTypeTypeInformationGrpc : INetworkAdapterTypeInformationGrpc
{
    private readonly IMainNetworkAdapterInformationRepository _mainNetworkAdapterInformationRepository;

    public NetworkAdapterTypeTypeInformationGrpc(IMainNetworkAdapterInformationRepository mainNetworkAdapterInformationRepository)
    {
        _mainNetworkAdapterInformationRepository = mainNetworkAdapterInformationRepository;
    }

    /// <summary>
    /// Marked async but awaits nothing, so it completes synchronously on the caller's thread,
    /// including any wait on the repository's lock.
    /// </summary>
    public async Task<NetworkAdapterTypeInformation> GetMainNetworkAdapterInformation()
    {
        var mainAdapterInformation = _mainNetworkAdapterInformationRepository.GetAndUpdateMainNetworkAdapterInformation();
        // A missing adapter yields the Empty value rather than null, so clients need no null
        // check.
        if (mainAdapterInformation == null)
        {
            return NetworkAdapterTypeInformation.Empty;
        }
        
        return new NetworkAdapterTypeInformation(mainAdapterInformation.Description, mainAdapterInformation.Type);
    }
}
