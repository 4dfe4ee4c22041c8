/*
 * Runs a held method either directly or on a given synchronization context while the caller waits.
 * It also raises ObjectReady whenever the displayed object changes. SetMethodForWaiting must run
 * before CallMethod.
 */
using System;
using System.Threading;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonAbstractClient.Plugin;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Utils;

namespace TalbeVia.SmartControls
{
	public partial class WaitingControl : ProcessorView, INewArchitecture
	{
		public event EventHandler ObjectReady;

		private FuncHolder _method;
		private SynchronizationContext _execContext;

		public WaitingControl()
		{
			InitializeComponent();
		}

		public void SetMethodForWaiting(FuncHolder method, SynchronizationContext execContext)
		{
			_method = method;
			_execContext = execContext;
		}

		public void CallMethod()
		{
			// With no context, the method runs synchronously on the calling thread.
			if (_execContext == null)
			{
				_method.Invoke();
			}
			else
			{
				// Post returns at once, so a shared flag marks completion and
				// WinFormsUtils.WaitFor is given a check on it.
				var complete=new CompleteHolder();
				_execContext.Post(CallAsync, complete);
				WinFormsUtils.WaitFor(()=>complete.IsComplete);
			}
		}

		private class CompleteHolder
		{
			/// <summary>
			/// Volatile, so a write made on the context's thread is seen by the waiting thread.
			/// </summary>
			public volatile bool IsComplete;
		}

		private void CallAsync(object state)
		{
			var complete=state.Cast<CompleteHolder>();
			try
			{
				_method.Invoke();
			}
			finally
			{
				// Set in finally, so an exception from the method still ends the wait.
				complete.IsComplete = true;
			}

		}

		public void SetDisplayedObject(IDocumentViewDocument waitingObject)
		{
			DisplayedObject = waitingObject;
		}

		protected override void ObjectChanged(System.Collections.Generic.IList<IDataMember> members)
		{
			base.ObjectChanged(members);
			// Raised after the base handling, with the displayed object as sender.
			if (ObjectReady != null)
			{
				ObjectReady(DisplayedObject, new EventArgs());
			}

		}
		protected override string LoadMode
		{
			get { return "AllAttributes"; }
		}

		public bool IsMethodMode
		{
			// True once a method has been set.
			get { return _method != null; }
		}
	}
}
