/*
 * Wraps one DevExpress BarButtonItem behind the IBarItem interface, so callers work with a main
 * menu button through that interface instead of the control itself. Each working property getter
 * and setter reads or writes the wrapped item directly, so the button's state lives only in the
 * BarButtonItem and this object keeps none of its own. The constructor subscribes to the item's
 * click and re-raises it through this class's ItemClick event. Dispose drops this class's
 * subscribers, unhooks that handler and releases the item.
 */
using System;
using System.Drawing;
using DevExpress.XtraBars;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Tlacitko v baru hlavniho menu
    /// </summary>
    public class ButtonBarItem : IBarItem, IDisposable
    {
        /// <summary>
        /// The wrapped item, assigned once in the constructor and set to null by Dispose, which is
        /// why Dispose checks it before unhooking. Passing null to the constructor fails at the
        /// subscription line.
        /// </summary>
        private BarButtonItem _barButtonItem;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="barButtonItem">Jaka polozka v baru se ma pouzit</param>
        public ButtonBarItem(BarButtonItem barButtonItem)
        {
            _barButtonItem = barButtonItem;
            // Until Dispose removes this handler, the bar item's event list keeps a reference to
            // this wrapper, so the wrapper stays alive as long as the item does.
            _barButtonItem.ItemClick += new ItemClickEventHandler(_barButtonItem_ItemClick);
        }

        /// <summary>
        /// Passes on the original sender and args, so ItemClick handlers receive the DevExpress
        /// item as sender, not this wrapper; with no subscribers the click is simply dropped.
        /// </summary>
        void _barButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ItemClick != null)
                ItemClick(sender, e);
        }
        #region IBarItem Members

        public Image LargeGlyph
        {
            get
            {
                return _barButtonItem.LargeGlyph;
            }
            set
            {
                _barButtonItem.LargeGlyph = value;
            }
        }
        public Image Glyph
        {
            get
            {
                return _barButtonItem.Glyph;
            }
            set
            {
                _barButtonItem.Glyph = value;
            }
        }
        public DevExpress.XtraBars.BarItemVisibility Visibility
        {
            get
            {
                return _barButtonItem.Visibility;
            }
            set
            {
                _barButtonItem.Visibility = value;
            }
        }
        public bool Enabled
        {
            get
            {
                return _barButtonItem.Enabled;
            }
            set
            {
                _barButtonItem.Enabled = value;
            }
        }
        public bool Down
        {
            get
            {
                return _barButtonItem.Down;
            }
            set
            {
                _barButtonItem.Down = value;
            }
        }
        public object Tag
        {
            get
            {
                return _barButtonItem.Tag;
            }
            set
            {
                _barButtonItem.Tag = value;
            }
        }
        public DevExpress.XtraBars.BarButtonStyle ButtonStyle
        {
            get
            {
                return _barButtonItem.ButtonStyle;
            }
            set
            {
                _barButtonItem.ButtonStyle = value;
            }
        }
        public string Name
        {
            get
            {
                return _barButtonItem.Name;
            }
            set
            {
                _barButtonItem.Name = value;
            }
        }
        public string Caption
        {
            get
            {
                return _barButtonItem.Caption;
            }
            set
            {
                _barButtonItem.Caption = value;
            }
        }
        public string Hint
        {
            get
            {
                return _barButtonItem.Hint;
            }
            set
            {
                _barButtonItem.Hint = value;
            }
        }
        public DevExpress.XtraBars.BarShortcut ItemShortcut
        {
            get
            {
                return _barButtonItem.ItemShortcut;
            }
            set
            {
                _barButtonItem.ItemShortcut = value;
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

        public bool Checked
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


        public void AddItem(DevExpress.XtraBars.BarItem barItem)
        {
            throw new NotImplementedException();
        }

        public void ClearLinks()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Triggers the wrapped item's click in code, which raises the item's ItemClick and so
        /// reaches this class's ItemClick subscribers through the forwarding handler.
        /// </summary>
        public void PerformClick()
        {
            _barButtonItem.PerformClick();
        }

        public bool ContainsItem(DevExpress.XtraBars.BarItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Forwarded to the wrapped item; pair each call with EndUpdate around a batch of property
        /// changes.
        /// </summary>
        public void BeginUpdate()
        {
            _barButtonItem.BeginUpdate();
        }

        public void EndUpdate()
        {
            _barButtonItem.EndUpdate();
        }

        /// <summary>
        /// Raised only from the wrapped item's click, through the forwarding handler, with the
        /// DevExpress item as sender.
        /// </summary>
        public event DevExpress.XtraBars.ItemClickEventHandler ItemClick;

        public event DevExpress.XtraBars.ItemClickEventHandler CheckedChanged;


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clearing both events first releases every handler that this wrapper holds. Removing the
        /// handler with a newly built delegate still works, because delegates for the same method
        /// on the same instance compare equal. A second call finds the field null and skips the
        /// unhooking.
        /// </summary>
        public void Dispose()
        {
            ItemClick = null;
            CheckedChanged = null;

            if (_barButtonItem != null)
            {
                _barButtonItem.ItemClick -= new ItemClickEventHandler(_barButtonItem_ItemClick);
                _barButtonItem = null;
            }
        }

        #endregion
    }
}
