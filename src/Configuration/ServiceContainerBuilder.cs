/*
 * Builds the dependency-injection container for the background service and wraps it in a
 * MelranexContainer. It registers MediatR's service factory, a list of modules, MediatR handlers,
 * and long groups of components. It then wires the HTTP download pipeline by hand. Two separate
 * downloaders each get their own URL rotator, resiliency handler and VPN-state subscription. Those
 * handlers all listen to one VpnEventsCallback singleton, whose StatusChanged event flags when the
 * tunnel is switching. Order matters because in Autofac a later registration of the same service
 * becomes the default, and nothing can be added once the container is built.
 */
using Autofac;
using Autofac.Builder;
using Autofac.Extensions.DependencyInjection;
using AutoMapper.Extensions.EnumMapping;
using LibMoose.Worker;
using LibMoose.Worker.Implementations;
using Liberation.Configuration;
using Liberation.Diagnostics.Core.CrashReporting;
using Liberation.OS.Devices;
using Liberation.OS.Processing;
using Liberation.OS.Processing.Implementations;
using Liberation.OS.WindowsRegistry;
using Liberation.PacketDivert.Extensions.Autofac;
using Liberation.PacketDivert.Services;
using Melranex.Communication.Ipc.AutoFac;
using Melranex.Communication.Ipc.Discovery;
using Melranex.Logging.Extensions.Autofac;
using LorbeRel.Core.Common;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Bus;
using LorbeRel.Core.Interfaces.Certificates;
using LorbeRel.Core.Interfaces.Events;
using LorbeRel.Core.Interfaces.Files;
using LorbeRel.Core.Interfaces.FileInteraction;
using LorbeRel.Core.Interfaces.Instrumentation;
using LorbeRel.Core.Interfaces.LibNudler;
using LorbeRel.Core.Interfaces.MessageQueue;
using LorbeRel.Core.Interfaces.Network;
using LorbeRel.Core.Interfaces.Notifications;
using LorbeRel.Core.Interfaces.Repositories;
using LorbeRel.Core.Interfaces.Resiliency;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.Core.Interfaces.Shell;
using LorbeRel.Core.Interfaces.Threading;
using LorbeRel.Core.Interfaces.Threading.Tasks;
using LorbeRel.Core.Interfaces.WindowsRegistry;
using LorbeRel.Core.Models.Notifications;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Core.PeriodicTasks;
using LorbeRel.FeatureConfig;
using LorbeRel.Infrastructure.Api;
using LorbeRel.Infrastructure.Certificates;
using LorbeRel.Infrastructure.Connectivity;
using LorbeRel.Infrastructure.CrashReporting;
using LorbeRel.Infrastructure.Dns;
using LorbeRel.Infrastructure.Downloads;
using LorbeRel.Infrastructure.EventSourcing;
using LorbeRel.Infrastructure.FileInteraction;
using LorbeRel.Infrastructure.Files;
using LorbeRel.Infrastructure.HttpHandlers;
using LorbeRel.Infrastructure.InternetOptions;
using LorbeRel.Infrastructure.Network;
using LorbeRel.Infrastructure.Parallel;
using LorbeRel.Infrastructure.Processes;
using LorbeRel.Infrastructure.Resiliency;
using LorbeRel.Infrastructure.Shell;
using LorbeRel.Infrastructure.Win32Service;
using LorbeRel.Infrastructure.Windows.Certificates;
using LorbeRel.Infrastructure.Windows.HttpHandlers;
using LorbeRel.Infrastructure.Windows.Processes;
using LorbeRel.Infrastructure.Windows.Restart.System;
using LorbeRel.Infrastructure.WindowsRegistry;
using LorbeRel.Infrastructure.WinDivert;
using LorbeRel.LibraryLoader.Extensions.Autofac;
using LorbeRel.Resources.Properties;
using LorbeRel.Service.Actions;
using LorbeRel.Service.Application.Modules;
using LorbeRel.Service.Events;
using LorbeRel.Service.HealthCheck;
using LorbeRel.Service.Instrumentation;
using LorbeRel.Service.InternetKillSwitch;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.LocalNetworking;
using LorbeRel.Service.NativeFirewall;
using LorbeRel.Service.NetworkAdapter;
using LorbeRel.Service.PeriodicTasks;
using LorbeRel.Service.Process;
using LorbeRel.Service.RemoteConfig;
using LorbeRel.Service.RestartOnDemand;
using LorbeRel.Service.Security;
using LorbeRel.Service.Session;
using LorbeRel.Service.SplitTunneling;
using LorbeRel.Service.TcpConnectionsKiller;
using LorbeRel.Service.ThreatProtection;
using LorbeRel.Service.VpnService;
using LorbeRel.Service.Vpn.Configs;
using LorbeRel.Service.Vpn.ConfigTemplate;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;
using LorbeRel.Service.Vpn.ConfigTemplate.Update;
using LorbeRel.Shared.Extensions.Autofac;
using LorbeRel.Startup;
using Restarter.Client;
using System.Net.Http;
using Liberation.Network;
using Melranex.Common.WindowsHelpers.Certificates;
using LorbeRel.Core;
using Melranex.Marshall.Core;
using Melranex.Marshall.IOCTL;
using LorbeRel.Infrastructure.Windows.Restart;
using Melranex.LibNudler;
using LorbeRel.Shared.Modules;
using LorbeRel.WinDivert.Utils.Interfaces;
using LorbeRel.WinDivert.Utils;
using LibMoose.LorbeRelApp.Extensions.Autofac;
using LorbeRel.Core.Interfaces.ThreatProtection;
using LorbeRel.Infrastructure.SessionMonitoring;
using LorbeRel.Infrastructure.SessionMonitoring.OpenedStreamsCheck;

