/*
 * Answers status queries over RPC with three replies: a fixed readiness reply, a restart flag read
 * from the injected restart-on-demand component at call time, and the cached application log as
 * one string.
 */
using Melranex.Communication.Ipc.Annotations;
using Melranex.Logging;
using LorbeRel.Service.RestartOnDemand;
using LorbeRel.ServiceProxy.ServiceChannelStatus;
using LorbeRel.Shared;
using static System.Environment;
using System.Threading.Tasks;

namespace LorbeRel.Service.ServiceChannelStatus
{
    [Rpc(Implementation = true)]
    public class ServiceChannelStatusManagerGrpc : IServiceChannelStatusGrpc
    {
        private readonly IServiceRestartOnDemand _serviceRestartOnDemand;

        public ServiceChannelStatusManagerGrpc(IServiceRestartOnDemand serviceRestartOnDemand)
        {
            _serviceRestartOnDemand = serviceRestartOnDemand;
        }

        [Rpc]
        public Task<bool> IsServiceReady()
        {
            // Returns true unconditionally, so a caller learns readiness only from getting a
            // reply.
            return Task.FromResult(true);
        }

        [Rpc]
        public Task<bool> IsRestartNeeded()
        {
            return Task.FromResult(_serviceRestartOnDemand.ShouldRestart());
        }

        [Rpc]
        public Task<string> GetServiceLogs()
        {
            // NewLine comes from the static Environment import and separates the cached entries.
            return Task.FromResult(LogProvider.GetAppLoggingCache().Join(NewLine));
        }
    }
}
