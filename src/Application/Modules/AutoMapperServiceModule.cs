/*
 * Builds one AutoMapper configuration from the service's mapping profiles and registers the
 * resulting mapper in the container as a singleton.
 */
using Autofac;
using AutoMapper;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.Vpn;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class AutoMapperServiceModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // The configuration is built once, when the module loads. A profile not added here
            // leaves its maps unknown to the shared mapper, and mapping those types then fails at
            // runtime.
            var config = new MapperConfiguration(cfg =>
            {
                // Add profiles from Service namespace
                cfg.AddProfile(new VpnErrorProfile());
                cfg.AddProfile(new VpnProtocolProfile());
                cfg.AddProfile(new VpnStateProfile());
                cfg.AddProfile(new KillswitchAppTypeProfile());
                cfg.AddProfile(new MeshnetDeviceProxyProfile());
            });

            var mapper = config.CreateMapper();

            // The factory ignores the context and always returns the mapper instance captured
            // above.
            builder.Singletons().AddContext(_ => mapper);
        }
    }
}
