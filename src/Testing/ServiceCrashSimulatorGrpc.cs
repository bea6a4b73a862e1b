/*
 * Exposes a gRPC call that ends the service process at once through Environment.FailFast.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.ServiceProxy.Testing;

namespace LorbeRel.Service.Testing;

#pragma warning disable S4094
[GrpcService(typeof(IServiceCrashSimulatorGrpc))]
public class ServiceCrashSimulatorGrpc : IServiceCrashSimulatorGrpc
#pragma warning restore S4094
{
    public Task SimulateServiceCrash()
    {
        System.Environment.FailFast("Simulated Service Crash");
        // Never reached, since FailFast does not return. It is present only to satisfy the Task
        // return type.
        return Task.CompletedTask;
    }
}
