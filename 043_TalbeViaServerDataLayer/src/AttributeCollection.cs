/*
 * Holds attribute entries in insertion order and finds them by each entry's attribute name,
 * exposing name-based lookup, containment and removal through the interface.
 */
using System.Collections.ObjectModel;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    public sealed class AttributeCollection : KeyedCollection<string, IAttributeEntry<IServerAttribute>>,
        IAttributeCollection
    {
        /// <summary>
        /// The key is read when an entry is added, so KeyedCollection rejects a second entry whose
        /// attribute has the same name.
        /// </summary>
        protected override string GetKeyForItem(IAttributeEntry<IServerAttribute> item)
        {
            return item.Attribute.Name;
        }

        /// <summary>
        /// Makes positional insertion public; it still runs the keyed base insert, so
        /// duplicate-name checks apply.
        /// </summary>
        public new void InsertItem(int index, IAttributeEntry<IServerAttribute> item)
        {
            base.InsertItem(index, item);
        }

        bool IAttributeCollection.Contains(string a)
        {
            return Contains(a);
        }

        bool IAttributeCollection.Remove(string a)
        {
            return Remove(a);
        }

        IAttributeEntry<IServerAttribute> IAttributeCollection.this[string a]
        {
            get { return this[a];  }
        }
    }
}
