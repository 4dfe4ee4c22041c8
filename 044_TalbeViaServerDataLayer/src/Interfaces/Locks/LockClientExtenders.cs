using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;


namespace TalbeVia.Server.DataLayer.Interfaces.Locks
{
	/// <summary>
	/// Расширенные методы-удобства для ILockServiceClient, которые позволяют писать более компактно.
	/// </summary>
	public static class LockClientExtenders
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Id-only overloads always use an exclusive lock.
		/// </summary>
		public static IDisposable Lock(this ILockServiceClient lockService, long id)
		{
			return Lock(lockService, id, LockType.Exclusive);
		}

		public static IDisposable Lock(this ILockServiceClient lockService, long id, LockType mode)
		{
			LockItem lockItem = new LockItem(mode, id);
			return lockService.Lock(lockItem);
		}

		/// <summary>
		/// All items go to the service in one call, so they are requested together rather than one
		/// after another.
		/// </summary>
		public static IDisposable Lock(this ILockServiceClient lockService, long id, LockType mode, long id2, LockType mode2, long id3, LockType mode3)
		{
			return lockService.Lock(new LockItem(mode, id), new LockItem(mode2, id2), new LockItem(mode3, id3));
		}

		public static IDisposable Lock(this ILockServiceClient lockService, long id, LockType mode, long id2, LockType mode2)
		{
			return lockService.Lock(new LockItem(mode, id), new LockItem(mode2, id2));
		}

		public static IDisposable Lock(this ILockServiceClient lockService, long id, long id2, long id3)
		{
			return Lock(lockService, id, LockType.Exclusive, id2, LockType.Exclusive, id3, LockType.Exclusive);
		}

		public static IDisposable Lock(this ILockServiceClient lockService, long id, long id2)
		{
			return Lock(lockService, id, LockType.Exclusive, id2, LockType.Exclusive);
		}

		public static IDisposable Lock(this ILockServiceClient lockService, IEnumerable<long> ids)
		{
			return Lock(lockService, ids, LockType.Exclusive);
		}

		public static IDisposable Lock(this ILockServiceClient lockService, IEnumerable<long> ids, LockType type)
		{
			// ToArray enumerates the ids once. An empty sequence passes an empty array to the
			// service.
			LockItem[] lockItems = ids.Select(id => new LockItem(type, id)).ToArray();

			return lockService.Lock(lockItems);
		}

		public static IDisposable Lock(this ILockServiceClient lockService, CompoundKey id, LockType type)
		{
			// All parts of the compound key form a single lock item, so the key is locked as one
			// unit.
			LockItem lockItem = new LockItem(type, CommonTools.ToArray<long>(id));
			return lockService.Lock(new[] {lockItem});
		}

		/// <summary>
		///  ! Выполняет явную блокировку
		///  Функция упрощения блокировки, при подаче трех ID вычисляет количество различных перед блокировкой. 
		///  И выполняет блокировку на указанных операторах.
		/// </summary>
		public static IDisposable SmartLock(this ILockServiceClient lockService, long id, long id2)
		{
			// Equal ids collapse to one lock item, so the same id is never requested twice in one
			// call.
			if (id == id2)
				return Lock(lockService, id);
			return Lock(lockService, id, id2);
		}

		/// <summary>
		///  ! Выполняет явную блокировку
		///  Функция упрощения блокировки, при подаче трех ID вычисляет количество различных перед блокировкой. 
		///  И выполняет блокировку на указанных операторах.
		/// </summary>
		public static IDisposable SmartLock(this ILockServiceClient lockService, long id, long id2, long id3)
		{
			// If id matches either other id it is dropped, and the two-id SmartLock removes any
			// remaining duplicate. Example: (5, 7, 5) becomes SmartLock(7, 5).
			if (id == id2 || id == id3)
				return SmartLock(lockService, id2, id3);
			if (id2 == id3)
				return SmartLock(lockService, id, id3);
			return Lock(lockService, id, id2, id3);
		}

