/*
 * Wraps the DevExpress bar items of a BarManager as IBarItem adapters in a list that can be
 * enumerated, looked up by name and disposed as a whole. GetBarItemCollection is the usual way to
 * fill it: it walks the manager's items, picks an adapter by the item's concrete type and adds it.
 * Dispose later disposes every adapter the list holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars;
using TalbeVia.Common.Client.Plugins.CustomComposing;

namespace TalbeVia.GuiBase
{
    public class BarItemCollection : IEnumerable<IBarItem>, IDisposable
    {
        public List<IBarItem> BarItems { get; private set; }

        public BarItemCollection()
        {
            BarItems = new List<IBarItem>();
        }

        /// <summary>
        /// Returns the first item whose Name equals name by ordinal string comparison, or null when
        /// none matches; if several items share a name, only the first of them can be reached this
        /// way.
        /// </summary>
        public IBarItem this[string name]
        {
            get
            {
                return BarItems.Where(barItem => barItem.Name == name).FirstOrDefault();
            }
        }

        public void Add(IBarItem bar)
        {
            BarItems.Add(bar);
        }

        public static BarItemCollection GetBarItemCollection(BarManager barManager)
        {
            var barItemCollection = new BarItemCollection();
            // A null manager yields an empty collection instead of an exception.
            if (barManager != null)
            {
                foreach (BarItem barItem in barManager.Items)
                {
                    // The type tests run in this order and the first match wins; an item of any
                    // other type gets no adapter and is left out.
                    if (barItem is BarButtonItem)
                    {
                        barItemCollection.Add(new ButtonBarItem((BarButtonItem)barItem));
                    }
                    else if (barItem is BarSubItem)
                    {
                        barItemCollection.Add(new SubBarItem((BarSubItem)barItem));
                    }
                    else if (barItem is BarCheckItem)
                    {
                        barItemCollection.Add(new CheckBarItem((BarCheckItem)barItem));
                    }
                    else if (barItem is BarEditItem)
                    {
                        barItemCollection.Add(new EditBarItem((BarEditItem)barItem));
                    }
                }
            }

            return barItemCollection;
        }

        #region Члены IEnumerable<IBarItem>

        public IEnumerator<IBarItem> GetEnumerator()
        {
            return BarItems.GetEnumerator();
        }

        #endregion

        #region Члены IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (BarItems != null)
            {
                foreach (var barItem in BarItems)
                {
                    if (barItem != null)
                    {
                        barItem.Dispose();
                    }
                }
                // Clearing after disposal leaves an empty list, so a second Dispose call disposes
                // nothing again.
                BarItems.Clear();
            }
        }

        #endregion
    }
}
