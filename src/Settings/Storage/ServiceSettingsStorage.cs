/*
 * Reads and writes ServiceSettings through a .NET configuration file in the service version
 * folder. Load and Save both open the file afresh, recreating it when it is too corrupted to
 * parse, and make sure the service section exists. They then copy values between the section and
 * ServiceSettings, with the Map helpers converting app lists and task times in each direction.
 * Save writes to disk only when the section is not locked.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using LorbeRel.Core.Common;
using LorbeRel.Core.Interfaces.FileInteraction;
using LorbeRel.Resources.Properties;
using LorbeRel.Service.Application;
using LorbeRel.Service.Settings.Models;
using LorbeRel.Service.Settings.Storage.Configuration;
using IoFile = System.IO.File;
using IoPath = System.IO.Path;

namespace LorbeRel.Service.Settings.Storage
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class ServiceSettingsStorage : ISettingsStorage
    {
        /// <summary>
        /// Points the configuration system at the service's own file instead of the running
        /// executable's config.
        /// </summary>
        private readonly ExeConfigurationFileMap _configMap;

        public ServiceSettingsStorage(IDirectoryPathProvider pathProvider)
        {
            // The file name is fixed and sits in the folder returned by GetServiceVersionPath.
            _configMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = IoPath.Combine(pathProvider.GetServiceVersionPath(),
                    "lorberel-service.config")
            };
        }

        /// <summary>
        /// Configuration and IO errors are wrapped in LorbeRelServiceException, which is the only
        /// type SettingsManager catches.
        /// </summary>
        public ServiceSettings Load()
        {
            try
            {
                // Opening the file may delete and recreate it, and adding a missing section here
                // only changes the in-memory configuration; Load never saves, so nothing is
                // written to disk.
                var config = LoadOrCreateConfiguration();
                var section = GetOrCreateServiceConfigurationSection(config);
                // Every field is read from the section, so a fresh file yields whatever the
                // section's properties return by default.
                return new ServiceSettings
                {
                    KillSwitchSettings = new KillSwitchSettings(
                        section.IsKillSwitchEnabled,
                        Map(section.KillSwitchApps)),
                    InternetKillSwitchSettings = new InternetKillSwitchSettings(
                        section.IsInternetKillSwitchEnabled,
                        Map(section.InternetKillSwitchWhitelistApps),
                        section.InternetKillSwitchInFullMode),
                    SplitTunnelingSettings = new SplitTunnelingSettings(
                        section.SplitTunnelingEnabled,
                        section.ServiceSplitTunnelingMode,
                        Map(section.SplitTunnelingApps)),
                    IsLocalNetworkBlockEnabled = section.IsLocalNetworkBlockEnabled,
                    PeriodicTasksTimes = Map(section.PeriodicTasksTimesCollection),
                    CanSendAnonymousData = section.CanSendAnonymousData,
                    UpdateChannel = section.UpdateChannel,
                    AllowIncomingConnection = section.AllowIncomingConnections
                };
            }
            catch (ConfigurationException e)
            {
                // ConfigurationErrorsException derives from ConfigurationException, so errors from
                // the reopen in LoadOrCreateConfiguration are caught here too.
                throw new LorbeRelServiceException(Exceptions.ErrorLoadingSettings, e);
            }
            catch (IOException e)
            {
                throw new LorbeRelServiceException(Exceptions.ErrorLoadingSettings, e);
            }
        }

        public void Save(ServiceSettings settings)
        {
            try
            {
                // The file is reopened on every save, so the section is rebuilt from disk and
                // every field below is overwritten with the in-memory values.
                var config = LoadOrCreateConfiguration();
                var section = GetOrCreateServiceConfigurationSection(config);
                section.IsKillSwitchEnabled = settings.KillSwitchSettings.IsEnabled;
                section.InternetKillSwitchInFullMode = settings.InternetKillSwitchSettings.FullMode;
                section.IsInternetKillSwitchEnabled = settings.InternetKillSwitchSettings.IsEnabled;
                // Each list is copied with ToList and replaced as a whole collection, so entries
                // removed in memory also disappear from the file.
                section.KillSwitchApps = MapKillSwitchApps(settings.KillSwitchSettings.Apps.ToList());
                // Only Path is stored for whitelist apps, so any Name, AppType or StartupArgs on
                // them is not kept across a save and load.
                section.InternetKillSwitchWhitelistApps = MapInternetKillSwitchWhitelistApps(settings.InternetKillSwitchSettings.WhitelistApps.ToList());
                section.SplitTunnelingApps = MapSplitTunnelingApps(settings.SplitTunnelingSettings.Apps.ToList());
                section.ServiceSplitTunnelingMode = settings.SplitTunnelingSettings.ServiceSplitTunnelingMode;
                section.SplitTunnelingEnabled = settings.SplitTunnelingSettings.SplitTunnelingEnabled;
                section.IsLocalNetworkBlockEnabled = settings.IsLocalNetworkBlockEnabled;
                section.PeriodicTasksTimesCollection = Map(settings.PeriodicTasksTimes);
                section.CanSendAnonymousData = settings.CanSendAnonymousData;
                section.UpdateChannel = settings.UpdateChannel;
                section.AllowIncomingConnections = settings.AllowIncomingConnection;
                // When the section is locked, the assigned values are dropped without writing and
                // without an exception.
                if (!section.ElementInformation.IsLocked)
                {
                    config.Save();
                }
            }
            catch (ConfigurationException e)
            {
                throw new LorbeRelServiceException(Exceptions.ErrorLoadingSettings, e);
            }
            catch (IOException e)
            {
                throw new LorbeRelServiceException(Exceptions.ErrorLoadingSettings, e);
            }
        }

        private ServiceConfigurationSection GetOrCreateServiceConfigurationSection(System.Configuration.Configuration configuration)
        {
            var section = GetSection(configuration);
            if (section == null)
            {
                // The section is registered under Consts.ServiceConfigurationSection_Settings and
                // then fetched again, so the returned object is the one the configuration holds.
                configuration.Sections.Add(
                    Consts.ServiceConfigurationSection_Settings,
                    new ServiceConfigurationSection());
                section = GetSection(configuration);
            }
            return section;
        }

        private System.Configuration.Configuration LoadOrCreateConfiguration()
        {
            try
            {
                // ConfigurationUserLevel.None opens the mapped file itself rather than a per-user
                // override.
                return ConfigurationManager.OpenMappedExeConfiguration(_configMap, ConfigurationUserLevel.None);
            }
            catch (ConfigurationErrorsException)
            {
                // config file is too corrupted to be loaded, remove it and create config file from scratch
                IoFile.Delete(_configMap.ExeConfigFilename);
                // With the file deleted, this second open gives an empty configuration; if it
                // still throws, the exception propagates to Load or Save, which wrap it.
                return ConfigurationManager.OpenMappedExeConfiguration(_configMap, ConfigurationUserLevel.None);
            }
        }

        private ServiceConfigurationSection? GetSection(System.Configuration.Configuration configuration)
        {
            // The as cast returns null when the named section is not a
            // ServiceConfigurationSection, including when it is absent.
            return configuration.GetSection(Consts.ServiceConfigurationSection_Settings) as ServiceConfigurationSection;
        }

        /// <summary>
        /// Copies Name, Path, AppType and StartupArgs one to one; MapKillSwitchApps does the
        /// reverse with the same four fields.
        /// </summary>
        private static List<AppInfo> Map(KillSwitchAppsCollection collection) =>
            collection.Select(el => new AppInfo { Name = el.Name, Path = el.Path, AppType = el.AppType, StartupArgs = el.StartupArgs }).ToList();

        private static KillSwitchAppsCollection MapKillSwitchApps(List<AppInfo> list)
        {
            var collection = new KillSwitchAppsCollection();
            collection.AddRange(list.Select(el => new KillSwitchAppElement() { Name = el.Name, Path = el.Path, AppType = el.AppType, StartupArgs = el.StartupArgs }));
            return collection;
        }

        /// <summary>
        /// Builds AppInfo objects with only Path set, matching what
        /// MapInternetKillSwitchWhitelistApps writes.
        /// </summary>
        private static List<AppInfo> Map(InternetKillSwitchWhitelistAppsCollection collection) =>
            collection.Select(el => new AppInfo { Path = el.Path }).ToList();

        private static InternetKillSwitchWhitelistAppsCollection MapInternetKillSwitchWhitelistApps(List<AppInfo> list)
        {
            var collection = new InternetKillSwitchWhitelistAppsCollection();
            collection.AddRange(list.Select(el => new InternetKillSwitchWhitelistAppElement() { Path = el.Path }));
            return collection;
        }

        private static SplitTunnelingAppCollection MapSplitTunnelingApps(List<AppInfo> list)
        {
            var collection = new SplitTunnelingAppCollection();
            collection.AddRange(list.Select(el => 
                new SplitTunnelingAppElement { Path = el.Path, AppType = el.AppType, Name = el.Name, StartupArgs = el.StartupArgs }));
            return collection;
        }

        private static List<AppInfo> Map(SplitTunnelingAppCollection collection) =>
            collection.Select(el => new AppInfo { Path = el.Path, AppType = el.AppType, Name = el.Name, StartupArgs = el.StartupArgs }).ToList();

        private static PeriodicTasksTimesCollection Map(IDictionary<Guid, DateTime> times)
        {
            var collection = new PeriodicTasksTimesCollection();
            // Each dictionary entry becomes one element holding the task Guid as Key and its time
            // as TimeStamp.
            collection.AddRange(times.Select(el => new PeriodicTasksTimeElement() { Key = el.Key, TimeStamp = el.Value}));
            return collection;
        }

        private static IDictionary<Guid, DateTime> Map(PeriodicTasksTimesCollection collection)
        {
            var result = new Dictionary<Guid, DateTime>();
            foreach (var el in collection.Select(el => new KeyValuePair<Guid, DateTime>(el.Key, el.TimeStamp)))
            {
                // Dictionary.Add throws ArgumentException if the collection yields the same Key
                // twice.
                result.Add(el.Key, el.Value);
            }
            return result;
        }
    }
}
