/*
 * Exposes starting and stopping of the threat protection Windows service over gRPC, registered
 * through MapTo(Key.Grpc). Each call hands the service's synchronous method to the thread pool and
 * completes when that method returns.
 */
using System;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Logging;
using LorbeRel.Core.Interfaces;
using LorbeRel.ServiceProxy.Exceptions;
using LorbeRel.ServiceProxy.ThreatProtection;

namespace LorbeRel.Service.ThreatProtection
{
    [MapTo(Key.Grpc)]
    public sealed class ThreatProtectionGrpc : IThreatProtectionGrpc, IGrpcService<IThreatProtectionGrpc>
    {
        private readonly ThreatProtectionWindowsService _service;

        public ThreatProtectionGrpc(ThreatProtectionWindowsService service)
        {
            _service = service;
        }
        
        public async Task StartThreatProtectionService()
        {
            // Because the Task.Run task is awaited, an exception thrown by StartService reaches
            // the gRPC caller.
            await Task.Run(_service.StartService);
        }
        
        public async Task StopThreatProtectionService()
        {
            await Task.Run(_service.StopService);
        }
    }
}
