/*
 * A base view that turns mouse and drag events from its nested child controls into one
 * drag-and-drop pipeline for derived views. When a child is added, it subscribes to the child's
 * mouse-enter, mouse-down, mouse-move, drag-over, drag-drop and give-feedback events, and does the
 * same for that child's descendants, but it stops at nested DragDropView instances. Mouse
 * positions from children are translated into this view's client coordinates. The overridden mouse
 * methods then call DoDataDragDrop once the pointer leaves the system drag rectangle. A drop goes
 * to OnDataDragDrop, or, if the right button was held during drag-over, to a popup menu built by
 * FillDropContextMenu. Subscriptions are kept per control and disposed when the control is removed
 * or the view is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.SmartControls.Interfaces;
using log4net;

namespace TalbeVia.SmartControls
{
    public partial class DragDropView : BaseView
    {
        
        #region Fields

        /// <summary>
        /// Each subscribed control is mapped to its bundle of handlers. The control is the key, so
        /// re-subscribing replaces the entry instead of adding a second one.
        /// </summary>
        private readonly Dictionary<Control, IDisposable> _subscriptions = new Dictionary<Control, IDisposable>();

        /// <summary>
        /// The press point in this view's client coordinates. Null means no drag is armed.
        /// </summary>
        private Point? _startDragPoint;

        /// <summary>
        /// Set on each drag-over and read on the following drop, so the drop acts on the key state
        /// from the last drag-over event.
        /// </summary>
        private bool _showDropMenu;

        #endregion

        #region Protected

        protected DragDropView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// When false, the mouse overrides only pass events to the base class and no drag ever
        /// starts.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AllowDrag { get; set; }

        #endregion

        #region Methods

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // This event reports direct children only; their descendants are reached through the
            // recursion in AddEventHandlers.
            AddEventHandlers(e.Control);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            RemoveEventHandlers(e.Control);
        }

        private void AddEventHandlers(Control control)
        {
            // Removing first means a control added twice keeps a single subscription, and
            // Dictionary.Add cannot throw on a duplicate key.
            Remove(control);
            IDisposable subscription = new ControlSubscription(
                control,
                OnMouseEnter,
                OnMouseDown,
                OnMouseMove,
                OnDragOver,
                OnDragDrop,
                OnGiveFeedback);
            _subscriptions.Add(control, subscription);
            // A nested DragDropView is subscribed itself, but its children are left to that view's
            // own OnControlAdded.
            if (control is DragDropView)
                return;
            foreach (Control child in control.Controls)
            {
                AddEventHandlers(child);
            }
        }

        /// <summary>
        /// Disposes and forgets the control's subscription; does nothing for a control that has
        /// none.
        /// </summary>
        private void Remove(Control control)
        {
            IDisposable subscription;
            if (_subscriptions.TryGetValue(control, out subscription))
            {
                subscription.Dispose();
                _subscriptions.Remove(control);
            }
        }

        /// <summary>
        /// Mirrors AddEventHandlers, with the same stop at nested DragDropView instances.
        /// </summary>
        private void RemoveEventHandlers(Control control)
        {
            Remove(control);
            if (control is DragDropView)
                return;
            foreach (Control child in control.Controls)
            {
                RemoveEventHandlers(child);
            }
        }

        #endregion

        #region Overrides of BaseView

        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            // The popup menu needs a bar manager before the drop menu in OnDragDrop can be shown.
            popupMenu.Manager = Manager.Manager;
        }

        public override void LoadResources()
        {
            base.LoadResources();
            // The caption is looked up in the "ToolbarGroup" resources, keyed by the button's
            // name.
            barButtonCancel.Caption =
                TalbeViaResourceManager.Instance.GetString("ToolbarGroup", barButtonCancel.Name);
        }

        #endregion

        #region Private

        private void OnMouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(new EventArgs());
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            Point point;
            var control = sender as Control;
            // Converts from the child's coordinates to screen coordinates and then to this view's.
            // For a child whose client area starts at (10, 20) inside the view, a press at (5, 5)
            // becomes (15, 25).
            point = PointToClient(control.PointToScreen(e.Location));
            OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta));
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point point;
            var control = sender as Control;
            point = PointToClient(control.PointToScreen(e.Location));
            OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            if (AllowDrag)
            {
                // Entering clears any armed drag, so a press made elsewhere cannot start a drag
                // here.
                _startDragPoint = null;
            }
            base.OnMouseEnter(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (AllowDrag)
            {
                _startDragPoint = null;
                // Only a single left click arms a drag; a double click leaves it cleared.
                if (e.Button == MouseButtons.Left && e.Clicks == 1)
                {
                    _startDragPoint = e.Location;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (AllowDrag)
            {
                if (e.Button == MouseButtons.Left && _startDragPoint != null)
                {
                    // The rectangle is centred on the press point. With a 4 by 4 drag size and a
                    // press at (100, 50), it covers x 98 to 101 and y 48 to 51, so a move to (102,
                    // 50) starts the drag.
                    Size dragSize = SystemInformation.DragSize;
                    var dragRect = new Rectangle(_startDragPoint.Value, dragSize);
                    dragRect.X -= dragSize.Width / 2;
                    dragRect.Y -= dragSize.Height / 2;

                    if (!dragRect.Contains(e.Location))
                        try
                        {
                            // The start point is passed in screen coordinates. On success,
                            // base.OnMouseMove is skipped. A NotImplementedException falls through
                            // to it. In both cases, finally disarms the drag, so one press gives
                            // at most one attempt.
                            DoDataDragDrop(PointToScreen(_startDragPoint.Value));
                            return;
                        }
                        catch (NotImplementedException)
                        {
                            // не делать ничего
                        }
                        finally
                        {
                            _startDragPoint = null;
                        }
                }
                else
                {
                    // Moving without the left button held disarms the drag.
                    _startDragPoint = null;
                }
            }
            base.OnMouseMove(e);
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (!AllowDrop)
                    return;
                if (e.Data == null) 
                    return;
                _showDropMenu = false;
                // Bit 2 of KeyState is the right mouse button.
                if ((e.KeyState & 2) == 2)
                {
                    _showDropMenu = true;
                }
                // Reset before OnDataDragOver, so a derived view must set an effect explicitly to
                // accept the data.
                e.Effect = DragDropEffects.None;

                OnDataDragOver(e);
                // base calls the base class's handler directly, skipping this class's empty
                // override below.
                base.OnDragOver(e);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown unchanged.
                log.Error("OnDragOver: исключение при перетаскивании объекта ",ex);
                throw;
            }
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            if (!AllowDrop)
                return;
            if (_showDropMenu)
            {
                // The drag cursor may still be showing, so it is replaced before the menu opens.
                Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                // The menu is rebuilt on every drop: derived items first, then Cancel in its own
                // group.
                popupMenu.ItemLinks.Clear();
                var menuBuilder = new MenuBuilder(popupMenu);
                FillDropContextMenu(menuBuilder, e);
                popupMenu.ItemLinks.Add(barButtonCancel, true);
                popupMenu.ShowPopup(MousePosition);
            }
            else
            {
                OnDataDragDrop(e);
            }
            base.OnDragDrop(e);
        }

        /// <summary>
        /// Left empty so a DragOver reaching the view through the normal virtual path does nothing;
        /// the private handler calls the base class itself after its checks.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            // намеренно не сразу в основной класс
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            // намеренно не сразу в основной класс
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            OnGiveFeedback(e);
        }

        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // While a drop is possible, the system cursors are switched off.
            if (e.Effect != DragDropEffects.None)
            {
                e.UseDefaultCursors = false;
            }
            base.OnGiveFeedback(e);
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
        }

        /// <summary>
        /// The logger is named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType); 

        /// <summary>
        /// Does nothing by default; derived views start their drag here, given the press point in
        /// screen coordinates.
        /// </summary>
        protected virtual void DoDataDragDrop(Point point)
        {
        }

        protected virtual void OnDataDragOver(DragEventArgs e)
        {
        }

        protected virtual void OnDataDragDrop(DragEventArgs e)
        {
            // By default every drop is refused.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Adds nothing by default, so the drop menu holds only Cancel.
        /// </summary>
        protected virtual void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e)
        {
        }

        #endregion

        #region Overrides of Control

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing each bundle detaches this view's handlers from the child controls.
                foreach (IDisposable subscription in _subscriptions.Values)
                {
                    subscription.Dispose();
                }
                _subscriptions.Clear();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Nested type: ControlSubscription

        /// <summary>
        /// Groups one control's six event subscriptions so they are created together and disposed
        /// by a single Dispose call.
        /// </summary>
        private class ControlSubscription : IDisposable
        {
            private readonly DisposableList _list = new DisposableList();

            public ControlSubscription(
                Control control,
                EventHandler OnMouseEnter,
                MouseEventHandler OnMouseDown,
                MouseEventHandler OnMouseMove,
                DragEventHandler OnDragOver,
                DragEventHandler OnDragDrop,
                GiveFeedbackEventHandler OnGiveFeedback)
            {
                _list.Add(new ControlEnterSubscription(control, OnMouseEnter));
                _list.Add(new ControlMouseDownSubscription(control, OnMouseDown));
                _list.Add(new ControlMouseMoveSubscription(control, OnMouseMove));
                _list.Add(new ControlDragOverSubscription(control, OnDragOver));
                _list.Add(new ControlDragDropSubscription(control, OnDragDrop));
                _list.Add(new ControlGiveFeedbackSubscription(control, OnGiveFeedback));
            }

            #region Implementation of IDisposable

            public void Dispose()
            {
                _list.Dispose();
            }

            #endregion
        }
        #endregion
    }
}
