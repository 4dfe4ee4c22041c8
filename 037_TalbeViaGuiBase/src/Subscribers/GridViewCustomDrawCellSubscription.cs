using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="GridView.CustomDrawCell"/>
    /// </summary>
    public sealed class GridViewCustomDrawCellSubscription : DisposableSubscription<GridView, RowCellCustomDrawEventHandler>
    {
        /// <summary>
        /// The handler runs on every cell draw, so it must stay cheap. It is detached on dispose.
        /// </summary>
        public GridViewCustomDrawCellSubscription(GridView source, RowCellCustomDrawEventHandler handler) 
            : base(source, handler)
        {
        }

        /// <summary>
        /// Подписаться на событие <see cref="GridView.CustomDrawCell"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected override void Subscribe(GridView source, RowCellCustomDrawEventHandler handler)
        {
            source.CustomDrawCell += handler;
        }

        /// <summary>
        /// Отписаться от <see cref="GridView.CustomDrawCell"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected override void Unsubscribe(GridView source, RowCellCustomDrawEventHandler handler)
        {
            // Removes the same handler instance so drawing stops calling it.
            source.CustomDrawCell -= handler;
        }
    }
}
