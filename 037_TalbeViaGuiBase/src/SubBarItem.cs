/*
 * Wraps a DevExpress BarSubItem behind the IBarItem contract and relays its events. The
 * constructor subscribes to the sub-item's ItemClick, Popup and GetItemData events and re-raises
 * them as this object's ItemClick, Popup and BeforePopup. Most properties read and write the
 * wrapped item directly, while Down, ButtonStyle, LinksPersistInfo, Checked and ContainsItem throw
 * NotImplementedException. Dispose detaches those handlers and drops the reference to the wrapped
 * item.
 */
using System;
using DevExpress.XtraBars;

namespace TalbeVia.GuiBase
{
    public class SubBarItem : IBarItem, IDisposable
    {
        private BarSubItem _barSubItem;

        public SubBarItem(BarSubItem barSubItem)
        {
            // The wrapped item must not be null, because the subscriptions below use it at once.
            _barSubItem = barSubItem;

            _barSubItem.ItemClick += _barSubItem_ItemClick;
            _barSubItem.Popup += _barSubItem_Popup;
            _barSubItem.GetItemData += BarSubItemGetItemData;
        }

        private void _barSubItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // An event with no subscribers is null, so this check keeps a click with no listeners
            // from throwing.
            if (ItemClick != null)
            {
                ItemClick(sender, e);
            }
        }

        private void _barSubItem_Popup(object sender, EventArgs e)
        {
            if (Popup != null)
            {
                Popup(sender, e);
            }
        }

        private void BarSubItemGetItemData(object sender, EventArgs e)
        {
            // The wrapped item's GetItemData event is relayed under the name BeforePopup, with the
            // same null check as the other relays.
            if (BeforePopup != null)
            {
                BeforePopup(sender, e);
            }
        }

        public BarItemVisibility Visibility
        {
            get { return _barSubItem.Visibility; }
            set { _barSubItem.Visibility = value; }
        }
        public bool Enabled
        {
            get { return _barSubItem.Enabled; }
            set { _barSubItem.Enabled = value;}
        }
        public bool Down
        {
            set { throw new NotImplementedException(); }
            get { throw new NotImplementedException(); }
        }
        public object Tag
        {
            get { return _barSubItem.Tag; }
            set { _barSubItem.Tag = value;}
        }
        public BarButtonStyle ButtonStyle
        {
            set { throw new NotImplementedException(); }
            get { throw new NotImplementedException(); }
        }
        public string Name
        {
            get { return _barSubItem.Name; }
            set { _barSubItem.Name = value; }
        }
        public string Caption
        {
            get { return _barSubItem.Caption; }
            set { _barSubItem.Caption = value; }
        }
        public string Hint
        {
            get { return _barSubItem.Hint; }
            set { _barSubItem.Hint = value; }
        }
        public BarShortcut ItemShortcut
        {
            get { return _barSubItem.ItemShortcut; }
            set { _barSubItem.ItemShortcut = value; }
        }
        public BarItemLinkCollection ItemLinks
        {
            get { return _barSubItem.ItemLinks; }
        }
        public LinksInfo LinksPersistInfo
        {
            set { throw new NotImplementedException(); }
            get { throw new NotImplementedException(); }
        }
        public bool Checked
        {
            set { throw new NotImplementedException(); }
            get { throw new NotImplementedException(); }
        }
        public void AddItem(BarItem barItem)
        {
            _barSubItem.AddItem(barItem);
        }
        public void ClearLinks()
        {
            _barSubItem.ClearLinks();
        }
        public void PerformClick()
        {
            _barSubItem.PerformClick();
        }

        public bool ContainsItem(BarItem item)
        {
            throw new NotImplementedException();
        }

        public void BeginUpdate()
        {
            // Forwarded to the wrapped item. Pair each call with EndUpdate so that the batched
            // changes are applied.
            _barSubItem.BeginUpdate();
        }

        public void EndUpdate()
        {
            _barSubItem.EndUpdate();
        }

        public event EventHandler Popup;
        public event EventHandler BeforePopup;
        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler CheckedChanged;

        public void Dispose()
        {
            // Clearing these handlers drops the references to subscribers before the wrapped item
            // is released.
            ItemClick = null;
            CheckedChanged = null;

            // The null check makes a second Dispose call do nothing. After the first call, members
            // that use the wrapped item throw NullReferenceException.
            if (_barSubItem != null)
            {
                _barSubItem.ItemClick -= _barSubItem_ItemClick;
                _barSubItem.Popup -= _barSubItem_Popup;
                _barSubItem.GetItemData -= BarSubItemGetItemData;
                _barSubItem = null;
            }
        }
    }
}
