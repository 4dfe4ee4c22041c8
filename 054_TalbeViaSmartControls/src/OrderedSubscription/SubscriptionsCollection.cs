/*
 * Runs the handlers for one event of one control in ascending order of their integer keys. When
 * the first handler is added, the collection attaches a single handler of its own to the control,
 * using the subscription class that matches the event code. It detaches that handler when the last
 * Subscription is disposed. On each event, Fire pushes a Context for this collection and records
 * each handler's order before calling it. It then calls FixResult after the handler and pops the
 * context, even if a handler throws. Subscription objects read Handled and IsActive from that
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.SmartControls.Interfaces;
using System.Windows.Forms;
using log4net;
using System.Reflection;

using TalbeVia.CommonTypes.Utils;

// ReSharper disable CheckNamespace
namespace TalbeVia.SmartControls.OrderedSubscription
// ReSharper restore CheckNamespace
{
	internal class SubscriptionsCollection<TArgs> where TArgs : EventArgs
	{
		#region Private Member
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		private Control _control;
		private SubscriptionCodes _code;

		private IDisposable _ownSubscription; 

		public override string ToString()
		{
			return String.Format("ControlName = {1}; ControlType = {0};  Event = {2}",_control, _control.Name, _code);
		}

		/// <summary>
		/// The sorted keys fix the call order: handlers added with orders 10, 5 and 20 run as 5,
		/// 10, 20. Each order value can hold only one handler.
		/// </summary>
		private SortedDictionary<int, Action<Object, TArgs>> _handlers = new SortedDictionary<int, Action<Object, TArgs>>();
		#endregion

		#region public methods

		public SubscriptionsCollection(Control control, SubscriptionCodes code)
		{
			_control = control;
			_code = code;
		}

		public IOrderedSubscription Subscribe(int order, Action<object, TArgs> handler)
		{
			// A duplicate order throws instead of replacing the existing handler.
			if (_handlers.ContainsKey(order)) throw new InvalidUIOperationException(log, "Подписка с таким номером #{0} уже есть", order);

			// The count is checked before Add, so the control handler is attached exactly when the
			// collection goes from empty to one handler.
			if (_handlers.Count == 0)
				SubscribeItself();
			_handlers.Add(order, handler);
			return new Subscription(this, order);
		}
		#endregion

		#region Private Utils
		private void SubscribeItself()
		{
			// Releases any leftover control subscription first, so a new one never leaves an
			// earlier one attached.
			UnsubscribeItself();
			switch (_code)
			{
				case SubscriptionCodes.KeyDown:
					// KeyDown and KeyUp share Control_Key, and all four mouse events share
					// Control_Mouse. Each callback casts to TArgs before firing.
					_ownSubscription = new ControlKeyDownSubscription(_control, Control_Key);
				break;
				case SubscriptionCodes.KeyPress:
					_ownSubscription = new ControlKeyPressSubscription(_control, Control_KeyPress);
					break;
				case SubscriptionCodes.KeyUp:
					_ownSubscription = new ControlKeyUpSubscription(_control, Control_Key);
					break;
				case SubscriptionCodes.MouseClick:
					_ownSubscription = new ControlMouseClickSubscription(_control, Control_Mouse);
					break;
				case SubscriptionCodes.MouseDoubleClick:
					_ownSubscription = new ControlMouseDoubleClickSubscription(_control, Control_Mouse);
					break;
				case SubscriptionCodes.MouseDown:
					_ownSubscription = new ControlMouseDownSubscription(_control, Control_Mouse);
					break;
				case SubscriptionCodes.MouseUp:
					_ownSubscription = new ControlMouseUpSubscription(_control, Control_Mouse);
					break;
				default:
					// An event code outside the seven handled ones throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		private void Control_Mouse(object sender, MouseEventArgs e)
		{
			Fire(sender, CommonUtils.Cast<TArgs>(e));
		}
		private void Control_Key(object sender, KeyEventArgs e)
		{
			Fire(sender, CommonUtils.Cast<TArgs>(e));
		}
		private void Control_KeyPress(object sender, KeyPressEventArgs e)
		{
			Fire(sender, CommonUtils.Cast<TArgs>(e));
		}
		private void Fire(object sender, TArgs args)
		{
			var context = Context.PushContext(this);
			try
			{
				// Iterating over a copy lets a handler dispose its own or another subscription
				// during firing without breaking enumeration. Handlers removed this way still run
				// in the current pass.
				foreach (var handler in _handlers.ToList())
				{
					// Records which order is running, so Handled and IsActive on the subscriptions
					// refer to the handler currently being called.
					context.CurrentOrder = handler.Key;
					handler.Value(sender, args);
					context.FixResult();
				}
			}
			finally
			{
				// The pop sits in finally, so an exception from a handler cannot leave this
				// collection's context on the stack.
				Context.PopContext();
			}
		}

		/// <summary>
		/// Called after each removal. It detaches from the control once no handlers remain, and a
		/// later Subscribe attaches again.
		/// </summary>
		private void CheckEmpty()
		{
			if (_handlers.Count == 0)
			{
				UnsubscribeItself();
			}
		}

		private void UnsubscribeItself()
		{
			if (_ownSubscription == null) return;
			_ownSubscription.Dispose();
			_ownSubscription = null;
		}
		#endregion
		#region inner subscription

		private class Subscription : IOrderedSubscription
		{
			public Subscription(SubscriptionsCollection<TArgs> owner, int order)
			{
				_owner = owner;
				_order = order;
			}
			private SubscriptionsCollection<TArgs> _owner;
			private int _order;

			public void Dispose()
			{
				// Clearing the owner makes a second Dispose a no-op, so the key is not removed
				// twice.
				if (_owner == null) return;
				_owner._handlers.Remove(_order);
				_owner.CheckEmpty();
				_owner = null;
			}

			public bool Handled
			{
				get { return Context.Current.Handled; }
				set { Context.Current.Handled = value; }
			}

			public bool IsActive
			{
				get
				{
					// With no context there is no firing in progress, so the subscription reports
					// inactive. After Dispose, _owner is null and is passed on as such.
					var context = Context.RawCurrent;
					if (context == null) return false;
					return context.IsActive(_owner, _order);
				}
			}

		}

		#endregion
	}
}
