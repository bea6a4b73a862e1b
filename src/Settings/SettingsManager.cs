/*
 * Keeps the service settings in memory and writes them back after every change. Each getter and
 * setter takes _instanceLock, reads or replaces one part of a single ServiceSettings object, and
 * each setter then hands the whole object to ISettingsStorage. The object is loaded from storage
 * on first use. Any LorbeRelServiceException from loading or saving is absorbed, so callers do not
 * see those storage failures. App lists are de-duplicated before they are stored, and changing the
 * incoming-connection flag also raises AllowIncomingConnectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorbeRel.Core.Interfaces.FileInteraction;
using LorbeRel.Service.Application;
using LorbeRel.Service.Settings.Models;
using LorbeRel.Service.Settings.Storage;
using LorbeRel.Service.Settings.Storage.Configuration;
using LorbeRel.Shared;

namespace LorbeRel.Service.Settings
{
    public class SettingsManager : ISettingsManager
    {
        /// <summary>
        /// Created by the constructor but filled only on the first read of Value, which calls
        /// LoadStorage; the true flag makes that load run once even when several threads reach it
        /// at the same time.
        /// </summary>
        private readonly Lazy<ServiceSettings> _settings;
        private readonly ISettingsStorage _storage;

        /// <summary>
        /// Guards every read and write of the loaded settings and the save that follows each
        /// change, so a save never runs alongside a half-applied update from another thread.
        /// </summary>
        private readonly object _instanceLock = new object();

        public SettingsManager(ISettingsStorage storage)
        {
            _storage = storage;
            _settings = new Lazy<ServiceSettings>(LoadStorage, true);
        }

        public event EventHandler? AllowIncomingConnectionChanged;

        public KillSwitchSettings GetKillSwitchSettings()
        {
            lock (_instanceLock)
            {
                return _settings.Value.KillSwitchSettings;
            }
        }

        public void SetKillSwitchSettings(KillSwitchSettings settings)
        {
            lock (_instanceLock)
            {
                // Entries whose Path and StartupArgs, joined together, match while ignoring case
                // count as one, and DistinctBy keeps the first; for example C:\Tools\app.exe with
                // -v and c:\tools\APP.EXE with -V leave a single entry.
                var distinctApps = settings.Apps.DistinctBy(a => a.Path + a.StartupArgs, StringComparer.OrdinalIgnoreCase);
                _settings.Value.KillSwitchSettings = new KillSwitchSettings(settings.IsEnabled, distinctApps);
                // The in-memory value is already replaced here, so later getters return it even if
                // the save below fails silently.
                SaveToStorage(_settings.Value);
            }
        }

        public InternetKillSwitchSettings GetInternetKillSwitchSettings()
        {
            lock (_instanceLock)
            {
                return _settings.Value.InternetKillSwitchSettings;
            }
        }

        public void SetInternetKillSwitchSettings(InternetKillSwitchSettings settings)
        {
            lock (_instanceLock)
            {
                // Unlike the other app lists, whitelist entries are compared by Path alone,
                // ignoring case.
                var distinctApps = settings.WhitelistApps.DistinctBy(a => a.Path, StringComparer.OrdinalIgnoreCase);
                _settings.Value.InternetKillSwitchSettings = new InternetKillSwitchSettings(
                    settings.IsEnabled,
                    distinctApps,
                    settings.FullMode);
                SaveToStorage(_settings.Value);
            }
        }

        public void SetLocalNetworkBlockSettings(bool enable)
        {
            lock (_instanceLock)
            {
                _settings.Value.IsLocalNetworkBlockEnabled = enable;
                SaveToStorage(_settings.Value);
            }
        }

        public bool GetLocalNetworkBlockSettings()
        {
            lock (_instanceLock)
            {
                return _settings.Value.IsLocalNetworkBlockEnabled;
            }
        }

        public string GetDeviceId()
        {
            lock (_instanceLock)
            {
                return _settings.Value.DeviceId;
            }
        }

        public void SetDeviceId(string deviceId)
        {
            lock (_instanceLock)
            {
                _settings.Value.DeviceId = deviceId;
                SaveToStorage(_settings.Value);
            }
        }

        public IDictionary<Guid, DateTime> GetPeriodicTasksTimes()
        {
            lock (_instanceLock)
            {
                return _settings.Value.PeriodicTasksTimes;
            }
        }

        public void SetPeriodicTasksTimes(IDictionary<Guid, DateTime> times)
        {
            lock (_instanceLock)
            {
                _settings.Value.PeriodicTasksTimes = times;
                SaveToStorage(_settings.Value);
            }
        }

        /// <summary>
        /// Swallows only LorbeRelServiceException, so a failed write leaves the file out of date
        /// while memory keeps the new value; any other exception from the storage still reaches the
        /// setter's caller.
        /// </summary>
        private void SaveToStorage(ServiceSettings settings)
        {
            try
            {
                _storage.Save(settings);
            }
            catch (LorbeRelServiceException)
            {
            }
        }


        public void SetCanSendAnonymousData(bool canSendAnonymousData)
        {
            lock (_instanceLock)
            {
                _settings.Value.CanSendAnonymousData = canSendAnonymousData;
                SaveToStorage(_settings.Value);
            }
        }

        public bool GetCanSendAnonymousData()
        {
            lock (_instanceLock)
            {
                return _settings.Value.CanSendAnonymousData;
            }
        }

        public SplitTunnelingSettings GetSplitTunnelingSettings()
        {
            lock (_instanceLock)
            {
                return _settings.Value.SplitTunnelingSettings;
            }
        }

        public void SetSplitTunnelingSettings(SplitTunnelingSettings settings)
        {
            lock (_instanceLock)
            {
                var distinctApps = settings.Apps.DistinctBy(a => a.Path + a.StartupArgs, StringComparer.OrdinalIgnoreCase);
                _settings.Value.SplitTunnelingSettings = new SplitTunnelingSettings(
                    settings.SplitTunnelingEnabled,
                    settings.ServiceSplitTunnelingMode,
                    distinctApps);
                SaveToStorage(_settings.Value);
            }
        }

        public void SetUpdateChannel(string updateChannel)
        {
            lock (_instanceLock)
            {
                _settings.Value.UpdateChannel = updateChannel;
                SaveToStorage(_settings.Value);
            }
        }

        public string GetUpdateChannel()
        {
            lock (_instanceLock)
            {
                return _settings.Value.UpdateChannel;
            }
        }

        /// <summary>
        /// Runs once, through the Lazy field; when storage throws LorbeRelServiceException the
        /// manager starts from a new default ServiceSettings, and the next successful save writes
        /// that default out with the changed field.
        /// </summary>
        private ServiceSettings LoadStorage()
        {
            try
            {
                return _storage.Load();
            }
            catch (LorbeRelServiceException)
            {
                return new ServiceSettings();
            }
        }

        public void SetAllowIncomingConnection(bool allowIncomingConnection)
        {
            lock (_instanceLock)
            {
                _settings.Value.AllowIncomingConnection = allowIncomingConnection;
                SaveToStorage(_settings.Value);
                // Raised after the save and still inside the lock, so handlers run synchronously
                // on the caller's thread while _instanceLock is held.
                AllowIncomingConnectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool GetAllowIncomingConnection()
        {
            lock (_instanceLock)
            {
                return _settings.Value.AllowIncomingConnection;
            }
        }
    }
}