namespace LorbeRel.Service.Configuration
{
    /// <summary>
    /// Static and stateless; each call to Build creates an independent container.
    /// </summary>
    internal static class ServiceContainerBuilder
    {
        /// <summary>
        /// Singletons here live per container, not per process, so calling Build twice would create
        /// two sets of downloaders and two sets of VPN event subscriptions.
        /// </summary>
        public static MelranexContainer Build()
        {
            var serviceContainerBuilder = new ContainerBuilder();

            // MediatR obtains its handlers through this delegate, which maps any requested Type
            // onto the container.
            serviceContainerBuilder.Register<MediatR.ServiceFactory>(context =>
            {
                // The context passed into a registration lambda is only valid during that resolve.
                // Resolving IComponentContext gives one that can still be used when the returned
                // delegate runs later.
                var componentContext = context.Resolve<Autofac.IComponentContext>();
                // For a type with no registration, Autofac's Resolve throws rather than returning
                // null.
                return t => componentContext.Resolve(t);
            });

            // Modules go in before the explicit registrations below. For any service that both
            // register, the later explicit registration wins as the default.
            RegisterModules(serviceContainerBuilder);

            // The mediator module is handed exactly two assemblies, core first and service second.
            serviceContainerBuilder.RegisterModule(new MediatorModule(new[]{
                Core.LorbeRelCoreAssembly.Value,
                LorbeRelServiceAssembly.Value
            }));
            // Open generic: for any notification type T, ServiceToAppNotificationHandler<T> is
            // registered as INotificationHandler<T>. Every published notification therefore
            // reaches this handler as well as any type-specific ones.
            serviceContainerBuilder.RegisterGeneric(typeof(ServiceToAppNotificationHandler<>)).As(typeof(MediatR.INotificationHandler<>));

            // The crash reporter is constructed eagerly here with its own new
            // SandboxAssembliesCacheProvider. It does not share the cache provider singleton
            // registered on the line just before it.
            serviceContainerBuilder.Singletons()
                .Add<SandboxAssembliesCacheProvider, ISandboxAssembliesCacheProvider>()
                .AddInstance<IBareBugsnagReporter>(new BareBugsnagReporter(ConstResources.CrashReportingApiKey, new SandboxAssembliesCacheProvider()))
                .Add<EmbeddedCertificatesRepository, ICertificatesRepository>()
                .Add<CertificateValidator, ICertificateValidator>()
                .Add<CertificateValidationExceptionHandler>(true)
                .Add<ApiRequestLogger>()
                .Add<DirectoryPathProvider, IDirectoryPathProvider>()
                .Add<ServiceRestartOnDemand, IServiceRestartOnDemand>()
                .Add<ProcessTerminator>()
                .Add<OpenVpnProcessTerminator>(true)
                .Add<MelranexLynxConfigProvider>()
                .Add<VpnCredentialsProvider>()
                .Add<DnsResolver, IDnsResolver>()
                .Add<LeakGuard>(true, true)
                .Add<TemporaryLeakProtectionService, ITemporaryLeakProtectionService>(true)
                .Add<WhitelistedAppsProvider, IWhitelistedAppsProvider>()
                .Add<KillSwitchConnectionMonitor>(true);

            // Cache sits in this group, apart from the singleton groups, and is resolved twice by
            // the OpenVPN template registration further down.
            serviceContainerBuilder.Transients()
                .Add<PeriodicTaskFactory>(true)
                .Add<Cache>();

            serviceContainerBuilder.Singletons()
                .Add<SequentialTaskFactory>(true)
                .Add<VpnEventsCallback>()
                .Add<Service>()
                .Add<SessionManager>()
                .Add<ActionsManager>()
                .Add<EventsManager>()
                .Add<TcpConnectionKiller, ITcpConnectionKiller>()
                .Add<ProcessInformationService, IProcessInformationService>()
                .Add<TcpConnectionKillerFacade, ITcpConnectionKillerFacade>()
                .Add<TcpConnectionKillerFacadeManager, ITcpConnectionKillerFacadeManager>()
                .Add<ProxyContractsMapper>()
                .Add<WindowsRegistryManager, IRegistryManager>()
                .Add<WindowsRegistryFacade, IRegistryFacade>()
                .Add<WindowsUserRepository, IWindowsUserRepository>()
                .Add<ServiceEnvironmentFacade, IEnvironmentFacade>()
                .Add<InternetOptionsWrapper, IInternetOptionsWrapper>()
                .Add<MainAdapterInformationProvider, IMainAdapterInformationProvider>()
                .Add<NativeFirewallWrapper, INativeFirewall>()
                .Add<PipeDiscovery, IPipeDiscovery>()
                .Add<InternetKillSwitchManager, IInternetKillSwitchManager>()
                .Add<LocalNetworkBlocker>()
                .Add<NudlerGenerator, INudlerGenerator>()
                .Add<NudlerUrlProvider, IUrlGenerator>()
                .Add<AvailableUrlContainer, IAvailableUrlContainer>()
                .Add<ResiliencyHandlerExceptionValidator, IResiliencyHandlerExceptionValidator>();

            // Named and without SingleInstance, so each ResolveNamed call creates a new rotator
            // with "downloads" as its subdomain constructor argument. The two hand-built pipelines
            // below therefore never share rotation state. A plain Resolve<IResiliencyUrlRotator>
            // does not return this named registration.
            serviceContainerBuilder.RegisterType<ResiliencyUrlRotator>()
                .WithParameter("subdomain", "downloads")
                .Named<IResiliencyUrlRotator>("DownloadsResiliencyUrlRotator");
            // The unnamed default is one shared rotator exposed under both interfaces, so
            // resolving either interface returns the same object.
            serviceContainerBuilder.RegisterType<ResiliencyUrlRotator>()
                .As<IResiliencyUrlRotator>()
                .As<IResiliencyUrlGeneric>()
                .SingleInstance();

            // Built by hand so the downloader, its resiliency handler and its VPN subscription all
            // use one named rotator instance. SingleInstance makes this lambda run at most once
            // per container.
            serviceContainerBuilder.Register(c =>
                {
                    IComponentContext context = c.Resolve<IComponentContext>();
                    // Resolved once and passed to both the handler and the FileDownloader, so both
                    // work with the same rotator object.
                    var resiliencyUrlRotator = context.ResolveNamed<IResiliencyUrlRotator>("DownloadsResiliencyUrlRotator");
                    // Uses the API request timeout, whereas the feature-config pipeline uses the
                    // download timeout.
                    IResiliencyHandler resiliencyHandler = new ResiliencyHandlerWithRotator(resiliencyUrlRotator,
                        context.Resolve<Core.Contracts.Interfaces.Parallel.ITaskFactory>(), Consts.ApiRequestDefaultTimeout,
                        context.Resolve<IResiliencyHandlerExceptionValidator>());
                    // The subscription is made before the downloader exists, so the handler's flag
                    // follows every status change raised after this point.
                    VpnChangingForResiliency(context, resiliencyHandler);

                    // The resiliency factory returns the same handler instance on every call,
                    // while DNS and logging handlers are new each time. The cast throws
                    // InvalidCastException when the factory is invoked if the handler is not a
                    // DelegatingHandler. Only this downloader receives a LoggingHandler factory.
                    return new FileDownloader(resiliencyUrlRotator,
                        c.Resolve<IStaticAppSettings>(),
                        new CertificatesValidationHandler(c.Resolve<ICertificateValidator>()),
                        () => (DelegatingHandler)resiliencyHandler,
                        () => new DnsResolvingHandler(),
                        () => new LoggingHandler());
                })
                .As<FileDownloader>()
                .SingleInstance();

            // Adds the second, independent download pipeline, used for feature configuration.
            RegisterFileProvider(serviceContainerBuilder);

            serviceContainerBuilder.Singletons()
                .Add<ServicePeriodicTasksTimesStorage, ITimesStorage>()
                .Add<PeriodicTasksTimeManager>()
                .Add<LocalConfigManager, ILocalConfigManager>()
                .Add<RemoteConfigProvider, IRemoteConfigProvider>()
                .Add<CdnBasedConfigManager, IConfigManager>()
                .Add<Liberation.Network.NetworkInterfaces>()
                .Add<WorkerStarter, IWorkerStarter>()
                .Add<SystemRestartService>()
                .Add<RestarterClient, IServiceRestarter>()
                .Add<MelranexLwf, IMelranexLwf>()
                .Add<LorbeRelDirectoryDetector, ILorbeRelDirectoryDetector>()
                .Add<LorbeRelWinDivertLocator, ILorbeRelWinDivertLocator>()
                .Add<ServiceInstallerWrapper, IServiceInstaller>()
                .Add<WinDivertLocator, IWinDivertLocator>()
                .Add<InstanceSafeWinDivertInteractor, IInstanceSafeWinDivertInteractor>()
                .Add<SplitTunnelingService>(true)
                .Add<SplitTunnelingServiceManager, ISplitTunnelingServiceManager>()
                .Add<SplitTunnelingSettingsProvider, ISplitTunnelingSettingsProvider>()
                .Add<ThreatProtectionWindowsService>()
                .Add<ThreatProtectionWFPControl, IThreatProtectionWFPControl>(true)
                .Add<ThreatProtectionWinDivertControl, IThreatProtectionWinDivertControl>()
                .Add<NetworkAdapterInformationService, INetworkAdapterInformationService>()
                .Add<Win32ServiceInformationProvider, IServiceInformationProvider>()
                .Add<MainNetworkAdapterInformationRepository, IMainNetworkAdapterInformationRepository>()
                .Add<FileIO, IFileIO>()
                .Add<ProcessLauncher, IProcessLauncher>()
                .Add<MelranexProcessLauncher, IMelranexProcessLauncher>()
                .Add<FileSigningValidatorAdapter, IFileSigningValidator>()
                .Add<EventStore, IEventStore>()
                .Add<MessageCenter, IMessageCenter>()
                .Add<EventSessionIdProvider, IEventSessionIdProvider>()
                .Add<MessagingBus, IMessagingBus>()
                .Add<ServiceEventFacade, IEventFacade>()
                .Add<ServiceUiDispatcher, IDispatcher>();

            // Builds one template per protocol, UDP then TCP. Each one layers three parts: a
            // remote template downloading through the shared FileDownloader singleton, a
            // file-backed layer for that protocol, and a cached layer. The cached layer is keyed
            // by protocol so the two entries stay apart. AsImplementedInterfaces exposes the timer
            // only through its interfaces, so resolving it by its concrete class fails.
            serviceContainerBuilder.Register(c => new OpenVpnConfigTemplatesUpdateTimer(c.Resolve<IPeriodicTaskFactory>(),
                    new FileBackedCachedOpenVpnConfigTemplate[]
                    {
                        new FileBackedCachedOpenVpnConfigTemplate(c.Resolve<Cache>(),
                            new FileBackedOpenVpnConfigTemplate(VpnProtocol.Udp,
                                new RemoteOpenVpnConfigTemplate(c.Resolve<FileDownloader>(), VpnProtocol.Udp)),
                            new TemplateCacheKeyByVpnProtocol(VpnProtocol.Udp)),
                        new FileBackedCachedOpenVpnConfigTemplate(c.Resolve<Cache>(),
                            new FileBackedOpenVpnConfigTemplate(VpnProtocol.Tcp,
                                new RemoteOpenVpnConfigTemplate(c.Resolve<FileDownloader>(), VpnProtocol.Tcp)),
                            new TemplateCacheKeyByVpnProtocol(VpnProtocol.Tcp))
                    }))
                .AsImplementedInterfaces()
                .SingleInstance();

            // These extension registrations come after everything above. Any service they also
            // register replaces the earlier default.
            serviceContainerBuilder.AddPacketDivert();
            // Logging is registered last of all.
            serviceContainerBuilder.AddLogging();

            // Registrations are frozen from here on; the MelranexContainer returned next wraps
            // this container.
            IContainer container = serviceContainerBuilder.Build();
            return new MelranexContainer(container);
        }

