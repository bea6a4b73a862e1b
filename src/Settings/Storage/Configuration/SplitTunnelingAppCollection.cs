/*
 * Stores split tunneling app elements as a configuration collection, written as
 * "splittunnelingApp" items, following the same pattern as KillSwitchAppsCollection. Add, AddRange
 * and Clear wrap the protected base methods, and the typed enumerator walks the entries by index.
 */
using System.Collections.Generic;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    [ConfigurationCollection(typeof(SplitTunnelingAppElement), AddItemName = "splittunnelingApp")]
    internal class SplitTunnelingAppCollection : ConfigurationElementCollection, IEnumerable<SplitTunnelingAppElement>
    {
        public void Add(SplitTunnelingAppElement element)
        {
            BaseAdd(element);
        }

        public new void Clear()
        {
            BaseClear();
        }

        public void AddRange(IEnumerable<SplitTunnelingAppElement> elements)
        {
            foreach (SplitTunnelingAppElement element in elements)
            {
                BaseAdd(element);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SplitTunnelingAppElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The element object itself serves as its key, since none of its attributes is marked
            // as a key.
            return (SplitTunnelingAppElement)element;
        }

        IEnumerator<SplitTunnelingAppElement> IEnumerable<SplitTunnelingAppElement>.GetEnumerator()
        {
            // Indexes from 0 to Count - 1, giving entries in stored order.
            for (var i = 0; i < this.Count; i++)
            {
                yield return (SplitTunnelingAppElement)BaseGet(i);
            }
        }
    }
}
