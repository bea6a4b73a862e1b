/*
 * IPC contract that returns RAM usage including the current process.
 */
using System.Threading.Tasks;

namespace LorbeRel.Service.CurrentProcessDiagnostics
{
    public interface IProcessDiagnosticsGrpc
    {
        Task<long> GetRamUsageWithCurrentProcess();
    }
}
