/*
 * IPC contract reading a remote configuration value by key, with a default value passed along.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.RemoteConfig
{
    public interface IRemoteConfigGrpc : IGrpcServiceBuilder
    {
        Task<string> GetValueOfKey(string key, string defaultValue);
    }
}
