using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Logging;
using LorbeRel.Core.Interfaces;
using LorbeRel.ServiceProxy.Exceptions;
using LorbeRel.ServiceProxy.ThreatProtection;

namespace LorbeRel.Service.ThreatProtection
{
    [MapTo(Key.Grpc)]
    public sealed class ThreatProtectionWFPGrpc : IThreatProtectionWFPGrpc, IGrpcService<IThreatProtectionWFPGrpc>
    {
        private readonly IThreatProtectionWFPControl _wfpControl;

        public ThreatProtectionWFPGrpc(IThreatProtectionWFPControl wfpControl)
        {
            _wfpControl = wfpControl;
        }
        
        public async Task<bool> EnableThreatProtectionWFPRule()
        {
            // The enable and disable work runs on the thread pool, and its result or exception is
            // passed back to the IPC caller.
            return await Task.Run(_wfpControl.EnableWFPRule);
        }

        public async Task DisableThreatProtectionWFPRule()
        {
            await Task.Run(_wfpControl.DisableWFPRule);
        }
    }
}