        /// <summary>
        /// Module order only matters where two modules register the same service, in which case the
        /// later module's registration becomes the default.
        /// </summary>
        private static void RegisterModules(ContainerBuilder builder)
        {
            builder.Modules()
                .Add<AutoMapperServiceModule>()
                .Add<ServiceFeatureConfigModule>()
                .Add<LiberationConfigModule>()
                .Add<UpdaterModule>()
                .Add<GrpcServicesModule>()
                .Add<MeshnetModule>()
                .Add<CrashReportingModule>()
                .Add<SettingsModule>()
                .Add<VpnManagerModule>()
                .Add<FirewallModule>()
                .Add<HelpDeskModule>()
                .Add<OpenVpnConfigModule>()
                .Add<LibMooseModule>()
                .Add<StartupModule>();
        }

        /// <summary>
        /// Links a resiliency handler to VPN state through the shared VpnEventsCallback singleton.
        /// The lambda holds a reference to the handler for as long as that callback object lives.
        /// </summary>
        private static void VpnChangingForResiliency(IComponentContext context, IResiliencyHandler resiliencyHandler)
        {
            var vpnEventCallback = context.Resolve<VpnEventsCallback>();
            // The sender is ignored; only the new state in the event arguments is used.
            vpnEventCallback.StatusChanged += (_, args) =>
                {
                    // True only while the state is Connecting or Disconnecting, and any other
                    // state resets it. For example, a Connecting event sets it to true, and a
                    // following Connected event sets it back to false.
                    resiliencyHandler.VpnChangingConnection = args.State is VpnStateProxy.Connecting or VpnStateProxy.Disconnecting;
                };
        }

