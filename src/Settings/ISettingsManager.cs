using LorbeRel.Service.Settings.Models;
using System;
using System.Collections.Generic;

namespace LorbeRel.Service.Settings
{
    /// <summary>
    /// Interface for managing application settings.
    /// </summary>
    public interface ISettingsManager
    {
        /// <summary>
        /// Gets the current kill switch settings.
        /// </summary>
        /// <remarks>
        /// Kill switch settings includes only these values:
        /// - IsEnabled
        /// - IsSoftKill - returns always true as soft kill is only supported option
        /// - WhitelistedDesktopApps
        /// 
        /// If we get null KillSwitchSettings.WhitelistedDesktopApps or KillSwitchSettings.DaemonConfiguration, it means that
        /// the daemon configuration file is missing. This should only happen on first LorbeRel installation. If it happens,
        /// a new daemon configuration file will be created from the client, which was asked to load the settings. Thus, on the
        /// next request to load settings the loaded configuration file should no longer be missing.
        /// </remarks>
        /// <returns>Returns current settings.</returns>
        /// <exception cref="Exception">Throws exception if can't save settings.</exception>
        KillSwitchSettings GetKillSwitchSettings();

        /// <summary>
        /// Sets kill switch settings.
        /// </summary>
        /// <remarks>
        /// 
        /// Kill switch settings only includes these values:
        /// - IsEnabled
        /// - IsSoftKillOrDummy
        /// - WhitelistedDesktopApps
        /// - DaemonConfiguration
        /// </remarks>
        /// <param name="settings">Kill switch setting</param>
        /// <exception cref="Exception">Throws exception if can't save settings.</exception>
        void SetKillSwitchSettings(KillSwitchSettings settings);

        /// <summary>
        /// Settings for the internet kill switch, kept apart from the kill switch settings above.
        /// </summary>
        InternetKillSwitchSettings GetInternetKillSwitchSettings();
        void SetInternetKillSwitchSettings(InternetKillSwitchSettings settings);

        /// <summary>
        /// Sets LAN traffic blocking.
        /// </summary>
        /// <param name="enable">Value</param>
        /// <exception cref="Exception">Throws exception if can't save settings.</exception>
        void SetLocalNetworkBlockSettings(bool enable);
        /// <summary>
        /// Returns whether local network traffic is blocked.
        /// </summary>
        bool GetLocalNetworkBlockSettings();

        /// <summary>Gets the periodic tasks times.</summary>
        /// <returns>Returns tasks settings.</returns>
        IDictionary<Guid, DateTime> GetPeriodicTasksTimes();
        /// <summary>Sets the periodic tasks times.</summary>
        /// <param name="times">Last execution time.</param>
        void SetPeriodicTasksTimes(IDictionary<Guid, DateTime> times);

        /// <summary>
        /// Sends whether user agreed to send us all kind of anonymous data: analytics, threat protection detection.
        /// </summary>
        /// <param name="canSendAnonymousData">User's choice.</param>
        void SetCanSendAnonymousData(bool canSendAnonymousData);

        /// <summary>Gets persisted whether user agreed to send us all kind of anonymous data: analytics, threat protection detection.</summary>
        /// <returns>User's choice.</returns>
        bool GetCanSendAnonymousData();
        /// <summary>
        /// Get serialized split tunneling settings.
        /// </summary>
        /// <returns>Returns SplitTunelSettings string.</returns>
        /// <exception cref="Exception">Throws exception if can't load settings.</exception>
        SplitTunnelingSettings GetSplitTunnelingSettings();

        /// <summary>
        /// Stores settings in a file and updates local copy.
        /// Settings that are immidiatelly applied in daemon if split tunneling is split are:
        /// - IsEnabled
        /// - AllowOnlyApps
        /// - AllowOnlySocket
        /// - BlockedApps (note, this applied only after split tunneling is disabled and enabled again)
        /// - AllowedApps (note, this applied only after split tunneling is disabled and enabled again)
        /// </summary>
        /// <param name="settings">Serialized split tunneling settings.</param>
        /// <exception cref="Exception">Throws exception if can't save settings.</exception>
        void SetSplitTunnelingSettings(SplitTunnelingSettings settings);
        /// <summary>
        /// The stored channel is the one passed on to feature config.
        /// </summary>
        void SetUpdateChannel(string updateChannel);
        string GetUpdateChannel();
        void SetDeviceId(string deviceId);
        string GetDeviceId();
        void SetAllowIncomingConnection(bool allowIncomingConnection);
        bool GetAllowIncomingConnection();
        /// <summary>
        /// Raised after the allow incoming connection setting changes.
        /// </summary>
        event EventHandler AllowIncomingConnectionChanged;
    }
}
