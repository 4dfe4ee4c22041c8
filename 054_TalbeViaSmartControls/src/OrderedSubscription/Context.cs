using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;

// ReSharper disable CheckNamespace
namespace TalbeVia.SmartControls.OrderedSubscription
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// State of one dispatch of an ordered event: which collection fires, which order runs now and
	/// whether a handler marked the event handled. Dispatches nest (a handler may raise another
	/// event), so the contexts of a thread form a stack.
	/// </summary>
	internal class Context
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		[ThreadStatic]
		private static Stack<Context> _stack;

		private readonly object _owner;
		private bool _handled;
		private bool _fixedHandled;

		private Context(object owner)
		{
			_owner = owner;
		}

		public static Context PushContext(object owner)
		{
			if (_stack == null) _stack = new Stack<Context>();
			var context = new Context(owner);
			_stack.Push(context);
			return context;
		}

		public static void PopContext()
		{
			_stack.Pop();
		}

		/// <summary>
		/// The context of the running dispatch, or null outside dispatch.
		/// </summary>
		public static Context RawCurrent
		{
			get { return _stack == null || _stack.Count == 0 ? null : _stack.Peek(); }
		}

		public static Context Current
		{
			get
			{
				var context = RawCurrent;
				if (context == null) throw new InvalidUIOperationException(log, "Нет текущей обработки упорядоченной подписки");
				return context;
			}
		}

		public int CurrentOrder { get; set; }

		/// <summary>
		/// Once a handler marked the event handled, the handlers that follow see it handled.
		/// </summary>
		public bool Handled
		{
			get { return _handled || _fixedHandled; }
			set { _handled = value; }
		}

		/// <summary>
		/// Called after each handler: keeps what it set for the rest of the dispatch.
		/// </summary>
		public void FixResult()
		{
			_fixedHandled |= _handled;
			_handled = false;
		}

		public bool IsActive(object owner, int order)
		{
			return ReferenceEquals(_owner, owner) && CurrentOrder == order;
		}
	}
}
