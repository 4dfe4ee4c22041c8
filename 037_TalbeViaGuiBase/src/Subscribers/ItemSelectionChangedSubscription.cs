/*
 * Disposable subscriptions for the two ListView selection events. Each one adds its handler in
 * Subscribe and removes it in Unsubscribe.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// ItemSelectionChanged fires once for each item whose state changes, passing the item, its
    /// index and whether it is now selected.
    /// </summary>
    public sealed class ItemSelectionChangedSubscription :
                                    DisposableSubscription<ListView, ListViewItemSelectionChangedEventHandler>
    {
        #region Constructors

        public ItemSelectionChangedSubscription(
            ListView source, ListViewItemSelectionChangedEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(ListView source, ListViewItemSelectionChangedEventHandler handler)
        {
            source.ItemSelectionChanged += handler;
        }

        protected override void Unsubscribe(ListView source, ListViewItemSelectionChangedEventHandler handler)
        {
            source.ItemSelectionChanged -= handler;
        }

        #endregion
    }

    /// <summary>
    /// SelectedIndexChanged passes plain EventArgs, so the handler must read SelectedIndices
    /// itself. Moving the selection from one item to another can raise it more than once.
    /// </summary>
    public sealed class SelectedIndexChangedSubscription : DisposableSubscription<ListView, EventHandler>
    {
        #region Constructors

        public SelectedIndexChangedSubscription(ListView source, EventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(ListView source, EventHandler handler)
        {
            source.SelectedIndexChanged += handler;
        }

        protected override void Unsubscribe(ListView source, EventHandler handler)
        {
            source.SelectedIndexChanged -= handler;
        }

        #endregion
    }
}
