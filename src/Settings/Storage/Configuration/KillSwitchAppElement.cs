/*
 * Maps one kill switch app entry in the configuration file to four required attributes, the same
 * fields AppInfo carries. Values live in the ConfigurationElement property bag, and each getter
 * casts what the base indexer holds.
 */
using LorbeRel.Core.Models.Settings;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    internal class KillSwitchAppElement : ConfigurationElement
    {
        /// <summary>
        /// IsKey is false on every attribute, so the element has no key of its own;
        /// KillSwitchAppsCollection supplies one.
        /// </summary>
        [ConfigurationProperty("path", IsKey = false, IsRequired = true)]
        public string Path
        {
            get { return (string)base["path"]; }
            set { base["path"] = value; }
        }

        [ConfigurationProperty("appType", IsKey = false, IsRequired = true)]
        public AppType AppType
        {
            get { return (AppType)base["appType"]; }
            set { base["appType"] = value; }
        }

        [ConfigurationProperty("name", IsKey = false, IsRequired = true)]
        public string Name
        {
            get { return (string)base["name"]; }
            set { base["name"] = value; }
        }

        [ConfigurationProperty("startupArgs", IsKey = false, IsRequired = true)]
        public string StartupArgs
        {
            get { return (string)base["startupArgs"]; }
            set { base["startupArgs"] = value; }
        }
    }
}
