using System;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.Service.CurrentProcessDiagnostics
{
    public sealed class ProcessDiagnosticsRetrieverGrpc : IGrpcService<IProcessDiagnosticsGrpc>, IProcessDiagnosticsGrpc
    {
        public Task<ProcessDiagnostics> GetProcessDiagnostics()
        {
            using var process = System.Diagnostics.Process.GetCurrentProcess();

            return Task.FromResult(new ProcessDiagnostics
            {
                ProcessId = process.Id,
                StartTime = process.StartTime.ToString("o"),
                UptimeSeconds = (DateTime.Now - process.StartTime).TotalSeconds,
                WorkingSetBytes = process.WorkingSet64,
                PrivateMemoryBytes = process.PrivateMemorySize64,
                ManagedMemoryBytes = GC.GetTotalMemory(false),
                TotalProcessorTimeSeconds = process.TotalProcessorTime.TotalSeconds,
                ThreadCount = process.Threads.Count
            });
        }
    }
}
