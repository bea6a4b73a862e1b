using Autofac;
using LorbeRel.Core.Enums;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.Core.Interfaces.Settings.Analytics;
using LorbeRel.Infrastructure.Settings;
using LorbeRel.Service.Analytics;
using LorbeRel.Service.InternetKillSwitch;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.LocalNetworking;
using LorbeRel.Service.Settings;
using LorbeRel.Service.Settings.Storage;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class SettingsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The boolean flags differ per registration. Those with a different second or third
            // flag get extra registration behaviour from the Singletons helper, so keep the flags
            // when reordering.
            builder.Singletons()
                   .Add<KillSwitchSettingsManager>(null, false, false, false)
                   .Add<LocalNetworkBlockSettingsManager>(null, true, true, false)
                   .Add<InternetKillSwitchSettingsManager>(null, true, true, false)
                   .Add<SettingsManager, ISettingsManager>(null, false, true, false)
                   .Add<RemoteConfigSettings, IRemoteConfigSettings>(null, false, false, false)
                   .Add<ServiceSettingsStorage, ISettingsStorage>(null, false, false, false)
                   .Add<AnalyticsServiceSettingsProvider, IAnalyticsServiceSettingsProvider>(null, false, false, false)
                   .AddContext<IStaticAppSettings>(c =>
                   {
                       // The update channel is read once from the settings when this singleton is
                       // first resolved (an unreadable file gives the defaults instead of failing
                       // the start). A later change of channel is not seen by this instance.
                       var updateChannel = c.Resolve<ISettingsManager>().GetUpdateChannel();
                       return new StaticAppSettings(updateChannel, CurrentRunningApplication.None);
                   }, false, false, false, null);
        }
    }
}
