using System;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;

// This file contains all business-objects related subscriptions.

namespace TalbeVia.BusinessObjects.Utils
{

	#region ModifiableRuntimeObjectListSubscriptions

	/// <summary>
	/// Encapsulates a subscription to an <see cref="IModifiableRuntimeObjectList"/> event.
	/// </summary>
	public abstract class ModifiableRuntimeObjectListSubscription : DisposableSubscription<IModifiableRuntimeObjectList, EventHandler<ListModifyEventArgs>>
	{
		/// <summary>
		/// Creates a new instance of <code>ModifiableRuntimeObjectListSubscription</code>.
		/// </summary>
		/// <param name="source">The object that publishes events.</param>
		/// <param name="handler">Delegate that will consume the event.</param>
		protected ModifiableRuntimeObjectListSubscription(IModifiableRuntimeObjectList source, EventHandler<ListModifyEventArgs> handler)
			: base(source, handler)
		{
		}
	}

	/// <summary>
	/// Encapsulates a subscription to an <see cref="IModifiableRuntimeObjectList.AddedToList"/> event.
	/// </summary>
	public sealed class AddedTolistSubscriptions : ModifiableRuntimeObjectListSubscription
	{
		/// <summary>
		/// Creates a new instance of <code>AddedTolistSubscriptions</code>.
		/// </summary>
		/// <param name="source">The <see cref="IModifiableRuntimeObjectList"/> that publishes <see cref="IModifiableRuntimeObjectList.AddedToList"/> events.</param>
		/// <param name="handler">Delegate that will consume the event.</param>
		public AddedTolistSubscriptions(IModifiableRuntimeObjectList source, EventHandler<ListModifyEventArgs> handler)
			: base(source, handler)
		{
		}

		/// <summary>
		/// Called by the DisposableSubscription base to attach the handler. Unsubscribe must remove
		/// the exact same delegate so that disposing detaches it.
		/// </summary>
		protected override void Subscribe(IModifiableRuntimeObjectList source, EventHandler<ListModifyEventArgs> handler)
		{
			source.AddedToList += handler;
		}

		/// <summary>
		/// Removing with -= matches on the delegate, so the handler passed to the constructor has
		/// to be used unchanged.
		/// </summary>
		protected override void Unsubscribe(IModifiableRuntimeObjectList source, EventHandler<ListModifyEventArgs> handler)
		{
			source.AddedToList -= handler;
		}
	}

	/// <summary>
	/// Encapsulates a subscription to an <see cref="IModifiableRuntimeObjectList.DeletedFromList"/> event.
	/// </summary>
	public sealed class DeletedFromlistSubscriptions : ModifiableRuntimeObjectListSubscription
	{
		/// <summary>
		/// Creates a new instance of <code>DeletedFromlistSubscriptions</code>.
		/// </summary>
		/// <param name="source">The <see cref="IModifiableRuntimeObjectList"/> that publishes <see cref="IModifiableRuntimeObjectList.DeletedFromList"/> events.</param>
		/// <param name="handler">Delegate that will consume the event.</param>
		public DeletedFromlistSubscriptions(IModifiableRuntimeObjectList source, EventHandler<ListModifyEventArgs> handler)
			: base(source, handler)
		{
		}

		/// <summary>
		/// Mirrors AddedTolistSubscriptions but attaches to DeletedFromList; the pair is told apart
		/// only by which event it hooks.
		/// </summary>
		protected override void Subscribe(IModifiableRuntimeObjectList source, EventHandler<ListModifyEventArgs> handler)
		{
			source.DeletedFromList += handler;
		}

		/// <summary>
		/// Detaches the handler from DeletedFromList when the base class disposes the subscription.
		/// </summary>
		protected override void Unsubscribe(IModifiableRuntimeObjectList source, EventHandler<ListModifyEventArgs> handler)
		{
			source.DeletedFromList -= handler;
		}
	}
	#endregion // ModifiableRuntimeObjectListSubscriptions
}
