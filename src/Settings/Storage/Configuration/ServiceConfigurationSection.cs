/*
 * Defines the service's custom configuration section, the stored form of the kill switch, internet
 * kill switch, split tunneling, local network block, periodic task time, data sending, update
 * channel and incoming connection settings. Each property reads and writes the
 * ConfigurationSection property bag under its attribute name and casts the stored value.
 */
using LorbeRel.Core.SplitTunneling;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    internal class ServiceConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// This app list is optional; the configuration system creates the collection, which is
        /// empty when the file lists no apps.
        /// </summary>
        [ConfigurationProperty("killSwitchApps", IsRequired = false, IsDefaultCollection = true)]
        public KillSwitchAppsCollection KillSwitchApps
        {
            get { return (KillSwitchAppsCollection)base["killSwitchApps"]; }
            set { base["killSwitchApps"] = value; }
        }

        /// <summary>
        /// Required with no default, so loading a section that lacks this attribute fails.
        /// </summary>
        [ConfigurationProperty("isKillSwitchEnabled", IsRequired = true)]
        public bool IsKillSwitchEnabled
        {
            get { return (bool)base["isKillSwitchEnabled"]; }
            set { base["isKillSwitchEnabled"] = value; }
        }

        [ConfigurationProperty("isInternetKillSwitchEnabled", IsRequired = true)]
        public bool IsInternetKillSwitchEnabled
        {
            get { return (bool)base["isInternetKillSwitchEnabled"]; }
            set { base["isInternetKillSwitchEnabled"] = value; }
        }

        /// <summary>
        /// Optional and false when absent, the same as FullMode in
        /// InternetKillSwitchSettings.Default.
        /// </summary>
        [ConfigurationProperty("internetKillSwitchInFullMode", IsRequired = false, IsDefaultCollection = false, DefaultValue = false)]
        public bool InternetKillSwitchInFullMode
        {
            get { return (bool)base["internetKillSwitchInFullMode"]; }
            set { base["internetKillSwitchInFullMode"] = value; }
        }

        [ConfigurationProperty("internetKillSwitchWhitelistApps", IsRequired = false, IsDefaultCollection = true)]
        public InternetKillSwitchWhitelistAppsCollection InternetKillSwitchWhitelistApps
        {
            get { return (InternetKillSwitchWhitelistAppsCollection)base["internetKillSwitchWhitelistApps"]; }
            set { base["internetKillSwitchWhitelistApps"] = value; }
        }

        /// <summary>
        /// The defaults of false here and Exclude for the mode below match
        /// SplitTunnelingSettings.Default.
        /// </summary>
        [ConfigurationProperty("splitTunnelingEnabled", DefaultValue = false)]
        public bool SplitTunnelingEnabled
        {
            get { return (bool)base["splitTunnelingEnabled"]; }
            set { base["splitTunnelingEnabled"] = value; }
        }

        [ConfigurationProperty("serviceSplitTunnelingMode", DefaultValue = ServiceSplitTunnelingMode.Exclude)]
        public ServiceSplitTunnelingMode ServiceSplitTunnelingMode
        {
            get { return (ServiceSplitTunnelingMode)base["serviceSplitTunnelingMode"]; }
            set { base["serviceSplitTunnelingMode"] = value; }
        }

        /// <summary>
        /// Holds split tunneling apps as splittunnelingApp items, each with the same four
        /// attributes as a kill switch app.
        /// </summary>
        [ConfigurationProperty("splitTunnelingApps", IsRequired = false, IsDefaultCollection = true)]
        public SplitTunnelingAppCollection SplitTunnelingApps
        {
            get { return (SplitTunnelingAppCollection)base["splitTunnelingApps"]; }
            set { base["splitTunnelingApps"] = value; }
        }

        /// <summary>
        /// Entries are keyed by task Guid through PeriodicTasksTimesCollection.
        /// </summary>
        [ConfigurationProperty("periodicTasksTimesCollection", IsRequired = false, IsDefaultCollection = true)]
        public PeriodicTasksTimesCollection PeriodicTasksTimesCollection
        {
            get { return (PeriodicTasksTimesCollection)base["periodicTasksTimesCollection"]; }
            set { base["periodicTasksTimesCollection"] = value; }
        }

        [ConfigurationProperty("isLocalNetworkBlockEnabled", IsRequired = true, DefaultValue = false)]
        public bool IsLocalNetworkBlockEnabled
        {
            get { return (bool)base["isLocalNetworkBlockEnabled"]; }
            set { base["isLocalNetworkBlockEnabled"] = value; }
        }

        /// <summary>
        /// Defaults to true when absent, the same starting value as
        /// ServiceSettings.CanSendAnonymousData.
        /// </summary>
        [ConfigurationProperty("canSendAnonymousData", DefaultValue = true)]
        public bool CanSendAnonymousData
        {
            get { return (bool)base["canSendAnonymousData"]; }
            set { base["canSendAnonymousData"] = value; }
        }

        /// <summary>
        /// Falls back to the literal "default" when the attribute is missing, while ServiceSettings
        /// starts UpdateChannel as null.
        /// </summary>
        [ConfigurationProperty("updateChannel", DefaultValue = "default")]
        public string UpdateChannel
        {
            get { return (string)base["updateChannel"]; }
            set { base["updateChannel"] = value; }
        }

        /// <summary>
        /// The attribute is named allowIncomingConnections, plural, while ServiceSettings names the
        /// property AllowIncomingConnection.
        /// </summary>
        [ConfigurationProperty("allowIncomingConnections", DefaultValue = false)]
        public bool AllowIncomingConnections
        {
            get { return (bool)base["allowIncomingConnections"]; }
            set { base["allowIncomingConnections"] = value; }
        }
    }
}
