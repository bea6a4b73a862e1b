/*
 * Maps one periodic task record in the configuration file: a required Guid key and a required
 * timestamp.
 */
using System;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    internal class PeriodicTasksTimeElement : ConfigurationElement
    {
        /// <summary>
        /// This attribute is marked as the key, and PeriodicTasksTimesCollection keys entries by
        /// its value.
        /// </summary>
        [ConfigurationProperty("key", IsKey = true, IsRequired = true)]
        public Guid Key
        {
            get { return (Guid)base["key"]; }
            set { base["key"] = value; }
        }

        [ConfigurationProperty("timestamp", IsRequired = true)]
        public DateTime TimeStamp
        {
            get { return (DateTime)base["timestamp"]; }
            set { base["timestamp"] = value; }
        }
    }
}
