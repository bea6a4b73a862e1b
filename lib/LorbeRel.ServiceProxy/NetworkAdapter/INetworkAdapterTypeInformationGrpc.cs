/*
 * IPC contract returning type information about the machine's main network adapter.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Models.NetworkAdapter;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.NetworkAdapter
{
    public interface INetworkAdapterTypeInformationGrpc : IGrpcServiceBuilder
    {
        Task<NetworkAdapterTypeInformation> GetMainNetworkAdapterInformation();
    }
}
