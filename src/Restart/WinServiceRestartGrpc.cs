/*
 * Lets gRPC clients ask for a restart after an update by calling IServiceRestarter and returning
 * its boolean result.
 */
using System.ServiceProcess;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces;
using LorbeRel.ServiceProxy.Restart;
using Restarter.Client;

namespace LorbeRel.Service.Restart
{
    [GrpcService("LorbeRel.Service.Restart.WinServiceRestartGrpc", typeof(IRestartGrpc))]
    public sealed class WinServiceRestartGrpc : IRestartGrpc
    {
        private readonly IServiceRestarter _serviceRestarter;

        public WinServiceRestartGrpc(IServiceRestarter serviceRestarter)
        {
            _serviceRestarter = serviceRestarter;
        }

        public Task<bool> RestartAfterUpdate()
        {
            // Restart runs synchronously before the completed task is returned, so the calling
            // thread does the work.
            return Task.FromResult(_serviceRestarter.Restart());
        }
    }
}
