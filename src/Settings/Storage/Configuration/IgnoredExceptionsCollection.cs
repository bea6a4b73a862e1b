/*
 * Typed collection of IgnoredExceptionElement entries for a configuration file. The base class
 * does the storage, reading and keying. These members cast its untyped elements and expose typed
 * add, clear and enumeration, so LINQ can be used on the collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace LorbeRel.Service.Settings.Storage.Configuration
{
    internal class IgnoredExceptionsCollection : ConfigurationElementCollection, IEnumerable<IgnoredExceptionElement>
    {
        IEnumerator<IgnoredExceptionElement> IEnumerable<IgnoredExceptionElement>.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return (IgnoredExceptionElement)BaseGet(i);
            }
        }

        public void Add(IgnoredExceptionElement element)
        {
            BaseAdd(element);
        }

        public void Clear()
        {
            BaseClear();
        }

        public void AddRange(IEnumerable<IgnoredExceptionElement> elements)
        {
            foreach (var element in elements)
            {
                BaseAdd(element);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new IgnoredExceptionElement();
        }

        /// <summary>
        /// Elements are keyed by their Name, so the base class identifies entries by that
        /// attribute.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((IgnoredExceptionElement)element).Name;
        }
    }
}
