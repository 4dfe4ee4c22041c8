/*
 * Three DisposableSubscription subclasses each bind a handler to one ProcessorView event. Two of
 * them attach to the canceled and completed processing events, and one attaches to the
 * load-succeeded event. Each overrides Subscribe to add the handler and Unsubscribe to remove that
 * same handler from the same event. As a result, disposal through the base class detaches exactly
 * what was attached.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls.Interfaces;


// ReSharper disable once CheckNamespace
namespace TalbeVia.SmartControls.Subscriptions
{
	using Search;

	/// <summary>
	/// Only a two-argument constructor is exposed, so these subscriptions cannot pass a
	/// weak-reference flag to the base.
	/// </summary>
	public class ProcessorViewProcessingCanceledSubscription : DisposableSubscription<ProcessorView, ProcessingEventHandler>
	{
		public ProcessorViewProcessingCanceledSubscription(ProcessorView provider, ProcessingEventHandler handler)
			: base(provider, handler)
		{

		}

		protected override void Subscribe(ProcessorView source, ProcessingEventHandler handler)
		{
			source.ProcessingCanceled += handler;
		}

		protected override void Unsubscribe(ProcessorView source, ProcessingEventHandler handler)
		{
			source.ProcessingCanceled -= handler;
		}
	}

	public class ProcessorViewProcessingCompletedSubscription : DisposableSubscription<ProcessorView, ProcessingEventHandler>
	{
		public ProcessorViewProcessingCompletedSubscription(ProcessorView provider, ProcessingEventHandler handler)
			: base(provider, handler)
		{

		}

		protected override void Subscribe(ProcessorView source, ProcessingEventHandler handler)
		{
			source.ProcessingCompleted += handler;
		}

		protected override void Unsubscribe(ProcessorView source, ProcessingEventHandler handler)
		{
			source.ProcessingCompleted -= handler;
		}
	}

	/// <summary>
	/// Unlike the other two, this one takes a plain EventHandler, matching the delegate type of
	/// LoadSucceedCompleted.
	/// </summary>
	public class ProcessorViewLoadSucceedCompletedSubscription : DisposableSubscription<ProcessorView, EventHandler>
	{
		public ProcessorViewLoadSucceedCompletedSubscription(ProcessorView provider, EventHandler handler)
			: base(provider, handler)
		{

		}

		protected override void Subscribe(ProcessorView source, EventHandler handler)
		{
			source.LoadSucceedCompleted += handler;
		}

		protected override void Unsubscribe(ProcessorView source, EventHandler handler)
		{
			source.LoadSucceedCompleted -= handler;
		}
	}
}
