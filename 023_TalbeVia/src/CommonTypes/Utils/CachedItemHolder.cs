using System;
using System.Threading;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Предоставляет кешированный доступ к объекту, который долго создается.
	/// Каждый раз, когда срок жизни кеша истекает - создается новое значение объекта.
	/// При этом существфющее значение объекта может продолжать использоваться, пока
	/// создается новое значение для кеша.
	/// Класс реализует шаблон Double-Checked Locking - создание объекта кеширования
	/// не происходит, пока есть действующее значение в кеше; создание происходит под lock.
	/// </summary>
	public abstract class CachedItemHolder<T> where T : class
	{
		/// <summary>
		/// Lifetime in ticks, where 1 tick is 100 ns, so a 5-minute delay is 3,000,000,000 ticks.
		/// </summary>
		private long _maxTime; // Максимальное время доступности объекта из кеша (в тиках)
		private long _endTime = 0; // Время окончания доступности объекта в кеше (в тиках)
		private T _item; // Объект кеширования
		private readonly object _lock = new object(); // Объект выполнения заморочек

		/// <summary>
		/// Конструктор инстанцирует объект кеширования, исходя из предложенного времени его жизни
		/// </summary>
		public CachedItemHolder( TimeSpan delay, T item )
		{
			_maxTime = delay.Ticks;
			_item = item;
			_endTime = DateTime.UtcNow.Ticks + _maxTime;
		}

		public CachedItemHolder( TimeSpan delay ) 
		{
			_maxTime = delay.Ticks;
			// -1 is below any current tick, so the first Get always calls Create, with null as the
			// previous value.
			_endTime = -1;
		}
		
		/// <summary>
		/// Метод создает объект кеширования
		/// </summary>
		protected abstract T Create( T previous );

		/// <summary>
		/// Возвращает объект кэширования.
		/// Если не существует действующего объекта в кэше,
		/// новый объект создается и используется.
		/// </summary>
		public T Get()
		{
			long tick = DateTime.UtcNow.Ticks;

			// Fast path without the lock. The object is read into a local so that a concurrent Set
			// cannot swap it between the check and the return.
			if( tick < _endTime ) // Если у кеша еще есть ресурс времени
			{
				// Возвращаем локальную копию объекта - для избежания потоковых проблем
				T item = _item;
				if( IsValid( item ) )
				{
					return item;
				}
			}

			lock( _lock ) // Если еще не создан объект кэширования или закончилось его время жизни
			{
				// Checked again under the lock, because another thread may have refreshed the
				// cache while this one waited. The saved tick is used, so a refresh made after
				// that moment counts as valid.
				if( tick < _endTime )
				{
					T item = _item;
					if( IsValid( item ) )
					{
						return item;
					}
				}

				// The old value is passed in so Create can reuse it. Readers on the fast path may
				// keep using it until Set replaces it.
				T newItem = Create( _item );

				Set( newItem );

				return newItem;
			}
		}

		/// <summary>
		/// Метод для валидации данных в крэше
		/// </summary>
		protected virtual bool IsValid( T item )
		{
			return true;
		}
		
		/// <summary>
		/// Инвалидирует объект кеширования.
		/// Другими словами - время его жизни не установлено.
		/// </summary>
		public void Invalidate()
		{
			// Only the expiry is reset and the object is kept, so the next Get passes it to Create
			// as the previous value.
			Interlocked.Exchange( ref _endTime, -1 );
		}

		/// <summary>
		/// Устанавливает объект кеширования. Кеш обновляется от указанного момента.
		/// </summary>
		public void Set( T item )
		{
			// The object is stored before the new expiry. A reader that sees the fresh expiry will
			// therefore also find the new object.
			Interlocked.Exchange( ref _item, item );
			Interlocked.Exchange( ref _endTime, DateTime.UtcNow.Ticks + _maxTime );
		}
	}
}
