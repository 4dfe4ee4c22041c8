using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    public partial class BaseView
    {
        private List<IDisposable> _toDispose;

        /// <summary>
        /// Objects (spell checkers, subscriptions, blockers) released together with the view.
        /// </summary>
        protected List<IDisposable> ToDispose
        {
            get
            {
                if (_toDispose == null)
                {
                    _toDispose = new List<IDisposable>();
                    Disposed += (sender, e) =>
                    {
                        foreach (IDisposable item in _toDispose)
                        {
                            if (item != null)
                                item.Dispose();
                        }
                        _toDispose.Clear();
                    };
                }
                return _toDispose;
            }
        }

        /// <summary>
        /// Raised after another object is set as the displayed object.
        /// </summary>
        public event EventHandler DisplayedObjectChanged;

        /// <summary>
        /// Name of the menu category the view's bar belongs to; null when it has none.
        /// </summary>
        public virtual string MenuCategoryName
        {
            get { return null; }
        }

        /// <summary>
        /// Asks for the given bar of the view to be shown.
        /// </summary>
        public void FireBarNeeded(IBar bar)
        {
            if (BarNeeded != null)
                BarNeeded(this, new BarEventArgs(bar));
        }

        /// <summary>
        /// Tells that the given bar of the view is no longer needed.
        /// </summary>
        public void FireBarNotNeeded(IBar bar)
        {
            if (BarNotNeeded != null)
                BarNotNeeded(this, new BarEventArgs(bar));
        }

        /// <summary>
        /// Makes the view's fields editable. A view without editable fields does nothing.
        /// </summary>
        public virtual void BeginEdit()
        {
        }

        /// <summary>
        /// Makes the view's fields read-only again.
        /// </summary>
        public virtual void EndEdit()
        {
        }

        /// <summary>
        /// Checks the entered values before they are applied; a view without fields is valid.
        /// </summary>
        public virtual bool ValidateControl()
        {
            return true;
        }

        /// <summary>
        /// Whether the user changed anything in the view; a view without fields has no changes.
        /// </summary>
        public virtual bool HasChanges()
        {
            return false;
        }

        /// <summary>
        /// Writes the entered values into the displayed object.
        /// </summary>
        public virtual void ApplyChanges()
        {
        }
    }
}
