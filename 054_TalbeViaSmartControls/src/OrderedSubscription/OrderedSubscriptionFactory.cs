/*
 * Hands out one ControlSubscriptions per Control through a lazily created singleton. A
 * ConditionalWeakTable keys the per-control state by the control without keeping it alive, so the
 * entry goes away with the control. Each lookup rejects null, gets or creates the entry, and calls
 * SetControl; only the first of these calls binds the control.
 */
using System;
using System.Threading;
using log4net;
using System.Reflection;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;
using TalbeVia.SmartControls.Interfaces;

using System.Runtime.CompilerServices;
using System.Windows.Forms;

// ReSharper disable CheckNamespace
namespace TalbeVia.SmartControls.OrderedSubscription
	// ReSharper restore CheckNamespace
{
	public class OrderedSubscriptionFactory : IOrderedSubscriptionFactory
	{
		#region static
		private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// With PublicationOnly, racing threads may each construct a factory, but only one instance
		/// is published and used.
		/// </summary>
		private static readonly Lazy<OrderedSubscriptionFactory> _instance = new Lazy<OrderedSubscriptionFactory>(LazyThreadSafetyMode.PublicationOnly);
		public static IOrderedSubscriptionFactory Instance { get { return _instance.Value; } }
		#endregion
		
		private readonly ConditionalWeakTable<Control, ControlSubscriptions> _table = new ConditionalWeakTable<Control, ControlSubscriptions>();

		public IControlOrderedSubscriptions GetControlSubscriptions(Control control)
		{
			if (control == null) throw new InvalidUIOperationException(log, "GetControlSubscriptions. Control is null");
			var cs = _table.GetOrCreateValue(control);
			cs.SetControl(control);
			return cs;
		}
		
	}
}