		/// <summary>
		///  ! Выполняет явную блокировку
		///  Функция упрощения блокировки, при подаче трех ID вычисляет количество различных перед блокировкой. 
		///  И выполняет блокировку на указанных операторах.
		/// </summary>
		public static IDisposable SmartLock(this ILockServiceClient lockService, long id, LockType mode, long id2, LockType mode2)
		{
			// Equal ids must carry the same mode. One id cannot be locked in two modes, so a
			// mismatch throws instead of choosing one.
			if (id == id2)
			{
				if (mode != mode2)
					throw new InternalServerException(log, "Modes for equal ids={0} must be equal: {1}, {2}", id, mode, mode2);
				return Lock(lockService, id, mode);
			}
			return Lock(lockService, id, mode, id2, mode2);
		}

		/// <summary>
		///  ! Выполняет явную блокировку
		///  Функция упрощения блокировки, при подаче трех ID вычисляет количество различных перед блокировкой. 
		///  И выполняет блокировку на указанных операторах.
		/// </summary>
		public static IDisposable SmartLock(this ILockServiceClient lockService, long id, LockType mode, long id2, LockType mode2, long id3, LockType mode3)
		{
			// Duplicates are removed one pair at a time and then handed to the two-id SmartLock.
			// That call checks the modes of the remaining pair.
			if (id == id2)
			{
				if (mode != mode2)
					throw new InternalServerException(log, "Modes for equal ids={0} must be equal: {1}, {2}", id, mode, mode2);
				return SmartLock(lockService, id2, mode2, id3, mode3);
			}
			else if (id == id3)
			{
				if (mode != mode3)
					throw new InternalServerException(log, "Modes for equal ids={0} must be equal: {1}, {2}", id, mode, mode3);
				return SmartLock(lockService, id, mode, id2, mode2);
			}
			else if (id2 == id3)
			{
				if (mode2 != mode3)
					throw new InternalServerException(log, "Modes for equal ids={0} must be equal: {1}, {2}", id2, mode2, mode3);
				return SmartLock(lockService, id, mode, id2, mode2);
			}
			return Lock(lockService, id, mode, id2, mode2, id3, mode3);
		}

		/// <summary>
		/// When this client already holds a lock, it asks for an empty set instead. The caller
		/// still gets a disposable for a using block, and the id is not locked.
		/// </summary>
		public static IDisposable LockIfFirst(this ILockServiceClient lockService, long id)
		{
			if (lockService.IsLocked)
				return lockService.Lock(new LockItem[0]);
			return Lock(lockService, id);
		}

		/// <summary>
		/// Выполняет блокировку только в том случае, если в данный момент никакой блокировки еще не выполнено (удержанных блокировок нет).
		/// </summary>
		/// <param name="lockService"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public static IDisposable LockIfFirst(this ILockServiceClient lockService, long id, LockType mode)
		{
			if (lockService.IsLocked)
				return lockService.Lock(new LockItem[0]);
			return Lock(lockService, id, mode);
		}

		public static IDisposable LockIfFirst(this ILockServiceClient lockService, long id, LockType mode, long id2, LockType mode2)
		{
			if (lockService.IsLocked)
				return lockService.Lock(new LockItem[0]);
			return Lock(lockService, id, mode, id2, mode2);
		}

		public static IDisposable LockIfFirst(this ILockServiceClient lockService, long id, long id2)
		{
			if (lockService.IsLocked)
				return lockService.Lock(new LockItem[0]);
			return Lock(lockService, id, id2);
		}

		public static IDisposable LockIfFirst(this ILockServiceClient lockService, IEnumerable<long> ids)
		{
			if (lockService.IsLocked)
				return lockService.Lock(new LockItem[0]);
			return Lock(lockService, ids);
		}

		public static IDisposable LockIfFirst(this ILockServiceClient lockService, IEnumerable<long> ids, LockType type)
		{
			if (lockService.IsLocked)
				return lockService.Lock(new LockItem[0]);
			return Lock(lockService, ids, type);
		}

		public static IDisposable LockIfFirst(this ILockServiceClient lockService, CompoundKey id, LockType type)
		{
			// A null compound key is treated like an existing lock, so the empty set is requested.
			if (lockService.IsLocked || id == null)
				return lockService.Lock(new LockItem[0]);
			return Lock(lockService, id, type);
		}
	}
}
