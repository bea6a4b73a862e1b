using System.Threading.Tasks;

namespace LorbeRel.Core.Interfaces.Meshnet
{
    public interface IMeshnetMachineUuidProvider
    {
        Task<string> GetMachineUuid();

        void DeleteUuid();
    }
}
