/*
 * Adds a handler to a SplitContainerControl's SplitterMoved event in Subscribe and removes an
 * equal delegate with -= in Unsubscribe, the two overrides DisposableSubscription declares.
 */
using System;
using DevExpress.XtraEditors;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
	public sealed class SplitterMovedSubscription : DisposableSubscription<SplitContainerControl, EventHandler>
	{
		public SplitterMovedSubscription(SplitContainerControl source, EventHandler handler) 
			: base(source, handler)
		{
		}

		protected override void Subscribe(SplitContainerControl source, EventHandler handler)
		{
			source.SplitterMoved += handler;
		}

		protected override void Unsubscribe(SplitContainerControl source, EventHandler handler)
		{
			source.SplitterMoved -= handler;
		}
	}
}
