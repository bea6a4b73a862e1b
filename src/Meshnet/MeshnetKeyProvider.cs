/*
 * Supplies the meshnet key pair for a user, reusing the stored pair while it belongs to that user
 * and otherwise generating a new one. GetPrivateKey and GetPublicKey follow one pattern: read
 * storage, compare the stored user id, and fall back to GenerateKeys, which asks the connection
 * manager for keys and saves them tagged with the user id.
 */
using System.Threading.Tasks;
using Liberation.Vpn.Meshnet;
using LorbeRel.Core.Interfaces.Meshnet;
using Liberation.Vpn.Meshnet.Models;
using LorbeRel.Core.Models.Meshnet;

namespace LorbeRel.Service.Meshnet
{
    public class MeshnetKeyProvider : IMeshnetKeyProvider
    {
        private readonly IMeshnetKeysStorage _storage;
        private readonly IMeshnetConnectionManager _connectionManager;

        public MeshnetKeyProvider(
            IMeshnetKeysStorage storage,
            IMeshnetConnectionManager connectionManager)
        {
            _storage = storage;
            _connectionManager = connectionManager;
        }

        public async Task<string> GetPrivateKey(int userId)
        {
            var keys = await _storage.GetKeys();
            // A stored pair made for another user counts as absent, so after a user change the
            // next call generates and saves new keys instead of handing out the old user's keys.
            if (keys != null && ValidateKeys(keys, userId))
            {
                return keys.PrivateKey;
            }

            var newKeys = await GenerateKeys(userId);
            return newKeys.PrivateKey;
        }

        public async Task<string> GetPublicKey(int userId)
        {
            var keys = await _storage.GetKeys();
            if (keys != null && ValidateKeys(keys, userId))
            {
                return keys.PublicKey;
            }

            var newKeys = await GenerateKeys(userId);
            return newKeys.PublicKey;
        }

        public async Task<MeshnetKeyPair> GenerateKeys(int userId)
        {
            var generated = await _connectionManager.GenerateKeys();
            var newKeys = new MeshnetKeys
            {
                PrivateKey = generated.PrivateKey,
                PublicKey = generated.PublicKey,
                UserId = userId
            };

            // Saving before returning means the next Get call for the same user finds these keys
            // in storage instead of generating again.
            await _storage.Save(newKeys);
            return generated;
        }

        private bool ValidateKeys(MeshnetKeys meshnetKeys, int userId)
        {
            return meshnetKeys.UserId == userId;
        }

        public void DeleteKeys()
        {
            // Once storage is cleared, the next GetPrivateKey or GetPublicKey call finds no keys
            // and generates a fresh pair.
            _storage.DeleteKeys();
        }
    }
}
