// Stand-in for the OS helpers' process information: memory of the current process.
using System.Diagnostics;
using System.Threading.Tasks;
using LorbeRel.Core.Interfaces;

namespace Liberation.OS.Processing.Implementations
{
    public class ProcessInformationService : IProcessInformationService
    {
        // Working set of the service process in megabytes.
        public Task<long> GetRamUsageWithCurrentProcess()
        {
            using var process = Process.GetCurrentProcess();
            return Task.FromResult(process.WorkingSet64 / (1024 * 1024));
        }
    }
}
