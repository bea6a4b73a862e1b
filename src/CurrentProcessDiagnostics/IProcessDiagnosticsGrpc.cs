using System.Threading.Tasks;

namespace LorbeRel.Service.CurrentProcessDiagnostics
{
    public interface IProcessDiagnosticsGrpc
    {
        Task<ProcessDiagnostics> GetProcessDiagnostics();
    }

    public class ProcessDiagnostics
    {
        public int ProcessId { get; set; }

        public string StartTime { get; set; }

        public double UptimeSeconds { get; set; }

        public long WorkingSetBytes { get; set; }

        public long PrivateMemoryBytes { get; set; }

        public long ManagedMemoryBytes { get; set; }

        public double TotalProcessorTimeSeconds { get; set; }

        public int ThreadCount { get; set; }
    }
}
