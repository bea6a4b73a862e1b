/*
 * Asynchronously fetches a ConfigResponse from a remote source, taking no parameters.
 */
using System.Threading.Tasks;

namespace LorbeRel.Service.RemoteConfig 
{
    public interface IRemoteConfigProvider
    {
        Task<ConfigResponse> GetRemoteConfigAsync();
    }
}
