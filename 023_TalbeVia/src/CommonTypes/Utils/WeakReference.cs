using System;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Слабая ссылка на объект типа T (как DisposableSubscription.WeakReference)
	/// </summary>
	[Serializable]
	public sealed class WeakReference<T> where T : class
	{
		private readonly WeakReference _reference;

		public WeakReference(T target)
		{
			_reference = new WeakReference(target);
		}

		public bool IsAlive
		{
			get { return _reference.IsAlive; }
		}

		public T Target
		{
			get { return (T)_reference.Target; }
		}
	}
}
