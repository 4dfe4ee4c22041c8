namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Неизменяемая упаковка значения: ссылку на нее можно заменять атомарно (Interlocked), а
	/// отсутствие упаковки (null) читается как значение по умолчанию.
	/// </summary>
	public sealed class ValueBox<T>
	{
		private readonly T _value;

		public ValueBox(T value)
		{
			_value = value;
		}

		public T Value
		{
			get { return _value; }
		}

		/// <summary> null дает default(T) </summary>
		public static explicit operator T(ValueBox<T> box)
		{
			return box == null ? default(T) : box._value;
		}

		public override string ToString()
		{
			return _value == null ? string.Empty : _value.ToString();
		}
	}
}
