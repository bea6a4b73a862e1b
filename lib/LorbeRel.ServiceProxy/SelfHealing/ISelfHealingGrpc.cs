/*
 * IPC contract to clear feature configurations under a given user's application data folder.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.SelfHealing
{
    public interface ISelfHealingGrpc : IGrpcServiceBuilder
    {
        Task<bool> ClearFeatureConfigsForUser(string userAppDataFolder);
    }
}
