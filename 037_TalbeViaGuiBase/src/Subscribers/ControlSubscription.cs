/*
 * Gives WinForms control events a uniform disposable-subscription form. Each sealed class is built
 * from a source control and a handler, and overrides Subscribe and Unsubscribe to add and remove
 * that handler on one event. Enter, HandleCreated, GotFocus, LostFocus, Leave and DoubleClick
 * share the abstract ControlSubscription base. The other classes, TextChanged included, derive
 * straight from DisposableSubscription with the delegate type their event requires. Each
 * Unsubscribe removes with -= from the same event its Subscribe adds to, which is what makes the
 * pair reversible.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Fixes the delegate type to EventHandler and adds no behaviour, so each subclass still
    /// supplies both overrides.
    /// </summary>
    public abstract class ControlSubscription : DisposableSubscription<Control, EventHandler>
    {
        #region Constructors

        public ControlSubscription(Control control, EventHandler handler)
            : base(control, handler)
        {
        }

        #endregion
    }

    /// <summary>
    /// Enter fires when focus moves into this control or, for a container, into any of its
    /// children.
    /// </summary>
    public sealed class ControlEnterSubscription : ControlSubscription
    {
        #region Constructors

        public ControlEnterSubscription(Control control, EventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, EventHandler handler)
        {
            // Each += adds another invocation, so calling Subscribe twice would make the handler
            // run twice per event.
            control.Enter += handler;
        }

        protected override void Unsubscribe(Control control, EventHandler handler)
        {
            // -= removes one matching invocation and does nothing when the handler is not
            // attached.
            control.Enter -= handler;
        }

        #endregion
    }

    /// <summary>
    /// HandleCreated fires each time the native window is created, which can be more than once if
    /// the handle is recreated.
    /// </summary>
    public sealed class ControlHandleCreatedSubscription : ControlSubscription
    {
        #region Constructors

        public ControlHandleCreatedSubscription(Control control, EventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, EventHandler handler)
        {
            // A handler added after the handle already exists does not fire for that existing
            // handle.
            control.HandleCreated += handler;
        }

        protected override void Unsubscribe(Control control, EventHandler handler)
        {
            control.HandleCreated -= handler;
        }

        #endregion
    }

    /// <summary>
    /// GotFocus is raised for the control that itself receives focus, not for a container whose
    /// child gets it.
    /// </summary>
    public sealed class ControlGotFocusSubscription : ControlSubscription
    {
        #region Constructors

        public ControlGotFocusSubscription(Control control, EventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, EventHandler handler)
        {
            control.GotFocus += handler;
        }

        protected override void Unsubscribe(Control control, EventHandler handler)
        {
            control.GotFocus -= handler;
        }

        #endregion
    }

    /// <summary>
    /// Mirrors the GotFocus subscription, for focus leaving the control itself.
    /// </summary>
    public sealed class ControlLostFocusSubscription : ControlSubscription
    {
        #region Constructors

        public ControlLostFocusSubscription(Control control, EventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, EventHandler handler)
        {
            control.LostFocus += handler;
        }

        protected override void Unsubscribe(Control control, EventHandler handler)
        {
            control.LostFocus -= handler;
        }

        #endregion
    }

    /// <summary>
    /// Counterpart of Enter, raised when focus moves out of the control or out of its children.
    /// </summary>
    public sealed class ControlLeaveSubscription : ControlSubscription
    {
        #region Constructors

        public ControlLeaveSubscription(Control control, EventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, EventHandler handler)
        {
            control.Leave += handler;
        }

        protected override void Unsubscribe(Control control, EventHandler handler)
        {
            control.Leave -= handler;
        }

        #endregion
    }

    /// <summary>
    /// DoubleClick passes plain EventArgs. Use the MouseDoubleClick subscription when the button or
    /// position is needed.
    /// </summary>
    public sealed class ControlDoubleClickSubscription : ControlSubscription
    {
        #region Constructors

        public ControlDoubleClickSubscription(Control control, EventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, EventHandler handler)
        {
            control.DoubleClick += handler;
        }

        protected override void Unsubscribe(Control control, EventHandler handler)
        {
            control.DoubleClick -= handler;
        }

        #endregion
    }

    /// <summary>
    /// Mouse events carry MouseEventArgs, so these classes fix MouseEventHandler instead of
    /// EventHandler and bypass ControlSubscription.
    /// </summary>
    public sealed class ControlMouseDownSubscription :
                                    DisposableSubscription<Control, MouseEventHandler>
    {
        #region Constructors

        public ControlMouseDownSubscription(Control control, MouseEventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, MouseEventHandler handler)
        {
            control.MouseDown += handler;
        }

        protected override void Unsubscribe(Control control, MouseEventHandler handler)
        {
            control.MouseDown -= handler;
        }

        #endregion
    }

    /// <summary>
    /// Pairs with the MouseDown subscription and fires when a pressed button is released.
    /// </summary>
    public sealed class ControlMouseUpSubscription :
                                    DisposableSubscription<Control, MouseEventHandler>
    {
        #region Constructors

        public ControlMouseUpSubscription(Control control, MouseEventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, MouseEventHandler handler)
        {
            control.MouseUp += handler;
        }

        protected override void Unsubscribe(Control control, MouseEventHandler handler)
        {
            control.MouseUp -= handler;
        }

        #endregion
    }

    /// <summary>
    /// MouseClick, unlike Click, reports which button was used and where.
    /// </summary>
    public sealed class ControlMouseClickSubscription :
                                    DisposableSubscription<Control, MouseEventHandler>
    {
        #region Constructors

        public ControlMouseClickSubscription(Control control, MouseEventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, MouseEventHandler handler)
        {
            control.MouseClick += handler;
        }

        protected override void Unsubscribe(Control control, MouseEventHandler handler)
        {
            control.MouseClick -= handler;
        }

        #endregion
    }

    /// <summary>
    /// The typed counterpart of the DoubleClick subscription.
    /// </summary>
    public sealed class ControlMouseDoubleClickSubscription :
                                    DisposableSubscription<Control, MouseEventHandler>
    {
        #region Constructors

        public ControlMouseDoubleClickSubscription(Control control, MouseEventHandler handler)
            : base(control, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control control, MouseEventHandler handler)
        {
            control.MouseDoubleClick += handler;
        }

        protected override void Unsubscribe(Control control, MouseEventHandler handler)
        {
            control.MouseDoubleClick -= handler;
        }

        #endregion
    }

    /// <summary>
    /// MouseMove fires for every pointer movement over the control, so its handler runs often.
    /// </summary>
    public sealed class ControlMouseMoveSubscription :
                            DisposableSubscription<Control, MouseEventHandler>
    {
        #region Constructors

        /// <summary>
        /// The constructor parameter here is named source, but it plays the same Control role as
        /// control in the classes above.
        /// </summary>
        public ControlMouseMoveSubscription(Control source, MouseEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, MouseEventHandler handler)
        {
            source.MouseMove += handler;
        }

        protected override void Unsubscribe(Control source, MouseEventHandler handler)
        {
            source.MouseMove -= handler;
        }

        #endregion
    }


    /// <summary>
    /// DragOver fires repeatedly while data is dragged over the control. It requires AllowDrop on
    /// the control, and its handler sets e.Effect to accept or refuse the drop.
    /// </summary>
    public sealed class ControlDragOverSubscription :
        DisposableSubscription<Control, DragEventHandler>
    {
        #region Constructors

        public ControlDragOverSubscription(Control source, DragEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, DragEventHandler handler)
        {
            source.DragOver += handler;
        }

        protected override void Unsubscribe(Control source, DragEventHandler handler)
        {
            source.DragOver -= handler;
        }

        #endregion
    }

    /// <summary>
    /// DragDrop fires when the data is released over the control, provided the last drag effect set
    /// for it was not None.
    /// </summary>
    public sealed class ControlDragDropSubscription :
        DisposableSubscription<Control, DragEventHandler>
    {
        #region Constructors

        public ControlDragDropSubscription(Control source, DragEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, DragEventHandler handler)
        {
            source.DragDrop += handler;
        }

        protected override void Unsubscribe(Control source, DragEventHandler handler)
        {
            source.DragDrop -= handler;
        }

        #endregion
    }


    /// <summary>
    /// GiveFeedback is raised on the control that started the drag, not on the drop target, which
    /// lets that control change the cursor.
    /// </summary>
    public sealed class ControlGiveFeedbackSubscription :
        DisposableSubscription<Control, GiveFeedbackEventHandler>
    {
        #region Constructors

        public ControlGiveFeedbackSubscription(Control source, GiveFeedbackEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, GiveFeedbackEventHandler handler)
        {
            source.GiveFeedback += handler;
        }

        protected override void Unsubscribe(Control source, GiveFeedbackEventHandler handler)
        {
            source.GiveFeedback -= handler;
        }

        #endregion
    }


    /// <summary>
    /// KeyDown reports the key code and modifiers; typed characters arrive through the KeyPress
    /// subscription.
    /// </summary>
    public sealed class ControlKeyDownSubscription :
                                DisposableSubscription<Control, KeyEventHandler>
    {
        #region Constructors

        public ControlKeyDownSubscription(Control source, KeyEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, KeyEventHandler handler)
        {
            source.KeyDown += handler;
        }

        protected override void Unsubscribe(Control source, KeyEventHandler handler)
        {
            source.KeyDown -= handler;
        }

        #endregion
    }

    /// <summary>
    /// Uses EventHandler but derives directly from DisposableSubscription rather than
    /// ControlSubscription, with the same add and remove behaviour.
    /// </summary>
    public sealed class ControlTextChangedSubscription :
                            DisposableSubscription<Control, EventHandler>
    {
        #region Constructors

        public ControlTextChangedSubscription(Control source, EventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, EventHandler handler)
        {
            source.TextChanged += handler;
        }

        protected override void Unsubscribe(Control source, EventHandler handler)
        {
            source.TextChanged -= handler;
        }

        #endregion
    }

    /// <summary>
    /// The released-key counterpart of the KeyDown subscription.
    /// </summary>
    public sealed class ControlKeyUpSubscription :
                            DisposableSubscription<Control, KeyEventHandler>
    {
        #region Constructors

        public ControlKeyUpSubscription(Control source, KeyEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, KeyEventHandler handler)
        {
            source.KeyUp += handler;
        }

        protected override void Unsubscribe(Control source, KeyEventHandler handler)
        {
            source.KeyUp -= handler;
        }

        #endregion
    }

    /// <summary>
    /// KeyPress carries the typed character in KeyPressEventArgs.KeyChar and is not raised for keys
    /// that produce no character.
    /// </summary>
    public sealed class ControlKeyPressSubscription :
        DisposableSubscription<Control, KeyPressEventHandler>
    {
        #region Constructors

        public ControlKeyPressSubscription(Control source, KeyPressEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, KeyPressEventHandler handler)
        {
            source.KeyPress += handler;
        }

        protected override void Unsubscribe(Control source, KeyPressEventHandler handler)
        {
            source.KeyPress -= handler;
        }

        #endregion
    }


    /// <summary>
    /// ControlAdded is raised on the parent when a child is added to its Controls collection.
    /// </summary>
    public sealed class ControlControlAddedSubscription :
        DisposableSubscription<Control, ControlEventHandler>
    {
        #region Constructors

        public ControlControlAddedSubscription(Control source, ControlEventHandler handler)
            : base(source, handler)
        {
        }

        #endregion

        #region Specialized methods

        protected override void Subscribe(Control source, ControlEventHandler handler)
        {
            source.ControlAdded += handler;
        }

        protected override void Unsubscribe(Control source, ControlEventHandler handler)
        {
            source.ControlAdded -= handler;
        }

        #endregion
    }
}
