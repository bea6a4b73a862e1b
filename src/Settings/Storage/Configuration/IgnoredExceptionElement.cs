/*
 * Configuration element with one required "name" attribute, which is also the element's key within
 * IgnoredExceptionsCollection.
 */
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    internal class IgnoredExceptionElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }
            set
            {
                this["name"] = value;
            }
        }
    }
}
