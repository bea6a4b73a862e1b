/*
 * Registers the OpenVPN management and process components as singletons, each behind its
 * interface. The TCP management client is then wrapped in a logging decorator and a resilience
 * decorator, so anything that resolves IManagementStream receives the decorated chain instead of
 * the raw client.
 */
using Autofac;
using Liberation.Vpn.OpenVpn.Management;
using Liberation.Vpn.OpenVpn.Management.Interfaces;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class OpenVpnConfigModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.Singletons()
                   .Add<OpenVpnConfigSecurityValidator, IOpenVpnConfigSecurityValidator>(null, false, false, false)
                   .Add<OpenVpnInputArgsValidator, IOpenVpnInputArgsValidator>(null, false, false, false)
                   .Add<OpenVpnProcessHarness, IOpenVpnProcessHarness>(null, false, false, false)
                   .Add<TcpManagementClient, IManagementStream>(null, false, false, false)
                   .Add<OpenVpnOptionsProvider, IOpenVpnOptionsProvider>(null, false, false, false)
                   .Add<ManagementStreamErrorsParser, IManagementStreamErrorsParser>(null, false, false, false)
                   .Add<ManagementInterfaceDriver, IManagementInterfaceDriver>(null, false, false, false)
                   .Add<OpenVpnDriver, IOpenVpnDriver>(null, false, false, false);

            // Autofac applies decorators in registration order: the logging decorator wraps
            // TcpManagementClient, and ResilientTcpManagementClient wraps the logging one and
            // becomes the outermost layer. Swapping these two lines changes which wrapper is
            // outermost.
            builder.RegisterDecorator(typeof(LoggingTcpManagementClient), typeof(IManagementStream));
            builder.RegisterDecorator(typeof(ResilientTcpManagementClient), typeof(IManagementStream));
        }
    }
}
