/*
 * Adapts a DevExpress BarEditItem to the IBarItem interface, so callers can treat an in-bar editor
 * like other bar items. Most members pass straight through to the wrapped item and keep no state
 * of their own. If the item's editor is a RepositoryItemCheckEdit, the constructor stores it. That
 * stored editor then drives Checked, the Enabled refresh, and the forwarding of the editor's
 * CheckedChanged as this wrapper's CheckedChanged. Dispose detaches the forwarding and drops both
 * references, so it must be the last call made on the wrapper.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using System;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Klasa realizujaca IBarItem dla BarEditItem
    /// </summary>
    public class EditBarItem : IBarItem, IDisposable
    {
        #region IBarItem

        /// <summary>
        /// Visibility
        /// </summary>
        public BarItemVisibility Visibility
        {
            get
            {
                // Visibility lives only on the wrapped item and the wrapper keeps no copy, so
                // changes made directly on the BarEditItem show here too.
                return _barEditItem.Visibility;
            }
            set
            {
                _barEditItem.Visibility = value;
            }
        }

        /// <summary>
        /// Enabled
        /// </summary>
        /// <remarks>
        /// <p>Some controls (RepositoryItemCheckEdit for instance) does not reflect changes in the value of 
        /// BarItem property Enabled (<http://www.devexpress.com/Support/Center/Question/Details/k17447>).
        /// This problem is resolved by BeginUpdate and EndUpdate called i setter</p>
        /// </remarks>
        public bool Enabled
        {
            get
            {
                return _barEditItem.Enabled;
            }
            set
            {
                // The wrapped item is updated first. The check-edit update pair that follows runs
                // only for a check-box editor and is skipped for every other editor type.
                _barEditItem.Enabled = value;

                if (_checkEdit != null) {
                    _checkEdit.BeginUpdate();
                    _checkEdit.EndUpdate();
                }
            }
        }
               
        /// <summary>
        /// Down
        /// </summary>
        public bool Down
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
        /// Tag
        /// </summary>
        public object Tag
        {
            get
            {
                return _barEditItem.Tag;

            }
            set
            {
                _barEditItem.Tag = value;
            }
        }

        /// <summary>
        /// ButtonStyle
        /// </summary>
        public BarButtonStyle ButtonStyle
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
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return _barEditItem.Name;
            }
            set
            {
                _barEditItem.Name = value;
            }
        }
        /// <summary>
        /// Caption
        /// </summary>
        public string Caption
        {
            get
            {
                return _barEditItem.Caption;
            }
            set
            {
                _barEditItem.Caption = value;
            }
        }

        /// <summary>
        /// Hint
        /// </summary>
        public string Hint
        {
            get
            {
                return _barEditItem.Hint;
            }
            set
            {
                _barEditItem.Hint = value;
            }
        }

        /// <summary>
        /// ItemShortcut
        /// </summary>
        public BarShortcut ItemShortcut
        {
            get
            {
                return _barEditItem.ItemShortcut;
            }
            set
            {
                _barEditItem.ItemShortcut = value;
            }
        }

        /// <summary>
        /// ItemLinks
        /// </summary>
        public BarItemLinkCollection ItemLinks
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// LinksPersistInfo
        /// </summary>
        public LinksInfo LinksPersistInfo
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
        /// Checked
        /// </summary>
        public bool Checked
        {
            // Checked only works for a check-box editor. When _checkEdit is set it reads the
            // item's EditValue as a bool; otherwise it throws InvalidOperationException.
            get
            {
                if (_checkEdit != null)
                {
                    return (bool)_barEditItem.EditValue;
                }
                throw new InvalidOperationException();
            }
            // The setter is not gated like the getter: it writes the bool into EditValue whatever
            // editor the item uses.
            set
            {
                _barEditItem.EditValue = value;
            }
        }

        /// <summary>
        /// AddItem
        /// </summary>
        public void AddItem(BarItem barItem)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ClearLinks
        /// </summary>
        public void ClearLinks()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// PerformClick
        /// </summary>
        public void PerformClick()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ContainsItem
        /// </summary>
        public bool ContainsItem(BarItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// BeginUpdate
        /// </summary>
        public void BeginUpdate()
        {
            // BeginUpdate and EndUpdate pass through to the wrapped item, so calls must be paired
            // just as on the BarEditItem itself.
            _barEditItem.BeginUpdate();
        }

        /// <summary>
        /// EndUpdate
        /// </summary>
        public void EndUpdate()
        {
            _barEditItem.EndUpdate();
        }

        /// <summary>
        /// ItemClick
        /// </summary>
        public event ItemClickEventHandler ItemClick;

        /// <summary>
        /// CheckedChanged
        /// </summary>
        public event ItemClickEventHandler CheckedChanged;

        #endregion IBarItem

        /// <summary>
        /// Takes the BarEditItem to wrap and inspects its Edit only once. An editor assigned to the
        /// item later is not picked up, because _checkEdit is set nowhere else except being cleared
        /// in Dispose.
        /// </summary>
        public EditBarItem(BarEditItem barEditItem)
        {
            _barEditItem = barEditItem;
            _checkEdit = _barEditItem.Edit as RepositoryItemCheckEdit;
            if (_checkEdit != null)
            {                
                // The repository item's event is the only source of this wrapper's CheckedChanged.
                // This subscription keeps the wrapper reachable from the repository item until
                // Dispose removes it.
                _checkEdit.CheckedChanged += CheckEditOnCheckedChanged;
            }
        }       

        /// <summary>
        /// Re-raises the editor's change as CheckedChanged. It passes the editor's sender and an
        /// ItemClickEventArgs that names the wrapped item with a null link.
        /// </summary>
        private void CheckEditOnCheckedChanged(object sender, EventArgs eventArgs)
        {                     
            if (CheckedChanged != null)
            {
                CheckedChanged(sender, new ItemClickEventArgs(_barEditItem, null));
            }            
        }

        /// <summary>
        /// Clears the subscribers of both events, unhooks the check-edit handler and drops the
        /// references. After this, every member that reads _barEditItem can no longer be used.
        /// </summary>
        public void Dispose()
        {
            ItemClick = null;
            CheckedChanged = null;
            if (_checkEdit != null)
            {
                // This must run while _checkEdit is still set, which is why the fields are cleared
                // only afterwards.
                _checkEdit.CheckedChanged -= CheckEditOnCheckedChanged;
            }
            _barEditItem = null;
            _checkEdit = null;
        }

        #region Fields

        private BarEditItem _barEditItem;

        /// <summary>
        /// Non-null only when the wrapped item's editor is a RepositoryItemCheckEdit. This single
        /// test decides Checked, the Enabled refresh and event forwarding.
        /// </summary>
        private RepositoryItemCheckEdit _checkEdit;
        #endregion Fields
    }
}
