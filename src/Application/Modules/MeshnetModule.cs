/*
 * Registers the meshnet services in the container. Storage, providers, routing, NAT building,
 * connection management and the server repository are shared singletons, while the tunnel
 * deinitializer is transient.
 */
using Autofac;
using Liberation.Vpn.Meshnet;
using LorbeRel.Core.Interfaces.Meshnet;
using LorbeRel.Nat;
using LorbeRel.Nat.Interfaces;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.Settings.Storage.Meshnet;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class MeshnetModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Singletons()
                .Add<MeshnetKeysStorage, IMeshnetKeysStorage>()
                .Add<MeshnetMachineUuidStorage, IMeshnetUuidStorage>()
                .Add<MeshnetManagerService, IMeshnetManagerService>()
                .Add<NatBuilder, INatBuilder>()
                .Add<DraviRelRoutingManager, IDraviRelRoutingManager>(null, true)
                .Add<DraviRelRoutingPrerequisiteManager, IDraviRelRoutingPrerequisiteManager>()
                .Add<MeshnetKeyProvider, IMeshnetKeyProvider>()
                .Add<MeshnetMachineUuidProvider, IMeshnetMachineUuidProvider>()
                .Add<MeshnetConnectionManager, IMeshnetConnectionManager>()
                .Add<DerpServersRepository, IDerpServersRepository>();

            // Transient means each resolution of MeshnetManagerTunnelDeinitializer gets a new
            // instance, unlike the singletons above.
            builder.Transients()
                    .Add<MeshnetManagerTunnelDeinitializer>(null, true);
        }
    }
}
