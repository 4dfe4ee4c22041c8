/*
 * Binds a handler to the DoubleClick event of a GridView through the two DisposableSubscription
 * overrides, adding it in Subscribe and removing it in Unsubscribe.
 */
using System;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="BaseView.DoubleClick"/>
    /// </summary>
    public sealed class GridViewDoubleClickSubscription : DisposableSubscription<GridView, EventHandler>
    {
        /// <summary>
        /// Only the two-argument base constructor is used; there is no weakRef overload here.
        /// </summary>
        public GridViewDoubleClickSubscription(GridView source, EventHandler handler)
            : base(source, handler)
        {
        }

        protected override void Subscribe(GridView source, EventHandler handler)
        {
            source.DoubleClick += handler;
        }

        protected override void Unsubscribe(GridView source, EventHandler handler)
        {
            source.DoubleClick -= handler;
        }
    }
}
