/*
 * Answers a card's requests to its host inside the designer, where only a few members give real
 * results. Synchronous invocation runs the delegate at once on the caller's thread. The repository
 * manager comes from the ObjectManager singleton, and load options come from ListLoadOptions.
 * Custom filter edit forms come from SmartForms. The Application property builds new objects on
 * every read. FormContainer returns this same object, so the card-container and form-container
 * roles share one instance.
 */
using System;
using System.Collections.Generic;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Designer.DataLayer;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.SmartForms;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.SmartControls;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;

namespace TalbeVia.Designer.Host
{
    class DesignerCardContainer : IFlexibleCardContainerInternal
    {
        #region IFlexibleCardContainer Members

        /// <summary>
        /// Runs the action synchronously on the calling thread and returns its value. The message
        /// argument is never read, so no progress text is shown.
        /// </summary>
        public T InvokeAndWait<T>(Func<T> action, string message)
        {
            return action();
        }

        public IRepositoryManager RepositoryManager
        {
            // Nothing is cached here: each read goes through ObjectManager.Instance, so the result
            // is whatever repository manager the singleton holds at that moment.
            get { return ObjectManager.Instance.RepositoryManager; }
        }

        public IApplication Application
        {
            get 
            {
                // Each get creates a new Form and a new ApplicationWrapper around a new
                // ActualApplication. That application is bound to the current SessionContext and
                // the WindowManager singleton. Two reads therefore return different objects, so a
                // caller that compares or keeps the reference should read it once.
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                return new ApplicationWrapper(form, new ActualApplication(
                     SessionContext.CurrentContext, WindowManager.Instance));
            }
        }

        public IAsyncOperationService Async
        {
            // Returns null, as CustomContext and Workflow also do, so callers must check for null
            // before using these services.
            get { return null; }
        }

        public ILoadOptions LoadAsync
        {
            // Hands out the shared static option objects from ListLoadOptions rather than new
            // instances. CreateLoadOptions is the way to get options with a constraint.
            get { return ListLoadOptions.Async; }
        }

        public ILoadOptions LoadSync
        {
            get { return ListLoadOptions.Sync; }
        }

        public bool ForceSaving { get; set; }

        public ICustomContext CustomContext
        {
            get { return null; }
        }

        public IWorkflowConnect Workflow
        {
            get { return null; }
        }

        #endregion

        #region ILoggerProvider Members

        public ILog Logger
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IMessageProvider Members

        public void ShowError(string message)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ITimerFactory Members

        public void Delayed(TimeSpan timeout, string key, Action action)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IControlProvider Members

        public ISelectObjectsForm GetSelectObjectsForm(string[] objectTypes,
            bool multiSelect)
        {
            throw new NotImplementedException();
        }

        public ISelectObjectsForm GetSelectObjectsForm(IDictionary<string, IConstraint> objectTypes,
            bool multiSelect)
        {
            throw new NotImplementedException();
        }

        public ICustomFilterEditForm GetCustomFilterEditForm(ICustomFilter customFilter, IEntity entity)
        {
            // Builds a new edit form on each call and passes the filter and the entity straight to
            // it.
            return new SmartForms.CustomFilter.CustomFilterEditForm(customFilter, entity);
        }

        [Obsolete("поддерживалось в 3.1.0")]
        public ICustomFilterEditForm GetCustomFilterEditForm(string customFilter, IEntity entity)
        {
            throw new NotSupportedException("поддерживалось в 3.1.0");
        }

        public ISelectionForm GetSelectionForm(string objectType)
        {
            throw new NotImplementedException();
        }

        public IAutoSearch CreateAutoSearch(System.Windows.Forms.Control control,
            IList<string> entityNames, int maxItemsCount)
        {
            throw new NotImplementedException();
        }

        public void AddCustomContext(object customContext, Form owner)
        {
            throw new NotImplementedException();
        }

        public void ReleaseCustomContexts(Form owner)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ILoadOptionsProvider Members

        public ILoadOptions CreateLoadOptions(bool isSync, 
            IConstraint constraint, 
            params string[] additionalMembers)
        {
            // Because additionalMembers is a params array, a call with no extra members passes an
            // empty array rather than null.
            return new ListLoadOptions(isSync, constraint, additionalMembers);
        }

        #endregion

        #region IRemoteTimerProvider Members

        public DateTime GetServerTime()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IViewContainer Members

        public void Save()
        {
            throw new NotImplementedException();
        }

        public void SaveAndClose()
        {
            throw new NotImplementedException();
        }

        public void Close()
        {
            throw new NotImplementedException();
        }

        public IDocumentViewDocument DisplayedObject
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IFormContainer Members

        event EventHandler<SavedEventArgs> IFormContainer.Saved
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public bool NeedStoring()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IFlexibleCardContainer Members

        public IFormContainer FormContainer
        {
            // Returns this object itself, so the IFormContainer members reached through this
            // property are the ones declared in this class.
            get { return this; }
        }

        public IDocumentViewDocument SubDisplayedObject
        {
            get { throw new NotImplementedException(); }
        }

        public event EventHandler SubDisplayedObjectChanged;

        #endregion
    }
}
