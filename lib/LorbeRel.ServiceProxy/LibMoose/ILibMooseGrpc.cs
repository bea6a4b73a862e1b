/*
 * IPC contract to start the LibMoose worker and to switch its event sending on or off.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.LibMoose
{
    public interface ILibMooseGrpc : IGrpcServiceBuilder
    {
        Task<bool> StartLibMooseWorker(bool sendEvents);
        Task<bool> ToggleEventSend(bool doSentEvents);
    }
}
