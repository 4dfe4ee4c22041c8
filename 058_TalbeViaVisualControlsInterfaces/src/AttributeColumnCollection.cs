/*
 * Holds IAttributeColumn items in a CollectionBase list with typed add, remove, lookup and
 * indexing. Every member works on InnerList directly, which bypasses CollectionBase's OnInsert and
 * other hooks, so the OnInsert override runs only when items are added through the IList
 * interface.
 */
using System;
using System.Collections;

namespace TalbeVia.VisualControls.Interfaces
{
    public class AttributeColumnCollection : CollectionBase, IAttributeColumnsCollection
    {
        public AttributeColumnCollection()
        {
            
        }

        public IAttributeColumn Add(IAttributeColumn ac)
        {
            InnerList.Add(ac);
            return ac;
        }

        public void Remove(IAttributeColumn ac)
        {
            InnerList.Remove(ac);
        }

        public bool Contains(IAttributeColumn ac)
        {
            return InnerList.Contains(ac);
        }

        public IAttributeColumn this[int i]
        {
            get { return (IAttributeColumn)InnerList[i]; }
            set { InnerList[i] = value; }
        }

        public void AddRange(IAttributeColumn[] ac)
        {
            InnerList.AddRange(ac);
        }

        /// <summary>
        /// Returns a new array, so replacing its elements does not change the collection.
        /// </summary>
        public IAttributeColumn[] GetValues()
        {
            IAttributeColumn[] acs = new IAttributeColumn[InnerList.Count];
            InnerList.CopyTo(0, acs, 0, InnerList.Count);
            return acs;
        }

        protected override void OnInsert(int index, Object value)
        {
            base.OnInsert(index, value);
        }
    }
}
