/*
 * Configuration element for one whitelisted app, holding only its required "path" attribute, which
 * is also its key in the collection.
 */
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    internal class InternetKillSwitchWhitelistAppElement : ConfigurationElement
    {
        [ConfigurationProperty("path", IsKey = true, IsRequired = true)]
        public string Path
        {
            get
            {
                return (string)this["path"];
            }
            set
            {
                this["path"] = value;
            }
        }
    }
}
