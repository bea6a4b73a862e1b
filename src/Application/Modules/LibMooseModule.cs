/*
 * Registers analytics singletons, adds the LibMoose integration, and configures the library
 * loader. The loader works from the entry assembly's directory with file signature verification
 * switched on.
 */
using Autofac;
using LibMoose.LorbeRelApp.Extensions.Autofac;
using LibMoose.ThreatProtectionApp;
using Liberation.Configuration;
using LorbeRel.LibraryLoader;
using LorbeRel.LibraryLoader.Extensions.Autofac;
using LorbeRel.Service.Analytics;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class LibMooseModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Singletons()
                .Add<AnalyticsClient>()
                .Add<DeviceContextSetter, IDeviceContextSetter>();

            builder.AddLibMooseForLorbeRelApp();
            // The working directory comes from the entry assembly's location, not the process's
            // current directory. VerifyFileSignatures tells the loader to check the signatures of
            // the files it loads.
            builder.AddLibraryLoader(options =>
            {
                options.WorkingDirectory = SandboxAssembliesCache.EntryAssemblyDirectory();
                options.VerifyFileSignatures = true;
            });
        }
    }
}
