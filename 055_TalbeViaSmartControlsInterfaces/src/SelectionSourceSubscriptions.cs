/*
 * Two sealed subscription types, one for ItemActivate and one for SelectedObjectChanged on a
 * selection source. Each one passes the control and the handler to the generic
 * DisposableSubscription base and supplies the attach (+=) and detach (-=) steps as Subscribe and
 * Unsubscribe overrides.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System;

namespace TalbeVia.SmartControls.Interfaces
{
    public sealed class SelectionSourceItemActivateSubscription : DisposableSubscription<ISelectionSource, EventHandler>
    {
        public SelectionSourceItemActivateSubscription(ISelectionSource control, EventHandler handler) : base(control, handler) { }

        protected override void Subscribe(ISelectionSource control, EventHandler handler)
        {
            control.ItemActivate += handler;
        }

        /// <summary>
        /// The handler has to be the same delegate that was added, because removing one that is not
        /// attached leaves the event unchanged.
        /// </summary>
        protected override void Unsubscribe(ISelectionSource control, EventHandler handler)
        {
            control.ItemActivate -= handler;
        }
    }

    public sealed class SelectionSourceSelectedObjectChangedSubscription : DisposableSubscription<ISelectionSource, EventHandler>
    {
        public SelectionSourceSelectedObjectChangedSubscription(ISelectionSource control, EventHandler handler) : base(control, handler) { }

        protected override void Subscribe(ISelectionSource control, EventHandler handler)
        {
            control.SelectedObjectChanged += handler;
        }

        protected override void Unsubscribe(ISelectionSource control, EventHandler handler)
        {
            control.SelectedObjectChanged -= handler;
        }
    }
}
