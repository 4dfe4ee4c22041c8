using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Root of the views: holds the displayed object, follows its events and takes part in the
    /// shared toolbar.
    /// </summary>
    public partial class BaseView : UserControl, ISmartFormElement
    {
        private IDocumentViewDocument _displayedObject;

        /// <summary>
        /// Window manager used by all views to open cards and dialogs.
        /// </summary>
        public static IActualWindowManager WindowManager { get; set; }

        /// <summary>
        /// Sets the window manager once at program start.
        /// </summary>
        public static void Initialize(IActualWindowManager windowManager)
        {
            WindowManager = windowManager;
        }

        public Guid PetitionerID { get; private set; }

        public IBarManagerSafe Manager { get; private set; }

        public event BarEventHandler BarNeeded;

        public event BarEventHandler BarNotNeeded;

        public virtual IDocumentViewDocument DisplayedObject
        {
            get { return _displayedObject; }
            set
            {
                if (_displayedObject == value)
                    return;
                if (_displayedObject != null)
                    Disconnect(_displayedObject);
                _displayedObject = value;
                if (value != null)
                    Connect(value);
                if (DisplayedObjectChanged != null)
                    DisplayedObjectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Session context the view works in: the current context of the program.
        /// </summary>
        protected ISessionContext Context
        {
            get { return SessionContext.CurrentContext; }
        }

        /// <summary>
        /// The object is of the new architecture (loaded through its load schema, not by load mode).
        /// </summary>
        protected static bool IsNewArchitecture(object businessObject)
        {
            return businessObject is INewArchitecture;
        }

        /// <summary>
        /// The object is loaded asynchronously (in background threads).
        /// </summary>
        protected static bool IsAsyncLoadEnabled(object businessObject)
        {
            return businessObject is IAsyncLoadable;
        }

        public virtual bool CanDisplayObject(IDocumentViewDocument objectToDisplay)
        {
            return objectToDisplay != null;
        }

        /// <summary>
        /// A view without data of its own has nothing to load.
        /// </summary>
        public virtual void LoadObjectDataSync(IConstraint constraint)
        {
        }

        public virtual void LoadObjectDataAsync(IConstraint constraint)
        {
        }

        public virtual void InitializeBars(IBarManagerSafe manager)
        {
            Manager = manager;
            PetitionerID = manager.RegisterControl(this);
        }

        public virtual void LoadResources()
        {
        }

        public void UpdateBarItemsStatus()
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(UpdateBarItemsStatusUnsafe));
            else
                UpdateBarItemsStatusUnsafe();
        }

        /// <summary>
        /// Updates the bar items; runs on the control's thread only.
        /// </summary>
        protected virtual void UpdateBarItemsStatusUnsafe()
        {
        }

        public virtual void FireBarNeeded()
        {
            if (BarNeeded != null)
                BarNeeded(this, new BarEventArgs((IBar)null));
        }

        public virtual void FireBarNotNeeded()
        {
            if (BarNotNeeded != null)
                BarNotNeeded(this, new BarEventArgs((IBar)null));
        }

        /// <summary>
        /// Attaches the view to the displayed object's events.
        /// </summary>
        protected virtual void Connect(IDocumentViewDocument displayedObject)
        {
            displayedObject.StateChanged += OnDisplayedObjectStateChanged;
            displayedObject.ObjectChanged += OnDisplayedObjectChanged;
            displayedObject.Changing += OnDisplayedObjectChanging;
            displayedObject.Changed += OnDisplayedObjectChangeEnded;
            displayedObject.Deleted += OnDisplayedObjectDeleted;
            displayedObject.GuidChanged += OnDisplayedObjectGuidChanged;
        }

        protected virtual void Disconnect(IDocumentViewDocument displayedObject)
        {
            displayedObject.StateChanged -= OnDisplayedObjectStateChanged;
            displayedObject.ObjectChanged -= OnDisplayedObjectChanged;
            displayedObject.Changing -= OnDisplayedObjectChanging;
            displayedObject.Changed -= OnDisplayedObjectChangeEnded;
            displayedObject.Deleted -= OnDisplayedObjectDeleted;
            displayedObject.GuidChanged -= OnDisplayedObjectGuidChanged;
        }

        /// <summary>
        /// Called after the displayed object has been given another identity.
        /// </summary>
        protected virtual void ConnectObject(IDocumentViewDocument displayedObject)
        {
        }

        /// <summary>
        /// Called before the displayed object takes another identity.
        /// </summary>
        protected virtual void DisconnectObject(IDocumentViewDocument displayedObject)
        {
        }

        protected virtual void StateChanged(StateChangedEventArgs e)
        {
            UpdateBarItemsStatus();
        }

        /// <summary>
        /// The displayed object starts a change; EndChanging or TerminateChanging follows.
        /// </summary>
        protected virtual void BeginChanging()
        {
        }

        protected virtual void EndChanging()
        {
            UpdateBarItemsStatus();
        }

        /// <summary>
        /// The displayed object was deleted, so a started change does not end.
        /// </summary>
        protected virtual void TerminateChanging()
        {
        }

        protected virtual void ObjectChanged(IList<IDataMember> members)
        {
            UpdateBarItemsStatus();
        }

        private void OnDisplayedObjectChanging(object sender, ViewableEventArgs e)
        {
            BeginChanging();
        }

        private void OnDisplayedObjectChangeEnded(object sender, ViewableEventArgs e)
        {
            EndChanging();
        }

        private void OnDisplayedObjectDeleted(object sender, ViewableEventArgs e)
        {
            TerminateChanging();
        }

        private void OnDisplayedObjectStateChanged(object sender, StateChangedEventArgs e)
        {
            StateChanged(e);
        }

        private void OnDisplayedObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            ObjectChanged(e.Members);
        }

        private void OnDisplayedObjectGuidChanged(object sender, GuidChangedEventArgs e)
        {
            var displayedObject = _displayedObject;
            if (displayedObject == null)
                return;
            DisconnectObject(displayedObject);
            ConnectObject(displayedObject);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _displayedObject != null)
                Disconnect(_displayedObject);
            base.Dispose(disposing);
        }
    }
}
