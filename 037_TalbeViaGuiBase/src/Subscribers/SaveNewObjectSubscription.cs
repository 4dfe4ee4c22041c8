/*
 * Ties an EventHandler<SaveNewObjectEventArgs> to the SaveNewObject event of an IEventsPublisher,
 * adding it in Subscribe and removing it in Unsubscribe for the DisposableSubscription base.
 */
using System;
using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
	public sealed class SaveNewObjectSubscription : DisposableSubscription<IEventsPublisher, EventHandler<SaveNewObjectEventArgs>>
	{
		public SaveNewObjectSubscription(IEventsPublisher source, EventHandler<SaveNewObjectEventArgs> handler)
			: base(source, handler)
		{
		}

		/// <summary>
		/// Hands weakRef to the base unchanged; the two-argument constructor passes no flag at all.
		/// </summary>
		public SaveNewObjectSubscription(IEventsPublisher source, EventHandler<SaveNewObjectEventArgs> handler, bool weakRef)
			: base(source, handler, weakRef)
		{
		}

		protected override void Subscribe(IEventsPublisher source, EventHandler<SaveNewObjectEventArgs> handler)
		{
			source.SaveNewObject += handler;
		}

		protected override void Unsubscribe(IEventsPublisher source, EventHandler<SaveNewObjectEventArgs> handler)
		{
			source.SaveNewObject -= handler;
		}
	}
}
