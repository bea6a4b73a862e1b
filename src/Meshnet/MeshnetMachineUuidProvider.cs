/*
 * Returns a stable machine identifier for meshnet, trying three sources in order: the saved value,
 * the OS machine GUID, then a newly generated GUID. A value from the latter two is saved before it
 * is returned, so later calls stop at the first step; blank or whitespace values from the first
 * two sources are skipped.
 */
using System;
using System.Threading.Tasks;
using Liberation.OS;
using LorbeRel.Core.Interfaces.Meshnet;

namespace LorbeRel.Service.Meshnet
{
    public class MeshnetMachineUuidProvider : IMeshnetMachineUuidProvider
    {
        private readonly IMeshnetUuidStorage _uuidStorage;

        public MeshnetMachineUuidProvider(IMeshnetUuidStorage uuidStorage)
        {
            _uuidStorage = uuidStorage;
        }

        public async Task<string> GetMachineUuid()
        {
            // storage
            var savedUuid = _uuidStorage.GetMachineUuid();
            if (!string.IsNullOrWhiteSpace(savedUuid))
            {
                return await Task.FromResult(savedUuid);
            }

            // registry
            var uuid = GetUuidFromRegistry();
            if (!string.IsNullOrWhiteSpace(uuid))
            {
                _uuidStorage.Save(uuid);
                return await Task.FromResult(uuid);
            }

            // generate
            var generated = Guid.NewGuid().ToString();
            _uuidStorage.Save(generated);
            return await Task.FromResult(generated);
        }

        public void DeleteUuid()
        {
            // After deletion, the next GetMachineUuid call falls back to the OS GUID or a new one.
            _uuidStorage.DeleteUuid();
        }

        private string GetUuidFromRegistry()
        {
            return OSInfo.GetMachineGUID();
        }
    }
}
