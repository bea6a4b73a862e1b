/*
 * Generates and reads meshnet keys per user id, and deletes the stored keys without needing any
 * id.
 */
using System.Threading.Tasks;
using Liberation.Vpn.Meshnet.Models;

namespace LorbeRel.Service.Meshnet
{
    public interface IMeshnetKeyProvider
    {
        Task<MeshnetKeyPair> GenerateKeys(int userId);

        Task<string> GetPrivateKey(int userId);

        Task<string> GetPublicKey(int userId);

        void DeleteKeys();
    }
}
