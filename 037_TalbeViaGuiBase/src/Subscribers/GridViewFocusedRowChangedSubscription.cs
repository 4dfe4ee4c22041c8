/*
 * Binds a FocusedRowChangedEventHandler to a GridView's FocusedRowChanged event for the
 * DisposableSubscription base, adding it in Subscribe and removing it in Unsubscribe.
 */
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;


using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="ColumnView.FocusedRowChanged"/>
    /// </summary>
    public sealed class GridViewFocusedRowChangedSubscription : DisposableSubscription<GridView, FocusedRowChangedEventHandler>
    {
        public GridViewFocusedRowChangedSubscription(GridView source, FocusedRowChangedEventHandler handler) 
            : base(source, handler)
        {
        }

        protected override void Subscribe(GridView source, FocusedRowChangedEventHandler handler)
        {
            source.FocusedRowChanged += handler;
        }

        protected override void Unsubscribe(GridView source, FocusedRowChangedEventHandler handler)
        {
            // Removing with -= detaches only a delegate equal to the added one, meaning the same
            // target and method.
            source.FocusedRowChanged -= handler;
        }
    }
}
