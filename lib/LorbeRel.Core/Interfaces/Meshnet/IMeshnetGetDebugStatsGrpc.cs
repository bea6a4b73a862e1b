using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Core.Models.Meshnet;

namespace LorbeRel.Core.Interfaces.Meshnet
{
    public interface IMeshnetGetDebugStatsGrpc : IGrpcServiceBuilder
    {
        Task<MeshnetDebugStats> ServiceValues();
    }
}
