/*
 * Packages a handler's attachment to a grid's DataSourceReady event as a DisposableSubscription;
 * the constructor hands grid and handler to the base class.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System;

namespace TalbeVia.SmartControls.Subscriptions
{
    public sealed class GridDataSourceReadySubscription : DisposableSubscription<ObjectListGridView, EventHandler>
    {
        public GridDataSourceReadySubscription(ObjectListGridView source, EventHandler handler) : base(source, handler)
        {
        }

        protected override void Subscribe(ObjectListGridView source, EventHandler handler)
        {
            source.DataSourceReady += handler;
        }

        protected override void Unsubscribe(ObjectListGridView source, EventHandler handler)
        {
            // Removal only detaches a delegate equal to the one added, so both overrides must use
            // the same handler instance.
            source.DataSourceReady -= handler;
        }
    }
}
