/*
 * Declares a disposable cache of list results that is looked up by a CachedListId and a result
 * type and invalidated by a long id.
 */
using System;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer.Caching
{
	interface IListDataCache : IDisposable
	{
		object GetListData(CachedListId list, ListResultType resultType);

		void Invalidate(long id);
		bool IsEmpty { get; }
		void Clear();
	}
}
