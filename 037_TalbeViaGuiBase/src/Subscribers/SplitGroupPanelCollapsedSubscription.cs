/*
 * Hooks a handler to the SplitGroupPanelCollapsed event of a DevExpress SplitContainerControl and
 * unhooks it, as the Subscribe and Unsubscribe overrides of DisposableSubscription; only a
 * two-argument constructor is offered.
 */
using DevExpress.XtraEditors;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
	public sealed class SplitGroupPanelCollapsedSubscription : DisposableSubscription<SplitContainerControl, SplitGroupPanelCollapsedEventHandler>
	{
		public SplitGroupPanelCollapsedSubscription(SplitContainerControl source, SplitGroupPanelCollapsedEventHandler handler) 
			: base(source, handler)
		{
		}

		protected override void Subscribe(SplitContainerControl source, SplitGroupPanelCollapsedEventHandler handler)
		{
			source.SplitGroupPanelCollapsed += handler;
		}

		protected override void Unsubscribe(SplitContainerControl source, SplitGroupPanelCollapsedEventHandler handler)
		{
			source.SplitGroupPanelCollapsed -= handler;
		}
	}
}
