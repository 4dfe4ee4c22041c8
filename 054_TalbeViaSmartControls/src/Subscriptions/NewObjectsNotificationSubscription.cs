/*
 * Binds a handler to the NewObjects event of an INewObjectNotificator through
 * DisposableSubscription. The base class decides when to call Subscribe and Unsubscribe with the
 * source and handler it was given. The three-argument constructor forwards its weakRef flag
 * unchanged to the base.
 */
using System;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

// ReSharper disable CheckNamespace
namespace TalbeVia.SmartControls.Subscriptions
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// Вспомогательная подписка на создание новых объектов
	/// </summary>
	public sealed class NewObjectsNotificationSubscription : DisposableSubscription<INewObjectNotificator, EventHandler<NotifiedNewObjectsEventArgs>>
	{
		public NewObjectsNotificationSubscription(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler) : base(source, handler)
		{

		}

		public NewObjectsNotificationSubscription(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler, bool weakRef)
			: base(source, handler, weakRef) { }

		protected override void Subscribe(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler)
		{
			source.NewObjects += handler;
		}

		/// <summary>
		/// Must remove the same handler from the same event that Subscribe attached it to, or
		/// disposing would leave it attached.
		/// </summary>
		protected override void Unsubscribe(INewObjectNotificator source, EventHandler<NotifiedNewObjectsEventArgs> handler)
		{
			source.NewObjects -= handler;
		}
	}
}
