/*
 * Links a DevExpress SelectionChangedEventHandler to a GridView's SelectionChanged event for the
 * DisposableSubscription base: Subscribe adds it with += and Unsubscribe takes it off with -=.
 */
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;


namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="ColumnView.SelectionChanged"/>
    /// </summary>
    public sealed class GridViewSelectionChangedSubscription : DisposableSubscription<GridView, SelectionChangedEventHandler>
    {
        public GridViewSelectionChangedSubscription(GridView source, SelectionChangedEventHandler handler) 
            : base(source, handler)
        {
        }

        protected override void Subscribe(GridView source, SelectionChangedEventHandler handler)
        {
            source.SelectionChanged += handler;
        }

        protected override void Unsubscribe(GridView source, SelectionChangedEventHandler handler)
        {
            // -= detaches a delegate equal to the added one, meaning the same target object and
            // method.
            source.SelectionChanged -= handler;
        }
    }
}
