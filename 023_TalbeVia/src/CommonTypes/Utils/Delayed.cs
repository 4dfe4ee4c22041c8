using System;
using System.Threading;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Отложенные вычисления: значение, создаваемое при первом обращении, и строка для лога,
	/// вычисляемая только при форматировании сообщения.
	/// </summary>
	public static class Delayed
	{
		public delegate object Function();

		/// <summary>
		/// Как защищается создание значения при обращении из нескольких потоков
		/// </summary>
		public enum ThreadSafety
		{
			/// <summary> Создатель может выполниться в нескольких потоках; сохраняется первое значение </summary>
			Interlocked,
			/// <summary> Создатель выполняется под блокировкой, не более одного раза </summary>
			Lock,
			/// <summary> Как Interlocked: публикуется первое созданное значение </summary>
			PublicationOnly,
			/// <summary> Без защиты: значение создаётся при первом чтении в любом потоке </summary>
			None = 3,
			/// <summary> У каждого потока своё значение </summary>
			PerThread = 4,
		}

		/// <summary>
		/// Значение, создаваемое при первом чтении Object; запись Object заменяет его
		/// </summary>
		[Serializable]
		public class Value<T> where T : class
		{
			private readonly ThreadSafety _protection;
			private readonly object _lock = new object();
			private Func<T> _creator;
			private T _value;
			[NonSerialized]
			private ThreadLocal<T> _perThread;

			/// <summary>
			/// Значение; если его ещё нет, оно создаётся переданным создателем (а не заданным в конструкторе)
			/// </summary>
			public T GetObject(Func<T> creator)
			{
				if (_protection == ThreadSafety.PerThread)
					return _perThread.Value ?? (_perThread.Value = creator());
				var value = Volatile.Read(ref _value);
				if (value != null)
					return value;
				if (_protection == ThreadSafety.None)
					return _value = creator();
				if (_protection == ThreadSafety.Lock)
				{
					lock (_lock)
					{
						return _value ?? (_value = creator());
					}
				}
				value = creator();
				return Interlocked.CompareExchange(ref _value, value, null) ?? value;
			}

			public Value(ThreadSafety protection, Func<T> creator)
			{
				if (creator == null)
					throw new ArgumentNullException("creator");
				_protection = protection;
				_creator = creator;
				if (protection == ThreadSafety.PerThread)
					_perThread = new ThreadLocal<T>();
			}

			/// <summary>
			/// Заменяет создателя значения; при reset убирает созданное значение и возвращает его (иначе null)
			/// </summary>
			public T SetCreatingMethod(Func<T> creator, bool reset)
			{
				lock (_lock)
				{
					_creator = creator;
					if (!reset)
						return null;
					var old = _value;
					_value = null;
					return old;
				}
			}

			public T Object
			{
				get { return GetObject(_creator); }
				set
				{
					if (_protection == ThreadSafety.PerThread)
					{
						_perThread.Value = value;
						return;
					}
					lock (_lock)
					{
						_value = value;
					}
				}
			}
		}

		/// <summary>
		/// Объект, чей ToString вычисляет function в момент форматирования
		/// </summary>
		public static object ToString(Function function)
		{
			return new LazyText(function);
		}

		private sealed class LazyText
		{
			private readonly Function _function;

			public LazyText(Function function)
			{
				_function = function;
			}

			public override string ToString()
			{
				return Convert.ToString(_function());
			}
		}
	}
}
