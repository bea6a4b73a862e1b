/*
 * Exposes configuration lookups over gRPC by passing each key and default straight to
 * IConfigManager. Remote callers therefore get the same cached, remote-then-local-then-default
 * resolution as in-process code.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces;
using LorbeRel.ServiceProxy.RemoteConfig;

namespace LorbeRel.Service.RemoteConfig
{
    [GrpcService("LorbeRel.Service.RemoteConfig.WinServiceRemoteConfigGrpc", typeof(IRemoteConfigGrpc))]
    internal sealed class WinServiceRemoteConfigGrpc : IRemoteConfigGrpc
    {
        private readonly IConfigManager _configManager;

        public WinServiceRemoteConfigGrpc(IConfigManager configManager)
        {
            _configManager = configManager;
        }

        public Task<string> GetValueOfKey(string key, string defaultValue)
        {
            return _configManager.GetValue(key, defaultValue);
        }
    }
}
