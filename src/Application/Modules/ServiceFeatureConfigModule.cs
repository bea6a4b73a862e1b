/*
 * Builds one feature-config factory from the app's channel and version, backed by a file cache
 * that refreshes periodically. From that factory it creates three named configs: service, meshnet
 * and shared. Each named config is wrapped in a typed singleton that looks it up by key, so every
 * key used in Named must match its ResolveNamed exactly. The module also registers a preloader, a
 * channel updater and a random encryption session as singletons.
 */
using System;
using System.IO;
using Autofac;
using FeatureConfig;
using FeatureConfig.Abstractions;
using NLog;
using LorbeRel.Core.Common;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.FeatureConfig;
using LorbeRel.Infrastructure.Api;
using LorbeRel.Service.FeatureConfig;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class ServiceFeatureConfigModule : Module
    {
        /// <summary>
        /// Used by both the Named registration and the ResolveNamed call below, so renaming this
        /// key affects both places together.
        /// </summary>
        private const string LorbeRelServiceConfigProviderKey = "LorbeRelServiceConfigProvider";
        private const string LorbeRelServiceConfigName = "LorbeRelService";

        private readonly Melranex.Logging.Abstractions.ILog _log = Melranex.Logging.LogProvider.GetCurrentClassLogger();

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // Because the registration is SingleInstance, this delegate runs only on the first
            // resolve. The channel and version that are logged and passed to the factory are the
            // values at that moment.
            builder.Register(c =>
            {
                var logger = LogManager.GetLogger("ServiceFeatureConfig");
                var staticAppSettings = c.Resolve<IStaticAppSettings>();
                var fileProvider = c.Resolve<IFileProvider>();
                _log.Info($"Feature config is set for channel: {staticAppSettings.ChannelName()}, app version {staticAppSettings.AppVersion()}");
                return new FeatureConfigFactoryBuilder()
                    .WithFileProvider(fileProvider)
                    .WithAppEnvironment(staticAppSettings.ChannelName(), staticAppSettings.AppVersion())
                    .WithFileBackedCache(FeatureConfigsFolderPath())
                    .WithConfigSettings(new global::FeatureConfig.Core.Model.ConfigSettings
                    {
                        RefreshTimeSpan = TimeSpan.FromMinutes(5.0)
                    })
                    .WithNLogLogger(logger)
                    .Build();
            }).As<IFeatureConfigFactory>().SingleInstance();
            // Create is called once per config name. Where the three configs share an interface,
            // an unnamed resolve of that interface gets the last of these registrations, by
            // Autofac's default.
            builder.Register(c => c.Resolve<IFeatureConfigFactory>().Create(LorbeRelServiceConfigName)).Named<IFeatureConfig>(LorbeRelServiceConfigProviderKey).AsImplementedInterfaces().SingleInstance();
            builder.Register(c => c.Resolve<IFeatureConfigFactory>().Create(Consts.MeshnetConfigName)).Named<IFeatureConfig>(Consts.MeshnetConfigProviderKey).AsImplementedInterfaces().SingleInstance();
            // The shared config uses inline literals instead of constants, so
            // "SharedConfigProvider" must also match the ResolveNamed key in the
            // SharedFeatureConfig registration.
            builder.Register(c => c.Resolve<IFeatureConfigFactory>().Create("SharedConfig")).Named<IFeatureConfig>("SharedConfigProvider").AsImplementedInterfaces().SingleInstance();

            // Each typed wrapper receives its config by key, so it gets the right one of the three
            // even though they are exposed through the same interfaces.
            builder.Register(c => new LorbeRelServiceFeatureConfig(c.ResolveNamed<IFeatureConfig>(LorbeRelServiceConfigProviderKey))).AsImplementedInterfaces().SingleInstance();
            builder.Register(c => new MeshnetServiceFeatureConfig(c.ResolveNamed<IFeatureConfig>(Consts.MeshnetConfigProviderKey))).AsImplementedInterfaces().SingleInstance();
            builder.Register(c => new SharedFeatureConfig(c.ResolveNamed<IFeatureConfig>("SharedConfigProvider"))).AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<FeatureConfigPreloader>().AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<FeatureConfigChannelUpdater>().As<IFeatureConfigChannelUpdater>().SingleInstance();

            builder.Singletons().Add<RandomEncryptionSession, IRandomEncryptionSession>(null, false, false, false);
        }

        /// <summary>
        /// Kept under CommonApplicationData so the cache persists across restarts and does not
        /// depend on any user profile, for example C:\ProgramData\LorbeRel\FeatureConfigs.
        /// </summary>
        private static string FeatureConfigsFolderPath()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            const string subFolderForLorbeRel = "LorbeRel";
            const string featuresConfigsSubFolder = "FeatureConfigs";
            // This is called inside the factory delegate, so the cache folder is computed only
            // when the factory is first resolved.
            return Path.Combine(appDataPath, subFolderForLorbeRel, featuresConfigsSubFolder);
        }
    }
}
