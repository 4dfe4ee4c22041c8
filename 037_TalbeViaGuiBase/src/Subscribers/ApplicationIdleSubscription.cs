/*
 * Wraps the static Application.Idle event in the DisposableSubscription form. Idle belongs to no
 * object, so a single static object is passed as the source, and both overrides ignore it.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Subscription of Application.Idle event.
    /// </summary>
    public class ApplicationIdleSubscription : DisposableSubscription<object, EventHandler>
    {
        public ApplicationIdleSubscription(EventHandler handler)
            : base(_fake, handler)
        {
        }

        protected override void Subscribe(object source, EventHandler handler)
        {
            Application.Idle += handler;
        }

        protected override void Unsubscribe(object source, EventHandler handler)
        {
            Application.Idle -= handler;
        }

        private static readonly object _fake = new object();
    }
}
