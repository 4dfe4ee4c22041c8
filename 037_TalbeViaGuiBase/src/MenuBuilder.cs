/*
 * Fills a DevExpress popup menu, or a nested submenu, with button items, submenus and group
 * dividers. Each builder writes into exactly one container: the public constructor targets a
 * PopupMenu, while AddSubItem creates a BarSubItem and returns a new builder bound to it, so
 * nested menus are built through the returned builder. All item and submenu additions go through
 * Add, which calls the right add method for the container that is set.
 */
using System;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Prosty buduje tworzący menu z komend Xtra bars
    /// </summary>
    public class MenuBuilder : IMenuBuilder
    {
        private readonly PopupMenu _popupMenu;
        private readonly BarSubItem _barSubItem;

        public MenuBuilder(PopupMenu popupMenu)
        {
            _popupMenu = popupMenu;
            _barSubItem = null;
        }

        private MenuBuilder(BarSubItem barSubItem)
        {
            _popupMenu = null;
            _barSubItem = barSubItem;
        }

        /// <summary>
        /// Common view of whichever container is set, used to count and reach links that were
        /// already added.
        /// </summary>
        private BarLinksHolder Container
        {
            get { return _popupMenu != null ? (BarLinksHolder)_popupMenu : _barSubItem; }
        }

        private void Add(BarItem barItem)
        {
            if (_popupMenu != null)
            {
                _popupMenu.ItemLinks.Add(barItem);
            }
            else
            {
                _barSubItem.AddItem(barItem);
            }
        }

        public bool IsMenuEmpty
        {
            get { return Container.ItemLinks.Count == 0; }
        }

        public void AddItem(string caption)
        {
            AddItem(caption, null);
        }

        public void AddItem(string caption, Action handler)
        {
            AddItem(caption, -1, handler);
        }

        public void AddItem(string caption, int imageIndex, Action handler)
        {
            var barItem = new BarButtonItem()
                {
                    Caption = caption,
                    ImageIndex = imageIndex
                };
            
            // Without a handler the item is still added but does nothing when clicked; a handler
            // is wrapped so the click arguments are dropped.
            if (handler != null)
            {
                barItem.ItemClick += (s, e) => handler();
            }

            Add(barItem);
        }

        public void AddItem<T>(string caption, Action<T> handler, T state)
        {
            AddItem(caption, -1, handler, state);
        }

        public void AddItem<T>(string caption, int imageIndex, Action<T> handler, T state)
        {
            var barItem = new BarButtonItem()
                {
                    Caption = caption,
                    ImageIndex = imageIndex
                };

            if (handler != null)
            {
                // The state value is captured when the menu is built and passed to the handler on
                // every click.
                barItem.ItemClick += (s, e) => handler(state);
            }

            Add(barItem);            
        }
        
        public IMenuBuilder AddSubItem(string caption)
        {
            return AddSubItem(caption, -1);
        }

        public IMenuBuilder AddSubItem(string caption, int imageIndex)
        {
            var subItem = new BarSubItem()
                {
                    Caption = caption,
                    ImageIndex = imageIndex
                };

            Add(subItem);
            
            return new MenuBuilder(subItem);
        }

        public void AddSeparator()
        {
            // Marks the most recently added link as starting a group, which draws the divider
            // above that item; at least one item must already be in the container, or the index
            // becomes -1.
            Container.ItemLinks[Container.ItemLinks.Count-1].BeginGroup = true;
        }
    }
}
