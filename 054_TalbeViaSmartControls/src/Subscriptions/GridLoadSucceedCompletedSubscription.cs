/*
 * Same pattern as the DataSourceReady subscription but bound to LoadSucceedCompleted: the grid and
 * handler go to the DisposableSubscription base.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System;

namespace TalbeVia.SmartControls.Subscriptions
{
    public sealed class GridLoadSucceedCompletedSubscription : DisposableSubscription<ObjectListGridView, EventHandler>
    {
        public GridLoadSucceedCompletedSubscription(ObjectListGridView source, EventHandler handler) : base(source, handler)
        {
        }

        protected override void Subscribe(ObjectListGridView source, EventHandler handler)
        {
            // Each call adds another copy of the handler, so repeated subscribing makes it run
            // that many times per event.
            source.LoadSucceedCompleted += handler;
        }

        protected override void Unsubscribe(ObjectListGridView source, EventHandler handler)
        {
            source.LoadSucceedCompleted -= handler;
        }
    }
}
