/*
 * Extends the Enterprise Library ICacheManager contract with disposal, and with add, remove and
 * invalidate calls that also take a long id.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Caching;

namespace TalbeVia.Server.DataLayer.Caching
{
	interface ICacheManager2 : ICacheManager, IDisposable
	{
		void Remove(long id, string key);
		void Add(long id, string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expiration);
		void Invalidate(long id);
	}
}
