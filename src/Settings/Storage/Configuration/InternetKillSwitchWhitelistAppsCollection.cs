/*
 * Typed configuration collection of whitelisted app paths, built on
 * ConfigurationElementCollection; ServiceSettingsStorage fills it with AddRange when saving and
 * enumerates it through the typed IEnumerable when loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    /// <summary>
    /// AddItemName makes each entry appear as a whitelistApp element in the file instead of the
    /// default add element.
    /// </summary>
    [ConfigurationCollection(typeof(InternetKillSwitchWhitelistAppElement), AddItemName = "whitelistApp")]
    internal class InternetKillSwitchWhitelistAppsCollection : ConfigurationElementCollection, IEnumerable<InternetKillSwitchWhitelistAppElement>
    {
        IEnumerator<InternetKillSwitchWhitelistAppElement> IEnumerable<InternetKillSwitchWhitelistAppElement>.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return (InternetKillSwitchWhitelistAppElement)BaseGet(i);
            }
        }

        public void Add(InternetKillSwitchWhitelistAppElement element)
        {
            BaseAdd(element);
        }

        public void Clear()
        {
            BaseClear();
        }

        public void AddRange(IEnumerable<InternetKillSwitchWhitelistAppElement> elements)
        {
            foreach (var element in elements)
            {
                BaseAdd(element);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new InternetKillSwitchWhitelistAppElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by Path, the same field SettingsManager uses to drop duplicate
            // whitelist apps.
            return ((InternetKillSwitchWhitelistAppElement)element).Path;
        }
    }
}
