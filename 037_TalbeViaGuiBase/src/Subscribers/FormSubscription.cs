/*
 * Subscription wrappers for three Form events: Shown, FormClosed and Closed. Each overrides the
 * base's attach and detach hooks with a += or -= on that single event. The abstract
 * FormSubscription fixes the handler type to EventHandler, so only FormShownSubscription derives
 * from it. FormClosedSubscription needs FormClosedEventHandler, and ClosedSubscription takes the
 * generic base directly.
 */
using System;
using System.Windows.Forms;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    public abstract class FormSubscription : DisposableSubscription<Form, EventHandler>
    {
        public FormSubscription(Form form, EventHandler handler) 
            : base(form, handler)
        {
        }
    }

    public sealed class FormShownSubscription : FormSubscription
    {
        public FormShownSubscription(Form form, EventHandler handler)
            : base(form, handler)
        {
        }

        protected override void Subscribe(Form source, EventHandler handler)
        {
            source.Shown += handler;
        }

        protected override void Unsubscribe(Form source, EventHandler handler)
        {
            source.Shown -= handler;
        }
    }

    /// <summary>
    /// FormHelpers uses this to run disposal or an action when the form closes; its handler
    /// receives FormClosedEventArgs rather than plain EventArgs.
    /// </summary>
    public sealed class FormClosedSubscription : DisposableSubscription<Form, FormClosedEventHandler>
    {
        public FormClosedSubscription(Form source, FormClosedEventHandler handler) 
            : base(source, handler)
        {
        }

        protected override void Subscribe(Form source, FormClosedEventHandler handler)
        {
            source.FormClosed += handler;
        }

        protected override void Unsubscribe(Form source, FormClosedEventHandler handler)
        {
            source.FormClosed -= handler;
        }
    }

    /// <summary>
    /// Hooks the Closed event, which carries plain EventArgs, unlike FormClosed above.
    /// </summary>
    public sealed class ClosedSubscription : DisposableSubscription<Form, EventHandler>
    {
        public ClosedSubscription(Form source, EventHandler handler)
            : base(source, handler)
        {
        }

        protected override void Subscribe(Form source, EventHandler handler)
        {
            source.Closed += handler;
        }

        protected override void Unsubscribe(Form source, EventHandler handler)
        {
            source.Closed -= handler;
        }
    }
}
