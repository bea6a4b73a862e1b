/*
 * Stores kill switch app elements as a configuration collection, written as "app" items. Add,
 * AddRange and Clear wrap the protected base methods, and the typed enumerator walks the entries
 * by index.
 */
using System.Collections.Generic;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    [ConfigurationCollection(typeof(KillSwitchAppElement), AddItemName = "app")]
    internal class KillSwitchAppsCollection : ConfigurationElementCollection, IEnumerable<KillSwitchAppElement>
    {
        public void Add(KillSwitchAppElement element)
        {
            BaseAdd(element);
        }

        public new void Clear()
        {
            BaseClear();
        }

        public void AddRange(IEnumerable<KillSwitchAppElement> elements)
        {
            foreach (KillSwitchAppElement element in elements)
            {
                BaseAdd(element);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new KillSwitchAppElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The element object itself is the key, not any of its attribute values.
            return (KillSwitchAppElement)element;
        }

        IEnumerator<KillSwitchAppElement> IEnumerable<KillSwitchAppElement>.GetEnumerator()
        {
            // Yields entries in stored order by index, reading Count on each pass.
            for (var i = 0; i < this.Count; i++)
            {
                yield return (KillSwitchAppElement)BaseGet(i);
            }
        }
    }
}
