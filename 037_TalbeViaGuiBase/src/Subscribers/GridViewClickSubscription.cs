/*
 * Connects a handler to a DevExpress GridView's Click event for the DisposableSubscription base.
 * Subscribe adds it with +=, Unsubscribe removes an equal delegate with -=, and only a constructor
 * without a weakRef flag is offered.
 */
using System;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="BaseView.Click"/>
    /// </summary>
    public sealed class GridViewClickSubscription : DisposableSubscription<GridView, EventHandler>
    {
        public GridViewClickSubscription(GridView source, EventHandler handler) 
            : base(source, handler)
        {
        }

        protected override void Subscribe(GridView source, EventHandler handler)
        {
            source.Click += handler;
        }

        protected override void Unsubscribe(GridView source, EventHandler handler)
        {
            source.Click -= handler;
        }
    }
}
