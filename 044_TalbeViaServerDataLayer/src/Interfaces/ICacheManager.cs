/*
 * A typed cache keyed by item type and key. GetItem and FindCachedItem return a found flag and
 * give the item through out, SetItem marks an entry as long-living or not, and
 * RegisterCacheService supplies a creator that returns an item paired with a bool. Cached lists
 * come from the provider set by SetListDataProvider.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface ICacheManager
   {
      bool GetItem<TItem, TKey>(TKey key, out TItem item) where TItem : class;
      bool FindCachedItem<TItem, TKey>(TKey key, out TItem item) where TItem : class;
      void SetItem<TItem, TKey>(TKey key, bool longLiving, TItem value) where TItem : class;
      void RemoveItem<TItem, TKey>(TKey key) where TItem : class;
      void RegisterCacheService<TItem, TKey>(Func<TKey, KeyValuePair<TItem, bool>> creator, bool longLiving, string boundEntityName) where TItem : class;
      void InvalidateObject(long id);
      bool IsRegistered<TItem>();
      object GetListData(CachedListId list, ListResultType resultType);
      void SetListDataProvider(ICachedListDataProvider provider);
   }
}
