/*
 * Testing IPC contract that asks the service to simulate a crash.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Testing
{
    public interface IServiceCrashSimulatorGrpc : IGrpcServiceBuilder
    {
        Task SimulateServiceCrash();
    }
}
