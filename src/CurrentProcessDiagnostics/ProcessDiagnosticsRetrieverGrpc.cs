/*
 * Serves the process diagnostics contract over IPC by passing each call straight to the process
 * information service, with no caching or conversion of its own.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Core.Interfaces;

namespace LorbeRel.Service.CurrentProcessDiagnostics
{
    public sealed class ProcessDiagnosticsRetrieverGrpc : IGrpcService<IProcessDiagnosticsGrpc>, IProcessDiagnosticsGrpc
    {
        private readonly IProcessInformationService _processInformation;

        public ProcessDiagnosticsRetrieverGrpc(IProcessInformationService processInformation)
        {
            _processInformation = processInformation;
        }

        public Task<long> GetRamUsageWithCurrentProcess() => _processInformation.GetRamUsageWithCurrentProcess();
    }
}
