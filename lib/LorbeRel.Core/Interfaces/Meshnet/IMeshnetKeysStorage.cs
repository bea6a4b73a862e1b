using System.Threading.Tasks;
using LorbeRel.Core.Models.Meshnet;

namespace LorbeRel.Core.Interfaces.Meshnet
{
    public interface IMeshnetKeysStorage
    {
        Task<MeshnetKeys> GetKeys();

        Task Save(MeshnetKeys keys);

        void DeleteKeys();
    }
}
