using System.Threading.Tasks;

namespace LorbeRel.Core.Interfaces
{
    public interface IProcessInformationService
    {
        Task<long> GetRamUsageWithCurrentProcess();
    }
}
