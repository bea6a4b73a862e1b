/*
 * Shuts Meshnet down before the service stops. It disables Meshnet and then removes its applied
 * rules, awaiting each call in turn. The rules are removed only after DisableMeshnet completes, so
 * an exception from DisableMeshnet skips the rule removal.
 */
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.ServiceProxy.Meshnet;
using System;
using System.Threading.Tasks;

namespace LorbeRel.Service.Meshnet
{
    public class MeshnetManagerTunnelDeinitializer : IBeforeShutdown
    {
        private readonly IMeshnetManagerTunnelGrpc _meshnetManagerTunnel;

        public MeshnetManagerTunnelDeinitializer(IMeshnetManagerTunnelGrpc meshnetManagerTunnel)
        {
            _meshnetManagerTunnel = meshnetManagerTunnel;
        }

        /// <summary>
        /// This value places the handler among the other IBeforeShutdown handlers; how weights are
        /// ordered is decided where those handlers are run.
        /// </summary>
        public int Weight => 2;

        public async Task OnBeforeShutdown()
        {
            await _meshnetManagerTunnel.DisableMeshnet();
            await _meshnetManagerTunnel.DisableAppliedRules();
        }
    }
}