        private static void RegisterFileProvider(ContainerBuilder builder)
        {
            // Same pattern as the FileDownloader registration, but with a separate named rotator,
            // the download timeout, and an extra "Feature Config -" string argument.
            builder.Register(c =>
                {
                    IComponentContext context = c.Resolve<IComponentContext>();
                    // A fresh rotator from the named registration, distinct from the one held by
                    // the FileDownloader singleton.
                    var resiliencyUrlRotator = context.ResolveNamed<IResiliencyUrlRotator>("DownloadsResiliencyUrlRotator");
                    IResiliencyHandler resiliencyHandler = new ResiliencyHandlerWithRotator(resiliencyUrlRotator,
                        context.Resolve<Core.Contracts.Interfaces.Parallel.ITaskFactory>(),
                        Consts.DownloadRequestDefaultTimeout,
                        context.Resolve<IResiliencyHandlerExceptionValidator>(),
                        "Feature Config -");
                    // Adds a second StatusChanged subscription, so a status change updates both
                    // resiliency handlers.
                    VpnChangingForResiliency(context, resiliencyHandler);

                    // The inner FileDownloader is created directly, not resolved from the
                    // container. It is a different object from the registered FileDownloader
                    // singleton and has no LoggingHandler. The provider is exposed as itself and
                    // as IFileProvider, and both resolve to the same single instance.
                    return new FeatureConfigFileProvider(new FileDownloader(resiliencyUrlRotator,
                        c.Resolve<IStaticAppSettings>(),
                        new CertificatesValidationHandler(context.Resolve<ICertificateValidator>()),
                        () => (DelegatingHandler)resiliencyHandler,
                        () => new DnsResolvingHandler()));
                })
                .AsSelf()
                .As<global::FeatureConfig.Abstractions.IFileProvider>()
                .SingleInstance();
        }
    }
}
