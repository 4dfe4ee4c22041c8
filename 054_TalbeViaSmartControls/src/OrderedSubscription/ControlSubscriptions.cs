/*
 * Keeps per-control lists of ordered handlers for seven keyboard and mouse events. For each event,
 * a SubscriptionsCollection is created on the first subscription to it, and new handlers are
 * routed into that collection. SetControl must run before any subscribe method, because IsDisposed
 * reads the bound control. Every subscribe method first checks whether the control is disposed or
 * disposing. If it is, the method returns a NullSubscription and leaves the control untouched.
 */
using System;
using System.Windows.Forms;
using TalbeVia.SmartControls.Interfaces;

// ReSharper disable CheckNamespace

namespace TalbeVia.SmartControls.OrderedSubscription
	// ReSharper restore CheckNamespace
{
	internal class ControlSubscriptions : IControlOrderedSubscriptions
	{
		private Control _control;
		private bool _isDisposed;

		private SubscriptionsCollection<KeyEventArgs> _keyDown;
		private SubscriptionsCollection<KeyPressEventArgs> _keyPress;
		private SubscriptionsCollection<KeyEventArgs> _keyUp;
		private SubscriptionsCollection<MouseEventArgs> _mouseClick;
		private SubscriptionsCollection<MouseEventArgs> _mouseDoubleClick;
		private SubscriptionsCollection<MouseEventArgs> _mouseDown;
		private SubscriptionsCollection<MouseEventArgs> _mouseUp;

		public void SetControl(Control control)
		{
			// Binds only once. The factory calls SetControl on every lookup, so later calls return
			// here and keep the first control.
			if (_control != null) return;
			// A control that is already gone is never stored. The flag alone then makes every
			// later subscribe return a NullSubscription, without dereferencing the still-null
			// control.
			if (control.IsDisposed || control.Disposing)
			{
				_isDisposed = true;
				return;
			}
			_control = control;
		}

		public IOrderedSubscription KeyDown(int order, KeyEventHandler handler)
		{
			if (IsDisposed()) return new NullSubscription();
			// Collections are created lazily, one per event, so events that nobody subscribes to
			// never attach a handler to the control.
			if (_keyDown == null) _keyDown = new SubscriptionsCollection<KeyEventArgs>(_control, SubscriptionCodes.KeyDown);
			// The collection calls handlers with its generic argument type, so the lambda casts
			// back to the delegate's concrete argument type.
			return _keyDown.Subscribe(order, (s, a) => handler(s, (KeyEventArgs)a));
		}

		public IOrderedSubscription KeyPress(int order, KeyPressEventHandler handler)
		{
			if (IsDisposed()) return new NullSubscription();
			if (_keyPress == null) _keyPress = new SubscriptionsCollection<KeyPressEventArgs>(_control, SubscriptionCodes.KeyPress);
			return _keyPress.Subscribe(order, (s, a) => handler(s, (KeyPressEventArgs)a));
		}

		public IOrderedSubscription KeyUp(int order, KeyEventHandler handler)
		{
			if (IsDisposed()) return new NullSubscription();
			if (_keyUp == null) _keyUp = new SubscriptionsCollection<KeyEventArgs>(_control, SubscriptionCodes.KeyUp);
			return _keyUp.Subscribe(order, (s, a) => handler(s, (KeyEventArgs)a));
		}

		public IOrderedSubscription MouseClick(int order, MouseEventHandler handler)
		{
			if (IsDisposed()) return new NullSubscription();
			if (_mouseClick == null) _mouseClick = new SubscriptionsCollection<MouseEventArgs>(_control, SubscriptionCodes.MouseClick);
			return _mouseClick.Subscribe(order, (s, a) => handler(s, (MouseEventArgs)a));
		}

		public IOrderedSubscription MouseDoubleClick(int order, MouseEventHandler handler)
		{
			if (IsDisposed()) return new NullSubscription();
			if (_mouseDoubleClick == null) _mouseDoubleClick = new SubscriptionsCollection<MouseEventArgs>(_control, SubscriptionCodes.MouseDoubleClick);
			return _mouseDoubleClick.Subscribe(order, (s, a) => handler(s, (MouseEventArgs)a));
		}

		public IOrderedSubscription MouseDown(int order, MouseEventHandler handler)
		{
			if (IsDisposed()) return new NullSubscription();
			if (_mouseDown == null) _mouseDown = new SubscriptionsCollection<MouseEventArgs>(_control, SubscriptionCodes.MouseDown);
			return _mouseDown.Subscribe(order, (s, a) => handler(s, (MouseEventArgs)a));
		}

		public IOrderedSubscription MouseUp(int order, MouseEventHandler handler)
		{
			if (IsDisposed()) return new NullSubscription();
			if (_mouseUp == null) _mouseUp = new SubscriptionsCollection<MouseEventArgs>(_control, SubscriptionCodes.MouseUp);
			return _mouseUp.Subscribe(order, (s, a) => handler(s, (MouseEventArgs)a));
		}

		#region NullSubscription

		/// <summary>
		/// Returned in place of a real subscription once the control is gone. Dispose does nothing,
		/// Handled only stores a local value, and IsActive is always false.
		/// </summary>
		internal sealed class NullSubscription : IOrderedSubscription
		{
			public void Dispose() {}
			public bool Handled { get; set; }
			public bool IsActive { get { return false; } }
		}

		#endregion

		#region Private Utils

		/// <summary>
		/// Latches: once the flag is set, later calls return true without touching the control
		/// again. Checking Disposing as well refuses subscriptions made while the control is being
		/// torn down.
		/// </summary>
		private bool IsDisposed()
		{
			if (_isDisposed) return true;
			if (_control.IsDisposed || _control.Disposing)
			{
				_isDisposed = true;
				return true;
			}
			return false;
		}

		#endregion
	}
}
