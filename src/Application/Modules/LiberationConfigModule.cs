/*
 * Registers the Telio and meshnet networking services as singletons. ITelioBase is built by hand
 * from three resolved dependencies, and the rest are registered by type.
 */
using Autofac;
using Liberation.Vpn.Meshnet;
using Liberation.Vpn.Telio.Management;
using Liberation.Vpn.Telio.Management.Interfaces;
using Liberation.Vpn.Telio.Meshnet;
using Liberation.Vpn.Telio.Meshnet.Interfaces;
using Liberation.Vpn.Telio.Handlers;
using LorbeRel.Core.Interfaces.FeatureConfig;
using LorbeRel.Core.Interfaces.Settings.Analytics;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class LiberationConfigModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.Singletons()
                .AddContext<ITelioBase>(c =>
                {
                    var context = c.Resolve<IComponentContext>();
                    return new TelioBase(
                        context.Resolve<ITelioAnalytics>(),
                        context.Resolve<ILorbeRelServiceFeatureConfig>(),
                        context.Resolve<IAnalyticsServiceSettingsProvider>());
                })
                .Add<MeshnetManager, IMeshnetManager>()
                .Add<MeshnetConnector, IMeshnetConnector>()
                .Add<TelioConnector, ITelioConnector>()
                .Add<HandleTelioErrors, IHandleTelioErrors>()
                .Add<TelioAnalytics, ITelioAnalytics>()
                .Add<RouteManager, IRouteManager>()
                .Add<HandleNetworkManagementErrors, IHandleNetworkManagementErrors>();
        }
    }
}
