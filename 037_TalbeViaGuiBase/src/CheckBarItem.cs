/*
 * Adapts a DevExpress BarCheckItem, a toggle entry in the main menu bar, to the IBarItem
 * interface, so it can be handled like the button wrapper while also exposing its checked state.
 * Working properties read and write the wrapped item directly and keep no state here. The item's
 * click and checked-change events are each relayed through an event of the same name on this
 * class. Dispose clears those events, removes both relays and releases the item. The class has no
 * access modifier, so it is internal to its assembly.
 */
using System;
using DevExpress.XtraBars;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Tlacitko v baru hlavniho menu
    /// </summary>
    class CheckBarItem : IBarItem, IDisposable
    {
        /// <summary>
        /// The wrapped check item, assigned in the constructor and set to null by Dispose. A null
        /// argument fails at the first subscription below.
        /// </summary>
        private BarCheckItem _barCheckItem;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="barCheckItem">Jaka polozka v baru se ma pouzit</param>
        public CheckBarItem(BarCheckItem barCheckItem)
        {
            _barCheckItem = barCheckItem;
            _barCheckItem.ItemClick += new ItemClickEventHandler(_barCheckItem_ItemClick);
            // Both relays are attached here and both are detached in Dispose; any further relayed
            // event needs a matching line in each place.
            _barCheckItem.CheckedChanged += new ItemClickEventHandler(_barCheckItem_CheckedChanged);
        }

        /// <summary>
        /// Relays the checked-state change with the BarCheckItem as sender, so a handler can read
        /// that item's new Checked value.
        /// </summary>
        void _barCheckItem_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            if (CheckedChanged != null)
                CheckedChanged(sender, e);
        }

        /// <summary>
        /// Relays the click unchanged; with no subscribers it does nothing.
        /// </summary>
        void _barCheckItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ItemClick != null)
                ItemClick(sender, e);
        }
        #region IBarItem Members

      
        public DevExpress.XtraBars.BarItemVisibility Visibility
        {
            get
            {
                return _barCheckItem.Visibility;
            }
            set
            {
                _barCheckItem.Visibility = value;
            }
        }
        public bool Enabled
        {
            get
            {
                return _barCheckItem.Enabled;
            }
            set
            {
                _barCheckItem.Enabled = value;
            }
        }
        public bool Down
        {
            get
            {
                return _barCheckItem.Down;
            }
            set
            {
                _barCheckItem.Down = value;
            }
        }
        public object Tag
        {
            get
            {
                return _barCheckItem.Tag;
            }
            set
            {
                _barCheckItem.Tag = value;
            }
        }
        public DevExpress.XtraBars.BarButtonStyle ButtonStyle
        {
            get
            {
                return _barCheckItem.ButtonStyle;
            }
            set
            {
                _barCheckItem.ButtonStyle = value;
            }
        }
        public string Name
        {
            get
            {
                return _barCheckItem.Name;
            }
            set
            {
                _barCheckItem.Name = value;
            }
        }
        public string Caption
        {
            get
            {
                return _barCheckItem.Caption;
            }
            set
            {
                _barCheckItem.Caption = value;
            }
        }
        public string Hint
        {
            get
            {
                return _barCheckItem.Hint;
            }
            set
            {
                _barCheckItem.Hint = value;
            }
        }
        public DevExpress.XtraBars.BarShortcut ItemShortcut
        {
            get
            {
                return _barCheckItem.ItemShortcut;
            }
            set
            {
                _barCheckItem.ItemShortcut = value;
            }
        }
        public DevExpress.XtraBars.BarItemLinkCollection ItemLinks
        {
            get { throw new NotImplementedException(); }
        }
        public DevExpress.XtraBars.LinksInfo LinksPersistInfo
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The check state lives only in the wrapped item; this getter and setter read and write it
        /// directly.
        /// </summary>
        public bool Checked
        {
            get { return _barCheckItem.Checked; }
            set { _barCheckItem.Checked = value; }
        }


        public void AddItem(DevExpress.XtraBars.BarItem barItem)
        {
            throw new NotImplementedException();
        }

        public void ClearLinks()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clicks the wrapped item in code, so ItemClick subscribers are reached through the relay
        /// above.
        /// </summary>
        public void PerformClick()
        {
            _barCheckItem.PerformClick();
        }

        public bool ContainsItem(DevExpress.XtraBars.BarItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Forwarded to the wrapped item; pair each call with EndUpdate around a batch of changes.
        /// </summary>
        public void BeginUpdate()
        {
            _barCheckItem.BeginUpdate();
        }

        public void EndUpdate()
        {
            _barCheckItem.EndUpdate();
        }

        public event DevExpress.XtraBars.ItemClickEventHandler ItemClick;

        public event DevExpress.XtraBars.ItemClickEventHandler CheckedChanged;


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Subscribers are released first, then both relays are removed from the item. The new
        /// delegates still match the ones added in the constructor because they target the same
        /// method and instance. A repeated call finds the field null and skips the unhooking.
        /// </summary>
        public void Dispose()
        {
            ItemClick = null;
            CheckedChanged = null;

            if (_barCheckItem != null)
            {
                _barCheckItem.ItemClick -= new ItemClickEventHandler(_barCheckItem_ItemClick);
                _barCheckItem.CheckedChanged -= new ItemClickEventHandler(_barCheckItem_CheckedChanged);
                _barCheckItem = null;
            }
        }

        #endregion
    }
}
