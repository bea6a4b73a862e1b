/*
 * Deletes a user's feature configuration folder over RPC and reports whether the delete happened.
 */
using System.IO;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.ServiceProxy.SelfHealing;

namespace LorbeRel.Service.SelfHealing;

[Rpc(Implementation = true)]
public sealed class SelfHealingGrpc : ISelfHealingGrpc
{
    [Rpc]
    public async Task<bool> ClearFeatureConfigsForUser(string userAppDataFolder)
    {
        var featureConfigsPath = Path.Combine(userAppDataFolder, "LorbeRel", "FeatureConfigs");
        if (Directory.Exists(featureConfigsPath))
        {
            try
            {
                // The delete is recursive, so files and subfolders go too; true is returned only
                // after a delete that did not throw.
                Directory.Delete(featureConfigsPath, true);
                return await Task.FromResult(true);
            }
            catch
            {
                // Any failure is swallowed and returns false, the same answer as a missing folder.
                return await Task.FromResult(false);
            }
        }

        return await Task.FromResult(false);
    }
}
