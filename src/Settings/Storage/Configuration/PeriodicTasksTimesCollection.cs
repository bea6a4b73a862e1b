/*
 * Stores periodic task time elements as a configuration collection, written as "PeriodicTasksTime"
 * items. Add, AddRange and Clear wrap the protected base methods, and the typed enumerator walks
 * the entries by index.
 */
using System.Collections.Generic;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    [ConfigurationCollection(typeof(PeriodicTasksTimeElement), AddItemName = "PeriodicTasksTime")]
    internal class PeriodicTasksTimesCollection : ConfigurationElementCollection, IEnumerable<PeriodicTasksTimeElement>
    {
        public void Add(PeriodicTasksTimeElement element)
        {
            BaseAdd(element);
        }

        public new void Clear()
        {
            BaseClear();
        }

        public void AddRange(IEnumerable<PeriodicTasksTimeElement> elements)
        {
            foreach (var element in elements)
            {
                BaseAdd(element);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PeriodicTasksTimeElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by their Guid, unlike the app collections, which use the element
            // object.
            return ((PeriodicTasksTimeElement)element).Key;
        }

        IEnumerator<PeriodicTasksTimeElement> IEnumerable<PeriodicTasksTimeElement>.GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return (PeriodicTasksTimeElement)BaseGet(i);
            }
        }
    }
}
